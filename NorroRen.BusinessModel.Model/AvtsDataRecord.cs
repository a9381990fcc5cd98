/*
 * A flat record keyed by AvtsCtrlNum and Cusip9, holding publish, reset and posting times, reset
 * period, interest rate, par amounts, bid-to-cover and dealer count. Every numeric and date field
 * is nullable, so an absent value stays null rather than zero. Canceled is a nullable decimal
 * rather than a bool, and MinRate and MaxRate are kept as text.
 */
using System;
using System.Web;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class AvtsDataRecord
    {
        public decimal? SequenceNum { get; set; }
        public string AvtsCtrlNum { get; set; }
        public DateTime? PublishDateTime { get; set; }
        public string Cusip9 { get; set; }
        public string ArsVrdoInd { get; set; }
        public decimal? Canceled { get; set; }
        public DateTime? ResetDateTime { get; set; }
        public DateTime? PostingDateTime { get; set; }
        public decimal? ResetPeriod { get; set; }
        public decimal? InterestRate { get; set; }
        public decimal? MinDenomination { get; set; }
        public string RateType { get; set; }
        public decimal? ParAmountAuctioned { get; set; }
        public decimal? ParAmountRemarketed { get; set; }
        public decimal? NotificationPeriod { get; set; }
        public DateTime? IntRateEffDate { get; set; }
        public decimal? ParAmountBankBond { get; set; }
        public decimal? ParAmountInvestors { get; set; }
        public string MinRate { get; set; }
        public string MaxRate { get; set; }
        public decimal? ArsBidToCover { get; set; }
        public decimal? DealerCount { get; set; }
    }
}
