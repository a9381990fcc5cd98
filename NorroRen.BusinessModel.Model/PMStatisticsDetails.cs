using System;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// One primary-market issue counted in the primary-market statistics.
    /// </summary>
    public class PMStatisticsDetails
    {
        public string IssueId { get; set; }
        public double ParValue { get; set; }
        public DateTime ClosingDate { get; set; }
        public DateTime UpdateDate { get; set; }
    }
}
