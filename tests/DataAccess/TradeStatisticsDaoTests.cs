using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Enum;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Trade statistics (TradeStatisticsDAO) and the market-statistics codes
    // (MarketStatisticsConstantsParser).
    public class TradeStatisticsDaoTests
    {
        /// <summary>
        /// Column order matters: Row supplies its values in this same order, one value per column.
        /// </summary>
        private const string Columns = "begin_datetime, end_datetime, subsystem, category, execution_datetime, stats_function, stats_item, stats_procedure, stats_value, sub_category, sub_category_description";

        /// <summary>
        /// Only the date range and the value vary between rows. The other columns are fixed, with
        /// an execution time of 2024-05-02 01:00.
        /// </summary>
        private static object[] Row(DateTime begin, DateTime end, decimal value)
        {
            return R(begin, end, "EMMA", "TRADE", new DateTime(2024, 5, 2, 1, 0, 0), "SUM", "PAR", "proc", value, "ALL", "All trades");
        }

        [Fact]
        public void DailyStatistics_KeepOnlySingleDayRows()
        {
            var db = Fresh();
            // One row covers a single day (May 1 to May 1) and the other covers April 1 to 30.
            // Only the single-day row may come back from the daily call.
            db.Answer("pkg_emma_stats.sp_get_torroto_daily_statistics", Database.Table(Columns,
                Row(new DateTime(2024, 5, 1), new DateTime(2024, 5, 1), 1234.5m), Row(new DateTime(2024, 4, 1), new DateTime(2024, 4, 30), 99m)));

            var stats = new TradeStatisticsDAO().GetDailyStatisticsByCategory("EMMA", "TRADE", new DateTime(2024, 4, 1), new DateTime(2024, 5, 1));

            var s = stats.Single();
            // StatsValue comes back as a double, so 1234.5m is compared as 1234.5.
            Assert.Equal(new object[] { new DateTime(2024, 5, 1), "EMMA", "TRADE", new DateTime(2024, 5, 2, 1, 0, 0), "SUM", "PAR", "proc", 1234.5, "ALL", "All trades" },
                new object[] { s.BeginDate, s.SubSystem, s.Category, s.ExecutionDate, s.StatsFunction, s.StatsItem, s.StatsProcedure, s.StatsValue, s.SubCategory, s.SubCategoryDescription });
            var sent = Sent("pkg_emma_stats.sp_get_torroto_daily_statistics");
            // The daily procedure takes the range as p_early_date and p_late_date, with the
            // subsystem and category after them.
            Assert.Equal(new object[] { new DateTime(2024, 4, 1), new DateTime(2024, 5, 1), "EMMA", "TRADE" },
                new[] { sent["p_early_date"], sent["p_late_date"], sent["p_subsystem"], sent["p_category"] });
        }

        [Fact]
        public void PeriodStatistics_KeepEveryRow()
        {
            var db = Fresh();
            // The same two rows as in the daily test: the period call keeps both, in the order the
            // procedure returns them.
            db.Answer("pkg_emma_stats.sp_get_torroto_period_statistics", Database.Table(Columns,
                Row(new DateTime(2024, 5, 1), new DateTime(2024, 5, 1), 1m), Row(new DateTime(2024, 4, 1), new DateTime(2024, 4, 30), 2m)));

            var stats = new TradeStatisticsDAO().GetPeriodStatisticsByCategory("EMMA", "TRADE", new DateTime(2024, 4, 1), new DateTime(2024, 5, 1));

            Assert.Equal(new[] { 1.0, 2.0 }, stats.Select(s => s.StatsValue));
            // The period procedure names its start parameter p_begin_date, not p_early_date.
            Assert.Equal(new DateTime(2024, 4, 1), Sent("pkg_emma_stats.sp_get_torroto_period_statistics")["p_begin_date"]);
        }

        [Fact]
        public void LastNDatesAndLatestDate()
        {
            var db = Fresh();
            db.Answer("pkg_emma_stats.sp_get_last_n_dates", Database.Table("begin_datetime", R(new DateTime(2024, 5, 2)), R(new DateTime(2024, 5, 1))));
            db.Answer("pkg_emma_stats.sp_get_latest_date", Database.Table("latest_date", R(new DateTime(2024, 5, 2, 18, 0, 0))));
            // The two queued answers are used in call order: the first latest-date call gets a
            // time, the second gets a null, which must come back as null.
            db.Answer("pkg_emma_stats.sp_get_latest_date", Database.Table("latest_date", R((object)null)));
            var dao = new TradeStatisticsDAO();

            Assert.Equal(new[] { new DateTime(2024, 5, 2), new DateTime(2024, 5, 1) }, dao.GetLastNDates("EMMA", "TRADE", 2, new DateTime(2024, 5, 3)));
            Assert.Equal(new DateTime(2024, 5, 2, 18, 0, 0), dao.GetLatestStatisticsDate("EMMA"));
            Assert.Null(dao.GetLatestStatisticsDate("EMMA", "NONE"));
            // A null category throws before anything is sent.
            Assert.Throws<ArgumentNullException>(() => dao.GetLatestStatisticsDate("EMMA", null));

            var nDates = Sent("pkg_emma_stats.sp_get_last_n_dates");
            Assert.Equal(new object[] { 2, new DateTime(2024, 5, 3) }, new[] { nDates["p_number"], nDates["p_start_date"] });
            // The one-argument overload sends YIELDCURVE as the excluded category. An explicit
            // category is sent as given.
            Assert.Equal(new[] { "YIELDCURVE", "NONE" }, db.SentTo("pkg_emma_stats.sp_get_latest_date").Select(c => (string)c["p_excluded_categories"]));
        }

        /// <summary>
        /// Quarter and period are matched ignoring case ("q3", "weekly", "YEARLY"), but trade type
        /// and tax status are not ("customer sold" gives ""). "Q5" gives "" and "daily" gives None.
        /// </summary>
        [Theory]
        [InlineData("q3", "Quarterly", "Customer bought", "Tax Exempt", "Q3", TradeDatePeriod.Quaterly, "S", "N")]
        [InlineData("Q1", "weekly", "Inter-dealer Trade", "Taxable", "Q1", TradeDatePeriod.Weekly, "D", "Y")]
        [InlineData("Q4", "YEARLY", "Customer sold", "Subject to AMT", "Q4", TradeDatePeriod.Yearly, "P", "U")]
        [InlineData("Q5", "daily", "customer sold", "taxable", "", TradeDatePeriod.None, "", "")]
        public void MarketStatisticsCodes(string quarter, string period, string tradeType, string taxStatus, string quarterCode, TradeDatePeriod periodValue, string tradeCode, string taxCode)
        {
            Assert.Equal(quarterCode, MarketStatisticsConstantsParser.ParseQuarter(quarter));
            Assert.Equal(periodValue, MarketStatisticsConstantsParser.TradeDatePeriod(period));
            Assert.Equal(tradeCode, MarketStatisticsConstantsParser.TradeType(tradeType));
            Assert.Equal(taxCode, MarketStatisticsConstantsParser.TaxStatus(taxStatus));
        }
    }
}
