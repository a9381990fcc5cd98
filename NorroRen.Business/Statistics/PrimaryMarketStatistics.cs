/*
 * Reads primary-market issue rows for a month and year, groups them into per-month summaries and
 * buckets them into fixed par-value bands for charting. GetStatistics fetches the rows through the
 * injected DAO, builds one AggregatedPMStatistics per month name and overwrites the three Total
 * properties on the instance. Those totals therefore describe only the most recent GetStatistics
 * call and are not meaningful before one has run. The two range builders share the same seven
 * bands. The label builders format chart titles, the yearly one from the first and last aggregated
 * months.
 */
namespace NorroRen.Business.Statistics
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using BusinessModel.Model;
    using DataAccess.DAO;

    public interface IPrimaryMarketStatisticsProvider
    {
        double TotalIssues { get; set; }
        double TotalParValue { get; set; }
        double TotalAvgValue { get; set; }
        Tuple<List<PMStatisticsDetails>, List<AggregatedPMStatistics>> GetStatistics(int month, int year);
        double[] BuildParAmountRange(List<PMStatisticsDetails> statistics);
        double[] BuildTradeAmountRange(List<PMStatisticsDetails> statistics);
        String BuildLabelForMonth(string Month, string Year);
        String BuildLabelForYear(string Year, List<AggregatedPMStatistics> data);
    }

    public class PrimaryMarketStatisticsProvider : IPrimaryMarketStatisticsProvider
    {
        /// <summary>
        /// Sole data source; every row used by GetStatistics comes from this DAO.
        /// </summary>
        private readonly IPrimaryMarketStatisticsDAO _primaryMarketStatisticsDAO;
        public double TotalIssues { get; set; }
        public double TotalParValue { get; set; }
        public double TotalAvgValue { get; set; }
        public PrimaryMarketStatisticsProvider(IPrimaryMarketStatisticsDAO primaryMarketStatisticsDao)
        {
            _primaryMarketStatisticsDAO = primaryMarketStatisticsDao;
        }
        /// <summary>
        /// Parameterless construction wires in the concrete PrimaryMarketStatisticsDAO.
        /// </summary>
        [ExcludeFromCodeCoverage()]
        public PrimaryMarketStatisticsProvider()
            : this(new PrimaryMarketStatisticsDAO())
        {
        }
        public Tuple<List<PMStatisticsDetails>, List<AggregatedPMStatistics>> GetStatistics(int month, int year)
        {
            List<PMStatisticsDetails> result = _primaryMarketStatisticsDAO.GetPrimaryMarketStatistics(month, year);
            // Groups by the full month name of ClosingDate in the current culture, so rows from
            // different years with the same month share a group; groups keep first-appearance
            // order. Example: March rows with par 2,000,000 and 4,000,000 give NoOfIssues 2,
            // ParValue 6 and AvgSizeofIssues 3.
            List<AggregatedPMStatistics> aggregatedPm = result.GroupBy(i => i.ClosingDate.ToString("MMMM")).Select(g => new AggregatedPMStatistics { Month = g.Key, NoOfIssues = g.Count(), ParValue = g.Sum(i=>i.ParValue) / 1000000, AvgSizeofIssues = (g.Sum(i=>i.ParValue) / 1000000) / g.Count() }).ToList();

			// The totals are those of this call's rows.
			TotalIssues = TotalParValue = 0;
			// Summing the groups makes TotalIssues the row count and TotalParValue the par total
			// in millions.
			aggregatedPm.ForEach(d =>
			{
				TotalIssues += d.NoOfIssues;
			    TotalParValue += d.ParValue;
			});

            // Average issue size in millions, e.g. 6 / 2 = 3; with no rows this is 0 / 0, which
            // yields NaN for doubles rather than throwing.
            TotalAvgValue = TotalParValue/TotalIssues;
            return Tuple.Create(result, aggregatedPm);
        }

        /// <summary>
        /// Sums raw par (not millions) into seven bands, each inclusive at its upper bound: ≤10M,
        /// 10–30M, 30–50M, 50–100M, 100–500M, 500M–1B, &gt;1B; a 30,000,000 issue lands in the
        /// second band.
        /// </summary>
        public double[] BuildParAmountRange(List<PMStatisticsDetails> statistics)
        {
            return new[]
            {
                statistics.Where(i => i.ParValue <= 10000000).Sum(i => i.ParValue),
                statistics.Where(i => i.ParValue > 10000000 && i.ParValue <= 30000000).Sum(i => i.ParValue),
                statistics.Where(i => i.ParValue > 30000000 && i.ParValue <= 50000000).Sum(i => i.ParValue),
                statistics.Where(i => i.ParValue > 50000000 && i.ParValue <= 100000000).Sum(i => i.ParValue),
                statistics.Where(i => i.ParValue > 100000000 && i.ParValue <= 500000000).Sum(i => i.ParValue),
                statistics.Where(i => i.ParValue > 500000000 && i.ParValue <= 1000000000).Sum(i => i.ParValue),
                statistics.Where(i => i.ParValue > 1000000000).Sum(i => i.ParValue)
            };
        }

        /// <summary>
        /// Uses the same seven bands as BuildParAmountRange, but each element is the number of rows
        /// in the band, expressed as a double.
        /// </summary>
        public double[] BuildTradeAmountRange(List<PMStatisticsDetails> statistics)
        {
            return new double[]
            {
                double.Parse(statistics.Where(i => i.ParValue <= 10000000).Count().ToString()),
                double.Parse(statistics.Where(i => i.ParValue > 10000000 && i.ParValue <= 30000000).Count().ToString()),
                double.Parse(statistics.Where(i => i.ParValue > 30000000 && i.ParValue <= 50000000).Count().ToString()),
                double.Parse(statistics.Where(i => i.ParValue > 50000000 && i.ParValue <= 100000000).Count().ToString()),
                double.Parse(statistics.Where(i => i.ParValue > 100000000 && i.ParValue <= 500000000).Count().ToString()),
                double.Parse(statistics.Where(i => i.ParValue > 500000000 && i.ParValue <= 1000000000).Count().ToString()),
                double.Parse(statistics.Where(i => i.ParValue > 1000000000).Count().ToString())
            };
        }

        public string BuildLabelForMonth(string Month, string Year)
        {
            return string.Format("New Issuance by Size: {0} {1}", Month, Year);
        }

        public string BuildLabelForYear(string Year, List<AggregatedPMStatistics> data)
        {
            // First() throws on an empty list, so data must hold at least one group; the same Year
            // is printed on both ends of the span.
            return string.Format("New Issuance by Size: {0} {1} - {2} {3}", data.First().Month, Year, data.Last().Month, Year);
        }

    }
}
