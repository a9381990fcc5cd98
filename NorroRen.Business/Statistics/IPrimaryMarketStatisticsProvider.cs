/*
 * Supplies primary market statistics for a month and year as a tuple of detail and aggregated
 * lists. It builds numeric ranges and labels from them, and carries settable issue, par and
 * average totals. IChartDataRepository.GetStatistics has the same signature.
 */
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;

namespace NorroRen.Business.Statistics
{
    public interface IPrimaryMarketStatisticsProvider
    {
        double TotalIssues { get; set; }
        double TotalParValue { get; set; }
        double TotalAvgValue { get; set; }

        Tuple<List<PMStatisticsDetails>, List<AggregatedPMStatistics>> GetStatistics(int month, int year);

        double[] BuildParAmountRange(List<PMStatisticsDetails> statistics);

        double[] BuildTradeAmountRange(List<PMStatisticsDetails> statistics);

        string BuildLabelForMonth(string Month, string Year);

        string BuildLabelForYear(string Year, List<AggregatedPMStatistics> data);
    }
}
