/*
 * Serializable trade summary for one CUSIP over a begin and end date. It carries rank,
 * descriptions, amounts and rates, price and yield ranges, changes against a previous period, and
 * issuer names. CompareTo orders instances by Value, largest first. Fields marked OptionalField
 * let binary deserialization accept serialized data that lacks them.
 */
using System;
using System.Runtime.Serialization;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class MostActiveTrade:IComparable<MostActiveTrade>
    {
        /// <summary>
        /// Each OptionalField backing field keeps its default when it is absent from the serialized
        /// data: null for the strings and nullable decimals.
        /// </summary>
        [OptionalField]
        private string _principalAmount;
        [OptionalField]
        private string _interestRate;
        [OptionalField]
        private string _parAmount;
        [OptionalField]
        private string _datedDate;
        /// <summary>
        /// This field is not nullable, so an end date that is missing or unset reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        [OptionalField]
        private DateTime _endDate;
        [OptionalField]
        private string _previousPeriod;
        [OptionalField]
        private  decimal? _previousPeriodMaximumPrice;
        [OptionalField]
        private  decimal? _previousPeriodMinimumPrice;
        [OptionalField]
        private decimal?  _minimumPrice;
        [OptionalField]
        private decimal? _maximumPrice;
        [OptionalField]
        private decimal? _minimumYield;
        [OptionalField]
        private decimal? _maximumYield;
        [OptionalField]
        private decimal? _changePrice;
        [OptionalField]
        private decimal? _changeYield;
        [OptionalField]
        private string _parChangefromPriorTimeframe;
        [OptionalField]
        private decimal? _totalTradesChange ;

        /// <summary>
        /// Auto-properties such as CUSIP and BeginDate have no OptionalField mark. Only the
        /// properties with explicit backing fields carry it.
        /// </summary>
        public string CUSIP { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate
        {
            get { return _endDate; }
            set { _endDate = value; }
        }
        public int Rank { get; set; }
        public string SecurityDescription { get; set; }
        public string MaturityDate { get; set; }
        public string DatedDate
        {
            get { return _datedDate; }
            set { _datedDate = value; }
        }

        public string PrincipalAmount
        {
            get { return _principalAmount; }
            set { _principalAmount = value; }
        }

        public string ParAmount
        {
            get { return _parAmount; }
            set { _parAmount = value; }
        }
        public string InterestRate
        {
            get { return _interestRate; }
            set { _interestRate = value; }
        }
        public string YieldAverage { get; set; }
        public string PriceAverage { get; set; }
        /// <summary>
        /// A nullable double, so an unknown trade count stays distinct from zero.
        /// </summary>
        public double? NumberOfTrades { get; set; }
        /// <summary>
        /// This is the sort key that CompareTo uses.
        /// </summary>
        public double Value { get; set; }
        public decimal? ChangePrice
        {
            get { return _changePrice; }
            set { _changePrice = value; }
        }
        public decimal? ChangeYield
        {
            get { return _changeYield; }
            set { _changeYield = value; }
        }

        public string PreviousPeriod
        {
            get { return _previousPeriod; }
            set { _previousPeriod = value; }
        }

        public decimal? PreviousPeriodMaximumPrice
        {
            get { return _previousPeriodMaximumPrice; }
            set { _previousPeriodMaximumPrice = value; }
        }

        public decimal? PreviousPeriodMinimumPrice
        {
            get { return _previousPeriodMinimumPrice; }
            set { _previousPeriodMinimumPrice = value; }
        }
        public decimal? MinimumPrice
        {
            get { return _minimumPrice; }
            set { _minimumPrice = value; }
        }
        public decimal? MaximumPrice
        {
            get { return _maximumPrice; }
            set { _maximumPrice = value; }
        }
        public decimal? MinimumYield
        {
            get { return _minimumYield; }
            set { _minimumYield = value; }
        }

        public decimal? MaximumYield
        {
            get { return _maximumYield; }
            set { _maximumYield = value; }
        }

        public decimal? TotalTradeAmount { get; set; }
        public string ParChangefromPriorTimeframe
        {
            get { return _parChangefromPriorTimeframe; }
            set { _parChangefromPriorTimeframe = value; }
        }
        public decimal? TotalTradesChange
        {
            get { return _totalTradesChange; }
            set { _totalTradesChange = value; }
        }

        public string LegalIssuerName { get; set; }
        public string LegalIssueDesc { get; set; }
        public string IssuerName { get; set; }
        public string IssueDesc { get; set; }

        /// <summary>
        /// Compares the other item's Value against this one, which reverses the usual order, so a
        /// sort puts the largest Value first. With Values 5 and 9, the item with 9 sorts ahead.
        /// Expects a non-null other.
        /// </summary>
        public int CompareTo(MostActiveTrade other)
        {
            return other.Value.CompareTo(Value);
        }

        /// <summary>
        /// A flag kept separate from the TotalTradeAmount value, and nothing in this class sets it
        /// from that amount.
        /// </summary>
        public bool TotalTradeAmountMMP { get; set; }
    }
}
