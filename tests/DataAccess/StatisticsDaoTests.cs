using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // CD statistics (CdStatisticsDao), factbook counts (FactbookDataDao) and primary-market
    // statistics (PrimaryMarketStatisticsDAO).
    public class StatisticsDaoTests
    {
        [Fact]
        public void CdStatistics_ReadTheMonthYearAndTheDescriptionFromTheXml()
        {
            var db = Fresh();
            // STATS_VALUE is read with GetInt32, which the Oracle reader serves from a NUMBER
            // column; the stand-in's reader returns the cell as it is, so the row holds an int.
            db.Answer("emma.pkg_emma_stats.sp_get_cd_statistics", Database.Table("SUB_CATEGORY_DESCRIPTION, STATS_ITEM, STATS_VALUE, BEGIN_DATETIME, SUB_CATEGORY",
                R("<ROWSET><COLUMN NAME='CODE'>BC</COLUMN><COLUMN NAME='DESC'>Bond calls</COLUMN></ROWSET>", "BOND_CALL", 17, new DateTime(2022, 3, 1), "EVENT")));

            // Years are joined with commas and no spaces, so 2021 and 2022 are sent as
            // "2021,2022".
            var stat = new CdStatisticsDao().GetCdStatisticsData("EMMA", "CD", new List<int> { 2021, 2022 }).Single();

            // The description is the DESC element inside the XML held in SUB_CATEGORY_DESCRIPTION.
            // Month and year are split from BEGIN_DATETIME, so 1 March 2022 gives 3 and 2022.
            Assert.Equal(new object[] { "Bond calls", "BOND_CALL", 17, 3, 2022, "EVENT" }, new object[] { stat.CategoryDescription, stat.Category, stat.Count, stat.Month, stat.Year, stat.Type });
            var sent = Sent("emma.pkg_emma_stats.sp_get_cd_statistics");
            Assert.Equal(new object[] { "EMMA", "CD", "2021,2022" }, new[] { sent["p_subsystem"], sent["p_category"], sent["p_years"] });
        }

        [Fact]
        public void FactbookCounts_ForEachReport()
        {
            var db = Fresh();
            var begin = new DateTime(2023, 1, 1);
            var end = new DateTime(2023, 12, 31);
            // The all-null second row shows that a null count reads as 0, while a null begin date
            // stays null.
            db.Answer("emma.pkg_factbook.get_pm_issue_counts", Database.Table("begin_dt, end_dt, cnt", R(begin, end, 1200m), R(null, null, null)));
            db.Answer("emma.pkg_factbook.get_cd_event_counts", Database.Table("disclosure_type, disclosure_category, begin_dt, end_dt, cnt", R("EVENT", "BOND_CALL", begin, end, 35m)));
            db.Answer("emma.pkg_factbook.get_cd_event_counts_by_state", Database.Table("state, begin_dt, end_dt, cnt", R("IA", begin, end, 4m)));
            var dao = new FactbookDataDao();

            var pm = dao.GetPmIssueCounts(begin, end);
            var cd = dao.GetCdEventCounts(begin, end).Single();
            var byState = dao.GetCdEventCountsByState(begin, end).Single();

            // Counts arrive as decimals (1200m) and are returned as ints.
            Assert.Equal(new[] { 1200, 0 }, pm.Select(c => c.Count));
            Assert.Equal(new DateTime?[] { begin, null }, pm.Select(c => c.BeginDate));
            Assert.Equal("EVENT/BOND_CALL/35/" + end, cd.DisclosureType + "/" + cd.DisclosureCategory + "/" + cd.Count + "/" + cd.EndDate);
            Assert.Equal("IA/4", byState.State + "/" + byState.Count);
            foreach (var p in new[] { "emma.pkg_factbook.get_pm_issue_counts", "emma.pkg_factbook.get_cd_event_counts", "emma.pkg_factbook.get_cd_event_counts_by_state" })
            {
                // All three reports take the same begin and end dates, unchanged.
                Assert.Equal(new object[] { begin, end }, new[] { Sent(p)["p_begin_date"], Sent(p)["p_end_date"] });
            }
        }

        [Fact]
        public void PrimaryMarketStatistics_MapParValueAndDatesWithTheirDefaults()
        {
            var db = Fresh();
            // The second row has no par value and no closing date, to show the defaults used for
            // them.
            db.Answer("pkg_graphics.sp_get_issue_month_year_formdt", Database.Table("ISSUE_ID, PAR_VALUE, CLOSING_DT, UPDATE_DT",
                R("I1", 2500000m, new DateTime(2024, 3, 15), new DateTime(2024, 3, 20, 8, 0, 0)), R("I2", null, null, new DateTime(2024, 3, 21))));

            var details = new PrimaryMarketStatisticsDAO().GetPrimaryMarketStatistics(3, 2024);

            Assert.Equal(new[] { "I1", "I2" }, details.Select(d => d.IssueId));
            // A null PAR_VALUE reads as 0.0, not null.
            Assert.Equal(new[] { 2500000.0, 0.0 }, details.Select(d => d.ParValue));
            // A null CLOSING_DT reads as DateTime.MinValue, not null.
            Assert.Equal(new[] { new DateTime(2024, 3, 15), DateTime.MinValue }, details.Select(d => d.ClosingDate));
            Assert.Equal(new DateTime(2024, 3, 20, 8, 0, 0), details[0].UpdateDate);
            var sent = Sent("pkg_graphics.sp_get_issue_month_year_formdt");
            // Month and year go as plain ints, so March 2024 is sent as 3 and 2024.
            Assert.Equal(new object[] { 3, 2024 }, new[] { sent["p_month_number"], sent["p_year_4digits"] });
        }
    }
}
