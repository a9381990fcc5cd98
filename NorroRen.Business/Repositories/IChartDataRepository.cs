using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;
using NorroRen.Business.Statistics;

namespace NorroRen.Business.Repositories
{
    /// <summary>
    /// Data for the market statistics charts, each over a date range.
    /// </summary>
    public interface IChartDataRepository
    {
        /// <summary>
        /// latestDays gives the specific days to chart, alongside the overall range.
        /// </summary>
        List<Statistic> GetTradeTypeData(List<DateTime> latestDays, DateTime beginDate, DateTime endDate);
        List<Statistic> GetTradeSizeData(DateTime beginDateText, DateTime endDateText);
        /// <summary>
        /// isSingleDaySearch switches the sector data between a single day and a range.
        /// </summary>
        List<Statistic> GetSectorData(bool isSingleDaySearch, DateTime beginDate, DateTime endDate);
        List<Statistic> GetMaturityData(DateTime beginDate, DateTime endDate);
        List<Statistic> GetSourceOfRepaymentData(DateTime beginDate, DateTime endDate);
        List<Statistic> GetCouponTypeData(DateTime beginDate, DateTime endDate);


        /// <summary>
        /// This statistics call is unique in that the month and Year are the month/year of the time that you wish to retrieve
        /// For example, Month = 1, Year = 2016 will return the statistics for January 2016
        /// 
        /// It also returns more than just the statistics, the AggregatedPMStatistics is used to display the graph this is, at the
        /// time of writing, a different format of the statistics needed, so we have to call it twice
        /// </summary>
        /// <param name="month"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        Tuple<List<PMStatisticsDetails>, List<AggregatedPMStatistics>> GetStatistics(int month, int year);

        /// <summary>
        /// Returns statistics only for the years chosen in selectedYears.
        /// </summary>
        List<AnnualCdStatistics2> GetCDStatistics(List<int> selectedYears);
    }
}
