using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.Domain;
using NorroRen.BusinessModel.Model.Search;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Market-activity lists by date (new issues, OS, ARD) through IssueDetailBuilder, and the
    // shared issue mapper IssueDAO.BuildIssue they rest on.
    public class MarketActivityListTests
    {
        private const string Columns = "issue_id, issue_hash, sm_issue_desc, issue_desc, sm_issuer_name, issuer_name, state, state_name, issue_type, security_type, sm_dated_date, dated_date, dated_date_user, source, cusip6, closing_date, settle_date, orig_principal_amt, par_value, approx_total, document_id, transaction_id, submission_id, posting_date_time, underwritten_flag, niids_eligible_ind, G36_flag, g32_declaration_flag, first_maturity_date, retail_order_period_flag";

        [Theory]
        [InlineData("new", "pkg_issue.sp_get_new_issues_v2", "p_settle_date_begin", false)]
        [InlineData("os", "pkg_issue.sp_get_posted_pm_doc_issues_v2", "p_posting_date_begin", false)]
        [InlineData("ard", "pkg_issue.sp_get_posted_sm_doc_issues", "p_posting_date_begin", true)]
        public void IssuesByDateRange_SendTheRangeAndBuildEachIssue(string list, string procedure, string beginParameter, bool paged)
        {
            var db = Fresh();
            // This table has only some of BuildIssue's columns, so the mapper must accept absent
            // columns. RecordCount comes from approx_total (2).
            db.Answer(procedure, Database.Table("issue_id, issue_desc, issuer_name, state, issue_type, security_type, dated_date, approx_total",
                R("I1", "Series A", "Ames", "IA", "NEWISSUE", "CUSIP9", new DateTime(2024, 5, 1), 2m), R("I2", "Series B", "Boone", "IA", "NEWISSUE", "CUSIP9", null, 2m)));
            // MinRowNum and MaxRowNum derive from PageNum, and only the ARD list sends them.
            var criteria = new SearchCriteriaFormBase { BeginDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 8), PageNum = 1 };
            IIssueDetailBuilder builder = new IssueDetailBuilder();

            var issues = list == "new" ? builder.GetAllNewIssues(criteria) : list == "os" ? builder.GetOSIssuesByDateRange(criteria) : builder.GetARIssuesByDateRange(criteria);

            Assert.Equal(new[] { "I1/Series A/Ames/2", "I2/Series B/Boone/2" }, issues.Select(i => i.IssueId + "/" + i.IssueName + "/" + i.IssuerName + "/" + i.RecordCount));
            Assert.Equal(new DateTime(2024, 5, 1), issues[0].DatedDate);
            var sent = Sent(procedure);
            Assert.Equal(new DateTime(2024, 5, 1), sent[beginParameter]);
            // The end parameter name is derived from the begin one, e.g. p_settle_date_begin gives
            // p_settle_date_end.
            Assert.Equal(new DateTime(2024, 5, 8), sent[beginParameter.Replace("begin", "end")]);
            // Only the paged procedure receives row bounds; the other two must not get p_row_max
            // at all.
            Assert.Equal(paged, sent.Parameters.Any(p => p.Name == "p_row_max"));
            if (paged)
                Assert.Equal(new object[] { criteria.MinRowNum, criteria.MaxRowNum }, new[] { sent["p_row_min"], sent["p_row_max"] });
        }

        [Fact]
        public void BuildIssue_PrefersSecurityMasterNames_AndFallsBackColumnByColumn()
        {
            var db = Fresh();
            // The first row fills every column. The second uses nulls, empty strings and odd flag
            // values to drive each fallback.
            db.Answer("pkg_issue.sp_get_new_issues_v2", Database.Table(Columns,
                R("I1", "H1", "SM desc", "desc", "SM issuer", "issuer", "IA", "Iowa", "NEWISSUE", "CUSIP9", null, new DateTime(2020, 1, 1), new DateTime(2021, 1, 1), 2m, "030370",
                  new DateTime(2024, 6, 1), new DateTime(2024, 6, 9), 5000000m, 1m, 3m, "D1", "T1", "S1", new DateTime(2024, 5, 1, 9, 0, 0), "N", "Y", "Y", "N", new DateTime(2025, 1, 1), "Y"),
                R("I2", null, null, "desc", "", "issuer", "IA", null, "NEWISSUE", "NONCUSIP", new DateTime(2019, 1, 1), new DateTime(2020, 1, 1), new DateTime(2021, 1, 1), null, null,
                  null, new DateTime(2024, 6, 9), null, 1m, null, null, null, null, null, null, null, "y", "maybe", null, null)));

            // An empty criteria object is enough, because the answer is keyed by procedure name
            // only.
            var issues = IssueDetailBuilder.GetAllNewIssues(new SearchCriteriaFormBase());

            var a = issues[0];
            // The sm_ columns win whenever they hold a value.
            Assert.Equal(new[] { "SM desc", "SM issuer", "Iowa", "030370", "H1" }, new[] { a.IssueName, a.IssuerName, a.StateName, a.Cusip6, a.IssueHashId });
            Assert.Equal(new DateTime(2020, 1, 1), a.DatedDate);   // sm_dated_date is null, so dated_date
            // closing_date is set here, so it wins over settle_date.
            Assert.Equal(new DateTime(2024, 6, 1), a.ExpectedClosingDate);
            Assert.Equal(5000000m, a.ParValue);
            // source 2m gives 2 and approx_total 3m gives 3. Flags "N","Y","Y","N" map to false,
            // true, true, false.
            Assert.Equal(new object[] { 2, 3, false, true, true, false },
                new object[] { a.Source, a.RecordCount, a.Underwritten, a.IsNiidsEligible, a.G36Flag, a.CdUndertakingAgreementSelection });
            Assert.Equal("D1/T1/S1", a.PrimaryDocument.DocumentId + "/" + a.PrimaryDocument.TransactionId + "/" + a.PrimaryDocument.SubmissionId);
            Assert.Equal(new DateTime(2024, 5, 1, 9, 0, 0), a.PrimaryDocument.EnterDate);
            Assert.Equal(new DateTime(2025, 1, 1), a.InitialMaturityDate);
            Assert.True(a.RetailOrderPeriod.RetailOrderPeriodExists);
            var b = issues[1];
            // An empty sm_issuer_name falls back to issuer_name, and a null state_name becomes "".
            Assert.Equal(new[] { "desc", "issuer", "" }, new[] { b.IssueName, b.IssuerName, b.StateName });
            Assert.Null(b.IssueHashId);
            // With sm_dated_date, dated_date and dated_date_user all set and no source,
            // dated_date_user is expected.
            Assert.Equal(new DateTime(2021, 1, 1), b.DatedDate);
            // A null closing_date falls back to settle_date, and a null orig_principal_amt falls
            // back to par_value.
            Assert.Equal(new DateTime(2024, 6, 9), b.ExpectedClosingDate);
            Assert.Equal(1m, b.ParValue);
            // A null underwritten flag gives true. Lower-case "y" gives a null NIIDS flag, "maybe"
            // gives false for G36, and a null G-32 flag stays null.
            Assert.Equal(new object[] { null, 0, true, null, false, null },
                new object[] { b.Source, b.RecordCount, b.Underwritten, b.IsNiidsEligible, b.G36Flag, b.CdUndertakingAgreementSelection });
            // Without a document_id there is no PrimaryDocument, and without the retail flag there
            // is no RetailOrderPeriod.
            Assert.Null(b.PrimaryDocument);
            Assert.Null(b.RetailOrderPeriod);
        }
    }
}
