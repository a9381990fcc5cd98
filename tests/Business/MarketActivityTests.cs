using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.Domain;
using NorroRen.BusinessModel.Model.Search;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.Business
{
    // Pre-sale listings and the state picker (MarketActivityProcessor) over the stand-in database.
    [EnUs]
    public class MarketActivityTests
    {
        private const string PreSales = "pkg_presale.sp_get_presale_subm";
        private const string Columns = "transaction_id, submission_id, security_type, cusip_issuer, dated_date, state, issuer_name, issue_desc, update_date_time, document_id, SUBMISSION_SOURCE, ISSUE_ID";

        [Fact]
        public void PreSaleSearch_LinksIssuerPreSalesToTheirSubmission_AndOthersToTheIssue()
        {
            // Issuer pre-sales (SUBMISSION_SOURCE ISSUER_PRESALE) link to their submission and
            // document preview. Any other source links all three URLs to the issue.
            Fresh().Answer(PreSales, Database.Table(Columns,
                R("T1", "S1", "CUSIP9", "030370", D.T("2024-07-01"), "IA", "Ames", "Series A", D.T("2024-06-12T09:30"), "D1", "ISSUER_PRESALE", "I1"),
                R("T2", "S2", "CUSIP9", "030371", null, "IA", "Boone", "Series B", D.T("2024-06-11"), "D2", "UNDERWRITER", "I2")));

            // With only a begin date given, both from and to are that day. 06/01/2024 is read as 1
            // June (464).
            var items = new MarketActivityProcessor().PSSearch(new PreSaleSearchCriteriaForm { State = "IA", PostingDateBeginString = "06/01/2024" });

            var a = items[0];
            Assert.Equal(new object[] { D.T("2024-06-12T09:30"), "Ames", "IA", "Series A", D.T("2024-07-01") }, new object[] { a.PostingDateTime, a.IssuerName, a.State, a.IssueDescription, a.DatedDate });
            Assert.Equal(new[] { "PreSaleView/PreSaleSubmissionDetails.aspx?id=S1", "PreSaleView/PreSaleSubmissionDetails.aspx?id=S1", "PreSalePreview/PreSalePreview.aspx?documentId=D1&transactionId=T1" },
                new[] { a.IssueDescriptionUrl, a.PreSaleAvailableUrl, a.PreSalePreviewUrl });
            var b = items[1];
            Assert.Equal(new[] { "IssueView/Details/I2", "IssueView/Details/I2", "IssueView/Details/I2" }, new[] { b.IssueDescriptionUrl, b.PreSaleAvailableUrl, b.PreSalePreviewUrl });
            var sent = Sent(PreSales);
            Assert.Equal(new object[] { "IA", D.T("2024-06-01"), D.T("2024-06-01") }, new[] { sent["p_state"], sent["p_posting_from_date"], sent["p_posting_to_date"] });
        }

        /// <summary>
        /// LastYear goes through the parameterless overload. An unknown period falls back to the
        /// same one-year range, and Today asks for today only.
        /// </summary>
        [Theory]
        [InlineData("LastYear", -1, 0)]
        [InlineData("Bogus", -1, 0)]
        [InlineData("Today", 0, 0)]
        public void PreSalesByPeriod_AskForThePeriodUpToToday_AnUnknownOneMeaningTheLastYear(string period, int beginYears, int beginDays)
        {
            Fresh().Answer(PreSales, Database.Table(Columns));

            Assert.Empty(period == "LastYear" ? new MarketActivityProcessor().GetPSIssuesByDateRange() : new MarketActivityProcessor().GetPSIssuesByDateRange(period));

            var sent = Sent(PreSales);
            // Both ends are compared with DateTime.Today at assertion time.
            Assert.Equal(new object[] { DateTime.Today.AddYears(beginYears).AddDays(beginDays), DateTime.Today }, new[] { sent["p_posting_from_date"], sent["p_posting_to_date"] });
        }

        [Fact]
        public void TheStatePicker_StartsWithABlankChoice()
        {
            Fresh().Answer("pkg_load_data.sp_get_state", Database.Table("state, formal_name", R("IA", "Iowa"), R("VA", "Virginia")));

            var states = new MarketActivityProcessor().GetStateList();

            // The first entry is blank. Text and value are both the state code, and the formal
            // name is not used.
            Assert.Equal(new[] { "/", "IA/IA", "VA/VA" }, states.Select(s => s.Text + "/" + s.Value));
        }
    }
}
