/*
 * Serializable set of trade statistics filters: trade date period, state, tax status, trade type,
 * the StatisticsBy and FilteredBy choices, and an optional date, month, year and quarter.
 */
using System;
using NorroRen.BusinessModel.Enum;

namespace NorroRen.BusinessModel.Model.MarketStatistics
{
    [Serializable]
    public class TradeStatisticsSearchCriteria
    {
        public TradeDatePeriod TradeDatePeriod { get; set; }
        public string State { get; set; }
        public string TaxStatus { get; set; }
        public string TradeType { get; set; }
        public StatisticsBy StatisticsBy { get; set; }
        public FilteredBy FilteredBy { get; set; }
        public DateTime? SelectedDate { get; set; }

        public int? Month { get; set; }
        public int? Year { get; set; }
        public string Quarter { get; set; }

        /// <summary>
        /// A plain int, so it reads 0 when never set.
        /// </summary>
        public int NumberofRecords { get; set; }
    }
}
