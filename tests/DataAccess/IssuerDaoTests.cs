using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Issuer lookup by CUSIP-6.
    public class IssuerDaoTests
    {
        private const string SubmissionIssuerColumns = "sm_issuer_name, issuer_name, legal_issuer_name, state, cusip6";

        [Fact]
        public void TheSubmittedIssuerWinsAndTheSecurityMasterIsTheFallback()
        {
            var db = Database.Instance;
            db.Reset();
            // Two answers for one procedure are used in call order: these rows for "037833", then
            // an empty table for "594918".
            db.Answer("pkg_issuer.sp_get_submission_issuer_info", Database.Table(SubmissionIssuerColumns,
                new object[] { null, "First", null, "NY", "037833" }, new object[] { "Master name", "Second", "Legal", "NY", "037833" }));
            db.Answer("pkg_issuer.sp_get_submission_issuer_info", Database.Table(SubmissionIssuerColumns));
            // Reached only for the CUSIP-6 whose submission lookup came back empty, hence the
            // single call asserted below.
            db.Answer("pkg_issuer.sp_get_sm_issuer_detail", Database.Table("issuer_name, state, cusip6", new object[] { "SM Issuer", "CA", "594918" }));

            var submitted = IssuerDetailBuilder.GetIssuerByCusip6FromSubmissionIssueOrSecurityMaster("037833");
            var fromMaster = IssuerDetailBuilder.GetIssuerByCusip6FromSubmissionIssueOrSecurityMaster("594918");

            Assert.Equal(new[] { "Master name", "Legal", "NY" }, new[] { submitted.IssuerName, submitted.LatestLegalIssuerName, submitted.State });
            Assert.Equal(new[] { "SM Issuer", "CA", "594918" }, new[] { fromMaster.IssuerName, fromMaster.State, fromMaster.Cusip6 });
            Assert.Equal(new object[] { "037833", "594918" }, db.SentTo("pkg_issuer.sp_get_submission_issuer_info").Select(s => s["p_cusip6"]));
            Assert.Single(db.SentTo("pkg_issuer.sp_get_sm_issuer_detail"));
        }

        [Fact]
        public void AnIssuersSecuritiesJoinTheCusipPartsAndTakeTheFirstNamedRow()
        {
            var db = Database.Instance;
            db.Reset();
            // The first row has no name or state, so the issuer is taken from the first row that
            // has a name, "City of X"; "Other" is never used.
            db.Answer("pkg_issuer.sp_get_issuer_securities_sm", Database.Table("issuer_desc_csb, state_code_csb, cusip_issuer, cusip_issue, issue_check",
                new object[] { null, null, "037833", "10", "0" }, new object[] { "City of X", "NY", "037833", "11", "8" }, new object[] { "Other", "CA", "037833", "12", "6" }));

            var result = new IssuerDAO().GetIssuerDetailsWithSecuritiesForAGivenCusip("037833");

            Assert.Equal(new[] { "037833", "City of X", "NY" }, new[] { result.Issuer.Cusip6, result.Issuer.IssuerName, result.Issuer.State });
            // Each CUSIP-9 joins issuer, issue and check digit, for example "037833" + "10" + "0"
            // = "037833100".
            Assert.Equal(new[] { "037833100", "037833118", "037833126" }, result.SubmitterSecurities.Select(s => s.Security.Cusip9));
        }

        [Fact]
        public void IssuerDetailIssuesMapSourceDatesAndPreview()
        {
            var db = Database.Instance;
            db.Reset();
            // source and preview_exists arrive as decimals; 1m and 2m become int sources, 1m and
            // 0m become true and false.
            db.Answer("pkg_issuer.sp_get_issues_v1", Kit.Named("source, issue_type, issue_desc, sm_issue_desc, legal_issue_desc, issue_id, issue_hash, security_type, closing_date, settle_date, dated_date, sm_dated_date, dated_date_user, pos_date, first_maturity_date, last_maturity_date, file_id, preview_exists, submission_id",
                Kit.R("source", 1m, "issue_id", "E1", "issue_desc", "Bonds", "closing_date", Kit.D(2024, 1, 5), "file_id", "F1", "preview_exists", 1m),
                Kit.R("source", 2m, "issue_hash", SecurityDaoTests.Hash, "preview_exists", 0m)));

            var issues = IssueDAO.GetIssuerDetailsIssues("037833");

            Assert.Equal(new int?[] { 1, 2 }, issues.Select(i => i.Source));
            Assert.Equal(new[] { true, false }, issues.Select(i => i.PreviewAvailable));
            Assert.Equal(new object[] { "E1", "Bonds", "F1", Kit.D(2024, 1, 5) }, new object[] { issues[0].IssueId, issues[0].IssueDescription, issues[0].FileId, issues[0].ClosingDate });
            Assert.Equal("037833", db.SentTo("pkg_issuer.sp_get_issues_v1")[0]["p_cusip6"]);
        }

        [Fact]
        public void IssuesByCusip6BuildIssuesAndFeedTheSearchInformation()
        {
            Kit.EnUs();
            var db = Database.Instance;
            db.Reset();
            // The column is spelled "POS_date" here, unlike the lower-case names around it.
            db.Answer("pkg_issuer.sp_get_issuer_issues", Kit.Named("state, issue_type, security_type, sm_issuer_name, issuer_name, issue_desc, cusip6, issue_id, issue_hash, source, dated_date, settle_date, closing_date, POS_date",
                Kit.R("state", "NY", "security_type", "CUSIP9", "issuer_name", "City of X", "issue_desc", "Bonds", "cusip6", "037833", "issue_id", "E1", "source", 1m,
                    "dated_date", Kit.D(2020, 1, 1), "settle_date", Kit.D(2020, 2, 1), "POS_date", Kit.D(2020, 3, 1))));

            var issue = IssueDAO.GetIssuerIssuesByCusip6("037833").Single();
            // Search information is built from the same issues answer.
            var info = new SecuritySearchInformationDAO().GetSIByCusip6("037833").Single();

            Assert.Equal(new object[] { "City of X", "Bonds", "NY", "E1", 1 }, new object[] { issue.IssuerName, issue.IssueName, issue.State, issue.IssueId, issue.Source });
            Assert.Equal(Kit.D(2020, 1, 1), issue.DatedDate);
            // ExpectedClosingDate comes from settle_date, not closing_date.
            Assert.Equal(Kit.D(2020, 2, 1), issue.ExpectedClosingDate);
            Assert.Equal(Kit.D(2020, 3, 1), issue.PosDate);
            Assert.Equal(new object[] { "E1", "037833", "City of X", Kit.D(2020, 1, 1) }, new object[] { info.IssueId, info.Cusip6, info.IssuerName, info.DatedDate });
        }

        [Fact]
        public void SecuritiesByCusip6KeepOnlyValidAssembledCusips()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_issuer.sp_get_issuer_cusips", Kit.Named(SecurityDaoTests.JoinColumns + ", cusip_check_digit, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip",
                Kit.R("cusip_issuer", "037833", "cusip_issue", "10", "cusip_check_digit", "0", "refunded_new_cusip", "594918104"),
                Kit.R("sm_cusip_issuer", "037833", "sm_cusip_issue", "10", "cusip_check_digit", "9")));

            var rows = SecurityDAO.GetSecurityIssueDTOsByCusip6("037833");

            Assert.Equal(new[] { "037833100", null }, rows.Select(r => r.Cusip));
            Assert.Equal("594918104", rows[0].NewCusip9OfRefundedSecurity);
            Assert.Equal("037833", rows[1].Cusip6);
        }

        [Fact]
        public void SearchInformationForACusip9ComesFromTheSecurityAndItsIssue()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_cusip.sp_get_full_cusip_detail", Kit.Named(SecurityDaoTests.FullDetailColumns, SecurityDaoTests.FullDetailRow()));
            // The second call gets this empty table, so an unknown CUSIP-9 yields an empty list.
            db.Answer("pkg_cusip.sp_get_full_cusip_detail", Database.Table(SecurityDaoTests.FullDetailColumns));
            var dao = new SecuritySearchInformationDAO();

            var info = dao.GetSIByCusip9("037833100").Single();

            Assert.Equal(new object[] { "037833100", "City of X", "GO Bonds", "E1", SecurityDaoTests.Hash, Kit.D(2030, 6, 1) },
                new object[] { info.Cusip9, info.IssuerName, info.IssueName, info.IssueId, info.IssueHash, info.MaturityDate });
            Assert.Empty(dao.GetSIByCusip9("594918104"));
        }
    }
}
