using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.FinancialReporting;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Financial reporting submissions, issues and CUSIPs, and Rule G-32 data (pkg_g32).
    public class FinancialReportingDaoTests
    {
        /// <summary>
        /// Column names as the financial report procedures return them; FrRow supplies the values
        /// in this same order.
        /// </summary>
        private const string FrColumns = "TRANSACTION_ID, SUBMISSION_ID, SUBMISSION_STATUS, DISCLOSURE_DESCRIPTION, DAYS_AFTER_FISCAL_YEAR_END, FISCAL_YEAR_END_MONTH, FISCAL_YEAR_END_DAY, REPORTING_ADDL_INFORMATION, ORGANIZATION_URL, ORGANIZATION_ADDL_INFORMATION, GAAP_TYPE, GAAP_ADDL_INFORMATION, TORROTO_ID, UPDATE_DATE_TIME, ASSOCIATED_SECURITY_TYPE, update_user, principal_torroto_id, organization_role";
        private const string G32Columns = "transaction_id, submission_id, update_date_time, update_user, provider_type, disclosure_provider_text, filing_on_day, filing_on_month, fiscal_year_end_month, fiscal_year_end_day, filing_after_fiscal_count, filing_after_fiscal_units";

        /// <summary>
        /// Numbers are passed as decimals and must come out as int? fields, so 180m maps to 180.
        /// Only the associated security type varies between cases.
        /// </summary>
        private static object[] FrRow(string securityType)
        {
            return R("T7", "S1", "PUBLISHED", "Annual report", 180m, 6m, 30m, "More", "http://x", "Site", "GASB", "None", "O1", new DateTime(2024, 5, 1, 8, 0, 0), securityType, "u1", "P1", "ISSUER");
        }

        /// <summary>
        /// No workflow column is returned, so the path is derived from ASSOCIATED_SECURITY_TYPE.
        /// CUSIP9 gives KNOWCUSIP9, and CUSIP6 gives an empty string rather than null.
        /// </summary>
        [Theory]
        [InlineData("CUSIP9", "KNOWCUSIP9")]
        [InlineData("CUSIP6", "")]
        public void LatestTransaction_MapsTheSubmissionAndItsWorkflowPath(string securityType, string path)
        {
            var db = Fresh();
            db.Answer("pkg_financial_report.sp_get_latest_transaction", Database.Table(FrColumns, FrRow(securityType)));

            var s = FinancialReportingSubmissionDAO.GetFinancialSubmissionLatestTransaction("S1");

            Assert.Equal(path, s.CUSIP9WorkflowPath);
            Assert.Equal(new[] { "T7", "S1", "PUBLISHED", "Annual report", "GASB", "O1", "u1", "P1", securityType },
                new[] { s.TransactionId, s.SubmissionId, s.Status, s.Description, s.GAAPType, s.TorrotoId, s.UpdateUser, s.SubmittingPrincipalTorrotoId, s.AssociatedSecurityType });
            Assert.Equal(new int?[] { 180, 6, 30 }, new[] { s.DaysAfterFiscalYearEnd, s.FiscalYearEndMonth, s.FiscalYearEndDay });
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0), s.UpdateDate);
            // The submission id must go out under the parameter name p_submission_id.
            Assert.Equal("S1", Sent("pkg_financial_report.sp_get_latest_transaction")["p_submission_id"]);
        }

        [Fact]
        public void SubscriptionSubmission_ByTransactionId_CarriesTheSubmitterRoleAndOrganization()
        {
            var db = Fresh();
            db.Answer("pkg_financial_report.sp_subscription_submission_nm", Database.Table(FrColumns, FrRow("CUSIP9")));

            var s = new FinancialReportingSubmissionDAO().GetFinancialReportingSubmissionByTransactionId("T7");

            // organization_role, ORGANIZATION_URL and TORROTO_ID are read from the same row; the
            // id lands on the nested organization.
            Assert.Equal("ISSUER", s.SubmitterRole);
            Assert.Equal("O1", s.EmmaTORROTOUserData.Organization.TorrotoId);
            Assert.Equal("http://x", s.OrganizationUrl);
            Assert.Equal("T7", Sent("pkg_financial_report.sp_subscription_submission_nm")["p_transaction_id"]);
        }

        [Fact]
        public void IssueReferences_LoadEachIssue_SplitWithdrawnOnes_AndDropUnknownOnes()
        {
            var db = Fresh();
            // Three issues come back. The detail answers below are consumed in call order, so I1
            // gets One, I2 gets Two and I3 gets an empty table.
            db.Answer("pkg_financial_report.sp_get_fnclrpt_issue", Database.Table("submission_issue_id, issue_status", R("I1", "ACTIVE"), R("I2", "WITHDRAWN"), R("I3", "ACTIVE")));
            var issueColumns = "issue_desc, state, issue_type, security_type";
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Database.Table(issueColumns, R("One", "IA", "NEWISSUE", "CUSIP9")));
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Database.Table(issueColumns, R("Two", "IA", "NEWISSUE", "CUSIP9")));
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Database.Table(issueColumns));
            var submission = new FinancialReportingSubmission { TransactionId = "T7" };

            // An issue whose detail comes back empty is dropped. WITHDRAWN issues go to
            // WithdrawnIssues and the rest go to Issues with Source 1.
            FinancialReportingIssueDAO.BuildFinancialReportingIssueReferences(submission);

            Assert.Equal("I1/One/ACTIVE/1", submission.Issues.Select(i => i.IssueId + "/" + i.IssueName + "/" + i.FinancialReportingStatus + "/" + i.Source).Single());
            Assert.Equal("I2/Two/WITHDRAWN", submission.WithdrawnIssues.Select(i => i.IssueId + "/" + i.IssueName + "/" + i.FinancialReportingStatus).Single());
            // Details are requested for every issue, the dropped one included, in the order the
            // issue procedure returned them.
            Assert.Equal(new[] { "I1", "I2", "I3" }, db.SentTo("pkg_issue.sp_get_submission_issue_detail").Select(c => (string)c["p_issue_id"]));
            Assert.Equal("T7", Sent("pkg_financial_report.sp_get_fnclrpt_issue")["p_transaction_id"]);
        }

        [Fact]
        public void IssueReferencesForSubscription_KeepWithdrawnIssuesInOneList()
        {
            var db = Fresh();
            db.Answer("pkg_financial_report.sp_get_fnclrpt_issue", Database.Table("submission_issue_id, issue_status", R("I1", "WITHDRAWN"), R("I2", "ACTIVE")));
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Database.Table("state, issue_type, security_type", R("IA", "NEWISSUE", "CUSIP9")));

            var issues = FinancialReportingIssueDAO.GetFinancialReportingIssueReferencesForSubscriptionByTransactionId("T7");

            // Unlike the build above, withdrawn and active issues share one list, in the order
            // they were returned.
            Assert.Equal(new[] { "I1/WITHDRAWN", "I2/ACTIVE" }, issues.Select(i => i.IssueId + "/" + i.FinancialReportingStatus));
        }

        [Fact]
        public void Cusips_ByTransactionId_TakeTheKbsMaturityFirst()
        {
            var db = Fresh();
            // Row B has no KBS maturity date, so its CSB date is used. Row A shows that KBS wins
            // when both dates are present.
            db.Answer("pkg_financial_report.sp_get_fnclrpt_cusip", Database.Table("submission_id, transaction_id, cusip_status, cusip, maturity_date_kbs, maturity_date_csb",
                R("S1", "T7", "ACTIVE", "A", new DateTime(2030, 1, 1), new DateTime(2031, 1, 1)), R("S1", "T7", "REMOVED", "B", null, new DateTime(2032, 1, 1))));
            db.Answer("pkg_financial_report.sp_subscription_cusip", Database.Table("cusip_status, cusip", R("ACTIVE", "A")));

            var cusips = FinancialReportingCusipDAO.GetFinancialReportingCusipsByTransactionId("T7");
            // The subscription table has no transaction_id column, so the id passed in (T8) is set
            // on each result.
            var forSubscription = FinancialReportingCusipDAO.GetFinancialReportingCusipsForSubscriptionByTransactionId("T8").Single();

            Assert.Equal(new[] { "S1/T7/ACTIVE/A", "S1/T7/REMOVED/B" }, cusips.Select(c => c.SubmissionId + "/" + c.TransactionId + "/" + c.Status + "/" + c.ValidCUSIP9));
            Assert.Equal(new DateTime?[] { new DateTime(2030, 1, 1), new DateTime(2032, 1, 1) }, cusips.Select(c => c.MaturityDate));
            Assert.Equal("T8/ACTIVE/A", forSubscription.TransactionId + "/" + forSubscription.Status + "/" + forSubscription.ValidCUSIP9);
        }

        [Theory]
        [InlineData("pkg_g32.sp_get_g32_cusip9", "p_cusip9")]
        [InlineData("pkg_g32.sp_get_g32_cusip9_rmkt_ncic", "p_cusip9")]
        [InlineData("pkg_g32.sp_get_g32_issue", "p_issue_id")]
        public void G32Information_BuildsOneIssuerAndEveryObligatedPerson(string procedure, string key)
        {
            var db = Fresh();
            // There are two ISSUER rows, and only the first fills the issuer, so the nulls in the
            // second never overwrite it. PERSON rows become obligated persons, and the OTHER row
            // adds no provider.
            db.Answer(procedure, Database.Table(G32Columns,
                R("T1", "S1", new DateTime(2024, 1, 1), "u1", "ISSUER", "County", 1m, 7m, 6m, 30m, 180m, "DAYS"),
                R("T1", "S1", new DateTime(2024, 1, 1), "u1", "ISSUER", "County again", null, null, null, null, null, null),
                R("T1", "S1", new DateTime(2024, 1, 1), "u1", "PERSON", "Hospital", null, null, 12m, 31m, 9m, "MONTHS"),
                R("T2", "S2", new DateTime(2024, 2, 2), "u2", "OTHER", "Skipped", null, null, null, null, null, null)));
            // The second answer is empty; it is used for K2 below to show that no rows gives null.
            db.Answer(procedure, Database.Table(G32Columns));
            // Picks the DAO method from the procedure suffix: issue, remarketing NCIC, or CUSIP-9
            // new issue.
            Func<string, G32SecurityDetail> get = v => procedure.EndsWith("issue") ? G32FinancialReportingSecurityDAO.GetG32InformationForIssue(v)
                : procedure.EndsWith("ncic") ? G32FinancialReportingSecurityDAO.GetG32InformationForCusip9RemarketingNCIC(v)
                : G32FinancialReportingSecurityDAO.GetG32InformationForCusip9NewIssue(v);

            var detail = get("K1");

            // Header fields come from the last row read (T2/S2), not from the issuer row.
            Assert.Equal(new object[] { "G32_DISCLOSURE", "T2", "S2", new DateTime(2024, 2, 2), "u2" },
                new object[] { detail.ReportType, detail.TransactionId, detail.SubmissionId, detail.UpdateDate, detail.UpdateUser });
            var issuer = detail.G32IssuerCdUndertakingInfo;
            // Decimal columns map to ints (180m becomes 180), and provider_type parses into the
            // enum.
            Assert.Equal(new object[] { "County", CDUndertakingProviderType.ISSUER, 1, 7, 6, 30, 180, "DAYS" },
                new object[] { issuer.Name, issuer.ProviderType, issuer.FilingOnDay, issuer.FilingOnMonth, issuer.FiscalYearEndMonth, issuer.FiscalYearEndDay, issuer.FilingAfterFiscalCount, issuer.FilingAfterFiscalUnits });
            var person = detail.G32ObligatedPersonCdUndertakingInfo.Single();
            Assert.Equal("Hospital/PERSON/12", person.Name + "/" + person.ProviderType + "/" + person.FiscalYearEndMonth);
            // The key goes out as p_cusip9 or p_issue_id, depending on the procedure.
            Assert.Equal("K1", db.SentTo(procedure)[0][key]);
            Assert.Null(get("K2"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FinancialReportingInformation_MakesOneDetailPerRow_ObligorMeaningPerson(bool byIssue)
        {
            var db = Fresh();
            var procedure = byIssue ? "pkg_g32.sp_get_fnclrpt_issue_nm" : "pkg_g32.sp_get_fnclrpt_cusip9_nm";
            // Row 1 has provider type OBLIGOR. Row 2 is an ISSUER with null dates and a null
            // update time.
            db.Answer(procedure, Database.Table("transaction_id, submission_id, update_date_time, update_user, disclosure_description, fiscal_year_end_day, fiscal_year_end_month, days_after_fiscal_year_end, gaap_addl_information, gaap_type, organization_url, organization_addl_information, reporting_addl_information, submission_status, provider_type, principal_torroto_id",
                R("T1", "S1", new DateTime(2024, 1, 1), "u1", "Audit", 30m, 6m, 120m, null, "GASB", null, null, null, "PUBLISHED", "OBLIGOR", "P1"),
                R("T2", "S2", null, "u2", "Budget", null, null, null, null, "FASB", null, null, null, "PUBLISHED", "ISSUER", "P2")));
            var dao = new G32FinancialReportingSecurityDAO();

            var details = byIssue ? dao.GetFinancialReportingInformationForIssue("K1") : dao.GetFinancialReportingInformationForCusip9NewIssue("K1");

            // OBLIGOR maps to PERSON and ISSUER stays ISSUER. One detail is made per row, with no
            // merging or filtering.
            Assert.Equal(new[] { CDUndertakingProviderType.PERSON, CDUndertakingProviderType.ISSUER }, details.Select(d => d.ProviderType).ToArray());
            Assert.Equal(new int?[] { 30, 6, 120 }, new[] { details[0].FiscalYearEndDay, details[0].FiscalYearEndMonth, details[0].DaysAfterFiscalYearEnd });
            // Null numeric columns stay null rather than becoming zero.
            Assert.Equal(new int?[] { null, null, null }, new[] { details[1].FiscalYearEndDay, details[1].FiscalYearEndMonth, details[1].DaysAfterFiscalYearEnd });
            Assert.Equal(new[] { "Audit/GASB/P1", "Budget/FASB/P2" }, details.Select(d => d.Description + "/" + d.GaapType + "/" + d.PrincipalTorrotoId));
            Assert.Equal("K1", Sent(procedure)[byIssue ? "p_issue_id" : "p_cusip9"]);
        }

        [Theory]
        [InlineData("Y", true)]
        [InlineData("N", false)]
        [InlineData(null, null)]
        public void G32DeclarationFlags_AreTriState(string flag, bool? expected)
        {
            var db = Fresh();
            foreach (var p in new[] { "pkg_g32.sp_get_g32_decl_flag_cusip9", "pkg_g32.sp_get_g32_decl_f_rmkt_ncic_c9", "pkg_g32.sp_get_g32_decl_flag_issue" })
            {
                // Every declaration procedure returns the same flag, so all three getters can be
                // checked against one expectation.
                db.Answer(p, Database.Table("g32_declaration_flag", R(flag)));
            }
            // The remarketing check reads an output parameter instead of a result table.
            db.Answer("pkg_g32.sp_is_cusip_remarketing_ncic").WithOutput("p_remarketing_ncic_flag", flag);

            // Declaration flags are tri-state: Y is true, N is false and null stays null.
            Assert.Equal(expected, G32FinancialReportingSecurityDAO.GetG32DeclarationFlagForNewIssueByCusip9("C9"));
            Assert.Equal(expected, G32FinancialReportingSecurityDAO.GetG32DeclarationFlagForRemarketingNCICByCusip9("C9"));
            Assert.Equal(expected, G32FinancialReportingSecurityDAO.GetG32DeclarationFlagByIssueId("I1"));
            // The remarketing check is two-state: only Y is true, and both N and null give false.
            Assert.Equal(expected == true, G32FinancialReportingSecurityDAO.IsCusipRemarketingNCIC("C9"));
            Assert.Equal("I1", Sent("pkg_g32.sp_get_g32_decl_flag_issue")["p_issue_id"]);
            Assert.Equal("C9", Sent("pkg_g32.sp_is_cusip_remarketing_ncic")["p_cusip9"]);
        }
    }
}
