/*
 * Per-CUSIP pricing and timing for an issue: maturity, initial offering price and yield, award and
 * first trade times.
 */
using System;

namespace NorroRen.Business.DataAccess.DTO
{
    [Serializable]
    public class PPNiidsDataDTO
    {
        public String Cusip9 { get; set; }
        public DateTime? MaturityDate { get; set; }
        public decimal? InitialOfferingPricePercent { get; set; }
        public decimal? InitialOfferingYield { get; set; }
        public DateTime? FormalAwardDateTime { get; set; }
        public DateTime? FirstTradeExecDateTime { get; set; }
        public string IssueId { get; set; }


    }
}
