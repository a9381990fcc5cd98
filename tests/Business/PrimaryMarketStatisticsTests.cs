using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.Statistics;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // Primary-market statistics (PrimaryMarketStatisticsProvider) over the stand-in database.
    [EnUs]
    public class PrimaryMarketStatisticsTests
    {
        private const string Procedure = "pkg_graphics.sp_get_issue_month_year_formdt";
        private const string Columns = "ISSUE_ID, PAR_VALUE, CLOSING_DT, UPDATE_DT";

        [Fact]
        public void Statistics_AreAddedUpByMonth_InMillions_WithSizeBandsAndLabels()
        {
            // I1 and I2 close in January and I3 in February, which gives two months in the result.
            Fresh().Answer(Procedure, Database.Table(Columns,
                R("I1", 5000000m, D.T("2016-01-05"), D.T("2016-01-06")), R("I2", 15000000m, D.T("2016-01-20"), D.T("2016-01-21")), R("I3", 40000000m, D.T("2016-02-10"), D.T("2016-02-11"))));
            var provider = new PrimaryMarketStatisticsProvider();

            var statistics = provider.GetStatistics(0, 2016);

            Assert.Equal(new[] { "I1", "I2", "I3" }, statistics.Item1.Select(s => s.IssueId));
            // January adds up to 5 + 15 = 20 million over 2 issues, an average of 10. February has
            // 40 over 1, an average of 40.
            Assert.Equal(new[] { "January/2/20/10", "February/1/40/40" }, statistics.Item2.Select(m => m.Month + "/" + m.NoOfIssues + "/" + m.ParValue + "/" + m.AvgSizeofIssues));
            // The totals are 3 issues and 60 million, so the average is 60 / 3 = 20.
            Assert.Equal(new[] { 3.0, 60, 20 }, new[] { provider.TotalIssues, provider.TotalParValue, provider.TotalAvgValue });
            // The par bands hold raw amounts, not millions: 5e6 falls in band 0, 1.5e7 in band 1
            // and 4e7 in band 2.
            Assert.Equal(new[] { 5e6, 1.5e7, 4e7, 0, 0, 0, 0 }, provider.BuildParAmountRange(statistics.Item1));
            Assert.Equal(new[] { 1.0, 1, 1, 0, 0, 0, 0 }, provider.BuildTradeAmountRange(statistics.Item1));
            Assert.Equal("New Issuance by Size: January 2016", provider.BuildLabelForMonth("January", "2016"));
            Assert.Equal("New Issuance by Size: January 2016 - February 2016", provider.BuildLabelForYear("2016", statistics.Item2));
            var sent = Sent(Procedure);
            // Month 0 reaches the procedure exactly as it was given.
            Assert.Equal(new object[] { 0, 2016 }, new[] { sent["p_month_number"], sent["p_year_4digits"] });
        }

        /// <summary>
        /// Each value sits on a boundary or one above it. For example, 10,000,000 stays in band 0
        /// and 10,000,001 moves to band 1.
        /// </summary>
        [Theory]
        [InlineData(10000000, 0)]
        [InlineData(10000001, 1)]
        [InlineData(30000000, 1)]
        [InlineData(50000000, 2)]
        [InlineData(100000000, 3)]
        [InlineData(500000000, 4)]
        [InlineData(1000000000, 5)]
        [InlineData(1000000001, 6)]
        public void SizeBands_IncludeTheirUpperBound(double par, int band)
        {
            var issues = new List<PMStatisticsDetails> { new PMStatisticsDetails { ParValue = par } };
            var provider = new PrimaryMarketStatisticsProvider();

            Assert.Equal(par, provider.BuildParAmountRange(issues)[band]);
            Assert.Equal(1, provider.BuildTradeAmountRange(issues)[band]);
            // A single issue lands in exactly one band, so the bands sum to its par.
            Assert.Equal(par, provider.BuildParAmountRange(issues).Sum());
        }

        [Fact]
        public void TheTotals_AreThoseOfTheLastPeriodLoaded()
        {
            Fresh().Answer(Procedure, Database.Table(Columns, R("I1", 5000000m, D.T("2016-01-05"), D.T("2016-01-06"))));
            // The second answer serves the second call. The totals then hold only February's 2
            // issues, 40 million and an average of 20, and January's 5 million is not carried
            // over.
            Database.Instance.Answer(Procedure, Database.Table(Columns, R("I2", 30000000m, D.T("2016-02-05"), D.T("2016-02-06")), R("I3", 10000000m, D.T("2016-02-15"), D.T("2016-02-16"))));
            var provider = new PrimaryMarketStatisticsProvider();

            provider.GetStatistics(1, 2016);
            provider.GetStatistics(2, 2016);

            Assert.Equal(new[] { 2.0, 40, 20 }, new[] { provider.TotalIssues, provider.TotalParValue, provider.TotalAvgValue });
        }
    }
}
