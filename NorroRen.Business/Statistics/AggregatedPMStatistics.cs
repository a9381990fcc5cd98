/*
 * One month's summary row: issue count, par total and average issue size.
 */
namespace NorroRen.Business.Statistics
{
    public class AggregatedPMStatistics
    {
        public string Month { get; set; }
        public int NoOfIssues { get; set; }
        public double ParValue { get; set; }
        public double AvgSizeofIssues { get; set; }


    }
}
