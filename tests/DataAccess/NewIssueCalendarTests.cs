using System;
using System.Data;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.Domain;
using NorroRen.Business.Utility;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // New-issue calendar (NewIssueCalendarDao and Domain.NewIssueCalendarBuilder).
    public class NewIssueCalendarTests
    {
        private const string G32 = "emma.pkg_nic.sp_get_recently_sold_issues";
        private const string Nic = "searchuser.pkg_nic.sp_get_nic_data";
        private const string G32Columns = "ISSUE_DESC, ISSUER_NAME, FORMAL_AWARD_DATE, STATE, AMOUNT, MIN_MATURITY_DATE, MAX_MATURITY_DATE, ISSUE_ID, FINAL_SCALE, OFF_TYPE, CUSIP_LIST, TAX_STATUS_TYPE, WIN_LEAD_MANAGER";
        private const string IpreoColumns = "ISSUE_KEY_NO, SERIES_ID, ISSUE_DESCRIPTION, SALE_DATE_TIME, ISSUER_NAME, ISSUER_STATE, SERIES_AMOUNT, OFFERING_TYPE, FA_NAME, BANK_QUALIFIED_TYPE, BB_BOND_TYPE, TAX_STATUS_TYPE, SERIES_MIN_MAT_DATE, SERIES_MAX_MAT_DATE, SERIES_WIN_LEAD_MANAGER, ISSUE_STATUS_TYPE, FREQUENCY, SECURITY_TYPE, DEAL_TYPE, COUPON_TYPE, CALL_TYPE_DESC, PROCEEDS_TYPE, INSURED_BY_ISSUER_FLAG, DATED_DATE, CUSIP9, MULTIPLE_SERIES";

        /// <summary>
        /// The range depends on the current time. Tests take one value before and one after the
        /// call and accept either, in case a period boundary is crossed meanwhile.
        /// </summary>
        private static DateTime? DashboardStart()
        {
            return TimePeriodUtil.GetRangeForTimePeriod(TimePeriod.StartOfDashboardPeriod).BeginDate;
        }

        private static object[] G32Row(string issueId, int day, string cusips, string tax = "N")
        {
            return R("Series " + issueId, "Ames", new DateTime(2024, 5, day), "IA", 1000000m, new DateTime(2025, 1, 1), new DateTime(2044, 1, 1), issueId, "YES", "C", cusips, tax, "Lead Bank");
        }

        private static DataTable Ipreo(params object[][] rows)
        {
            return Named(IpreoColumns + ", ESG_CERT_TYPE_CD", rows);
        }

        /// <summary>
        /// Alternating column names and values, so each row fills only the named columns.
        /// </summary>
        private static object[] IpreoRow(string key, int day, string cusips, string esg = null)
        {
            return R("ISSUE_KEY_NO", key, "SERIES_ID", "1", "SALE_DATE_TIME", new DateTime(2024, 5, day), "CUSIP9", cusips, "ESG_CERT_TYPE_CD", esg);
        }

        [Fact]
        public void RecentG32Series_MapEachRowAsOneSoldSeries_SortedByTimeOfSale()
        {
            var db = Fresh();
            // Rows are given out of sale order (day 9 before day 3) to prove the result is sorted.
            // Tax "Y" maps to "Taxable" and "N" to "Tax Exempt".
            db.Answer(G32, Database.Table(G32Columns, G32Row("I2", 9, "A1,A2", "Y"), G32Row("I1", 3, null)));
            var start = DashboardStart();

            var series = new NewIssueCalendarDao().GetRecentG32SeriesInformation().ToList();

            Assert.Equal(new[] { "I1", "I2" }, series.Select(s => s.IssueId));
            var s2 = series[1];
            // Status is always "Sold" and SeriesId always "1" for G-32 rows, whatever the columns
            // hold.
            Assert.Equal(new[] { "Series I2", "Ames", "IA", "YES", "C", "Sold", "1", "Taxable" },
                new[] { s2.IssuerDescription, s2.IssuerName, s2.State, s2.FinalScale, s2.OfferingType, s2.IssueStatusType, s2.SeriesId, s2.TaxStatus });
            Assert.Equal(1000000m, s2.TotalAmountInDollars);
            Assert.Equal(new DateTime(2044, 1, 1), s2.FinalMaturityDate);
            Assert.Equal(new[] { "A1", "A2" }, s2.Cusip9s);
            Assert.Equal(new[] { "Lead Bank" }, s2.LeadManagers);
            Assert.False(s2.HasMultipleSeries);
            // A null CUSIP_LIST gives an empty list, not null.
            Assert.Empty(series[0].Cusip9s);
            Assert.Equal("Tax Exempt", series[0].TaxStatus);
            Assert.Contains(Sent(G32)["p_settle_date_begin"], new object[] { start, DashboardStart() });
        }

        [Fact]
        public void IpreoSeries_MapListsSplitOnDoublePipesAndTheOptionalEsgColumns()
        {
            var db = Fresh();
            // The first answer carries both ESG columns and the second carries neither, so the
            // mapper must accept either shape. Names split on "||" and CUSIPs split on ",".
            db.Answer(Nic, Named(IpreoColumns + ", ESG_CERT_TYPE_CD, ESG_CERT_VERIFIER_NAME",
                R("ISSUE_KEY_NO", 77m, "SERIES_ID", 2m, "ISSUE_DESCRIPTION", "GO Bonds", "SALE_DATE_TIME", new DateTime(2024, 6, 1, 10, 0, 0), "SERIES_AMOUNT", 5000000m,
                  "FA_NAME", "Adv One||Adv Two", "SERIES_WIN_LEAD_MANAGER", "Bank A||Bank B", "CUSIP9", "B1,B2", "MULTIPLE_SERIES", "Y", "TAX_STATUS_TYPE", "Tax Exempt",
                  "DATED_DATE", new DateTime(2024, 6, 15), "ESG_CERT_TYPE_CD", "GREEN", "ESG_CERT_VERIFIER_NAME", "Verifier")));
            // Answers for the same procedure are consumed in order: the first call gets the first
            // table.
            db.Answer(Nic, Database.Table(IpreoColumns, R(1m, 1m, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, "N")));

            var full = new NewIssueCalendarDao().GetUpcomingCompetitiveIpreoSeriesInformation().Single();
            var bare = new NewIssueCalendarDao().GetUpcomingCompetitiveIpreoSeriesInformation().Single();

            // Decimal keys come back as strings, e.g. 77m gives "77".
            Assert.Equal(new[] { "77", "2", "GO Bonds", "Tax Exempt", "NO", "GREEN", "Verifier" },
                new[] { full.IssueKeyNumber, full.SeriesId, full.IssuerDescription, full.TaxStatus, full.FinalScale, full.EsgCertificateType, full.EsgCertificateVerifier });
            Assert.Equal(new[] { "Adv One", "Adv Two" }, full.FinancialAdvisors);
            Assert.Equal(new[] { "Bank A", "Bank B" }, full.LeadManagers);
            Assert.Equal(new[] { "B1", "B2" }, full.Cusip9s);
            Assert.True(full.HasMultipleSeries);
            Assert.Equal(new DateTime(2024, 6, 15), full.DatedDate);
            Assert.Empty(bare.FinancialAdvisors);
            Assert.Empty(bare.Cusip9s);
            // A missing ESG column gives "", not null.
            Assert.Equal("", bare.EsgCertificateType);
            Assert.False(bare.HasMultipleSeries);
        }

        /// <summary>
        /// Each query's parameters: competitive sends "C" and Initial, negotiated sends "N" and
        /// Initial, sold sends Sold from the dashboard start, and all sends no filters with a
        /// 1900-01-01 sale date.
        /// </summary>
        [Theory]
        [InlineData("competitive", "C", false, "Initial")]
        [InlineData("negotiated", "N", false, "Initial")]
        [InlineData("sold", null, true, "Sold")]
        [InlineData("all", null, false, null)]
        public void IpreoQueries_SendTheirOfferingTypeSaleDateAndStatus(string which, string offeringType, bool sinceDashboardStart, string status)
        {
            var db = Fresh();
            // Keys are answered out of sale order, so the ascending K1, K2 result shows sorting.
            db.Answer(Nic, Ipreo(IpreoRow("K2", 9, "X"), IpreoRow("K1", 2, "Y")));
            var dao = new NewIssueCalendarDao();
            var start = DashboardStart();

            var series = which == "competitive" ? dao.GetUpcomingCompetitiveIpreoSeriesInformation()
                : which == "negotiated" ? dao.GetUpcomingNegotiatedIpreoSeriesInformation()
                : which == "sold" ? dao.GetRecentlySoldIpreoSeriesInformation() : dao.GetAllIpreoSeriesInformation();

            Assert.Equal(new[] { "K1", "K2" }, series.Select(s => s.IssueKeyNumber));
            var sent = Sent(Nic);
            Assert.Equal(offeringType ?? (object)DBNull.Value, sent["p_offering_type"]);
            Assert.Equal(status ?? (object)DBNull.Value, sent["p_issue_status_type"]);
            var saleDate = sent["p_sale_date_begin"];
            if (sinceDashboardStart)
                Assert.Contains(saleDate, new object[] { start, DashboardStart() });
            else
                Assert.Equal(which == "all" ? new DateTime(1900, 1, 1) : (object)DBNull.Value, saleDate);
        }

        [Fact]
        public void RecentlySold_JoinsG32SeriesWithIpreoSeriesThatShareNoCusip_SortedByTimeOfSale()
        {
            var db = Fresh();
            // Series G1 owns A1 and A2, so the Ipreo series K-DUP, which also lists A2, must be
            // dropped.
            db.Answer(G32, Database.Table(G32Columns, G32Row("G1", 10, "A1,A2")));
            db.Answer(Nic, Ipreo(IpreoRow("K-DUP", 5, "A2,A9"), IpreoRow("K-NEW", 12, "B1"), IpreoRow("K-OLD", 1, "C1")));
            // The second Nic call is the unfiltered "all" query, used only to find each CUSIP's
            // ESG type.
            db.Answer(Nic, Ipreo(IpreoRow("ALL1", 1, "A1,A2", "GREEN")));

            var response = new NewIssueCalendarBuilder().GetNewIssueRecentlySoldInformation();

            Assert.Null(response.Competitive);
            Assert.Null(response.Negotiated);
            // The merged list is ordered by sale day: K-OLD on day 1, G1 on day 10, K-NEW on day
            // 12.
            Assert.Equal(new[] { "K-OLD", "G1", "K-NEW" }, response.RecentlySold.Select(s => s.IssueId ?? s.IssueKeyNumber));
            Assert.Equal("GREEN", response.RecentlySold[1].EsgCertificateType);
            // The sold query runs before the all query.
            Assert.Equal(new object[] { "Sold", DBNull.Value }, db.SentTo(Nic).Select(c => c["p_issue_status_type"]));
        }

        /// <summary>
        /// When all CUSIPs of a series share one type, the series gets that type. Any difference,
        /// including a CUSIP with no row beside one that has a type, gives EsgTypeSeeOs. No type
        /// anywhere gives "".
        /// </summary>
        [Theory]
        [InlineData("GREEN", "GREEN", "GREEN")]
        [InlineData("GREEN", "SOCIAL", NewIssueCalendarBuilder.EsgTypeSeeOs)]
        [InlineData("GREEN", null, NewIssueCalendarBuilder.EsgTypeSeeOs)]
        [InlineData("", null, "")]
        [InlineData("", "GREEN", NewIssueCalendarBuilder.EsgTypeSeeOs)]
        public void RecentlySold_MergesTheEsgTypeOfEveryCusipOfAG32Series(string first, string second, string expected)
        {
            var db = Fresh();
            db.Answer(G32, Database.Table(G32Columns, G32Row("G1", 10, "A1,A2")));
            // An empty sold answer leaves the G-32 series as the only result.
            db.Answer(Nic, Ipreo());
            db.Answer(Nic, second == null
                ? Ipreo(IpreoRow("ALL1", 1, "A1", first))
                : Ipreo(IpreoRow("ALL1", 1, "A1", first), IpreoRow("ALL2", 1, "A2", second)));

            var series = new NewIssueCalendarBuilder().GetNewIssueRecentlySoldInformation().RecentlySold.Single();

            Assert.Equal(expected, series.EsgCertificateType);
        }

        [Fact]
        public void UpcomingCompetitiveAndNegotiated_FillOnlyTheirOwnList()
        {
            var db = Fresh();
            db.Answer(Nic, Ipreo(IpreoRow("C1", 1, "X")));
            db.Answer(Nic, Ipreo(IpreoRow("N1", 1, "Y")));
            var builder = new NewIssueCalendarBuilder();

            var competitive = builder.GetNewIssueUpcomingCompetitiveInformation();
            var negotiated = builder.GetNewIssueUpcomingNegotiatedInformation();

            Assert.Equal("C1", competitive.Competitive.Single().IssueKeyNumber);
            Assert.Null(competitive.Negotiated);
            Assert.Null(competitive.RecentlySold);
            Assert.Equal("N1", negotiated.Negotiated.Single().IssueKeyNumber);
            Assert.Null(negotiated.Competitive);
            // Each builder call sends only its own offering type, in call order.
            Assert.Equal(new[] { "C", "N" }, db.SentTo(Nic).Select(c => (string)c["p_offering_type"]));
        }
    }
}
