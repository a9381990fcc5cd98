using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // 529 and other municipal-fund-security plans by state (IssueDAO).
    public class Plan529IssueDaoTests
    {
        /// <summary>
        /// issuer_voluntary_flag decides IssuerSubmitted.
        /// </summary>
        private const string Columns = "issuer_name, issue_desc, state, issue_id, closing_date, issuer_voluntary_flag";

        [Fact]
        public void Plan529IssuesByState_AreTyped529_AndIssuerSubmittedOnlyForY()
        {
            var db = Fresh();
            db.Answer("pkg_529_plan.sp_get_529issues_by_state", Database.Table(Columns,
                R("State Treasurer", "College Plan", "VA", "I1", new DateTime(2001, 7, 1), "Y"), R("Board", "Prepaid Plan", "VA", "I2", null, null)));

            var plans = new IssueDAO().GetPlan529IssuesByState("VA");

            // Both IssueType and SecurityType are "529" whatever the row holds.
            Assert.Equal(new[] { "I1/College Plan/State Treasurer/VA/529/529", "I2/Prepaid Plan/Board/VA/529/529" },
                plans.Select(p => p.Issue.IssueId + "/" + p.Issue.IssueName + "/" + p.Issue.IssuerName + "/" + p.Issue.State + "/" + p.Issue.IssueType + "/" + p.Issue.SecurityType));
            Assert.Equal(new DateTime?[] { new DateTime(2001, 7, 1), null }, plans.Select(p => p.Issue.ExpectedClosingDate));
            // Only "Y" gives true; null gives false.
            Assert.Equal(new[] { true, false }, plans.Select(p => p.IssuerSubmitted));
            Assert.Equal("VA", Sent("pkg_529_plan.sp_get_529issues_by_state")["p_state"]);
        }

        [Fact]
        public void MfsIssuesByState_TakeTheRequestedIssueType()
        {
            var db = Fresh();
            db.Answer("emma.pkg_mfs_plan.sp_get_issues_by_state", Database.Table(Columns, R("Agency", "ABLE Plan", "OH", "I3", null, "N")));

            // The requested type "ABLE" becomes both IssueType and SecurityType and is also sent
            // as p_issue_type.
            var plan = new IssueDAO().GetMFSIssuesByState("OH", "ABLE").Single();

            Assert.Equal("I3/ABLE/ABLE", plan.Issue.IssueId + "/" + plan.Issue.IssueType + "/" + plan.Issue.SecurityType);
            Assert.False(plan.IssuerSubmitted);
            var sent = Sent("emma.pkg_mfs_plan.sp_get_issues_by_state");
            Assert.Equal("OH/ABLE", sent["p_state"] + "/" + sent["p_issue_type"]);
        }

        [Theory]
        [InlineData("Y", true)]
        [InlineData("N", false)]
        [InlineData(null, null)]
        public void SubmittedMfsIssue_MapsTheDetailRow(string declaration, bool? expected)
        {
            var db = Fresh();
            db.Answer("pkg_529_plan.sp_get_mfs_issue_detail", Database.Table(
                "cusip6, issue_desc, issuer_name, state, issue_type, legal_issue_desc, legal_issuer_name, closing_date, transaction_id, g32_declaration_flag, initial_issue_date, submission_id",
                R("123456", "College Plan", "Treasurer", "VA", "529", "Legal plan", "Legal issuer", new DateTime(2001, 7, 1), "T1", declaration, new DateTime(2001, 6, 1), "S1")));

            var issue = new IssueDAO().GetSubmittedMFSIssueByIssueId("I1");

            // The row has no issue_id, so IssueId must come from the argument.
            Assert.Equal(new[] { "I1", "123456", "College Plan", "Treasurer", "529", "Legal plan", "Legal issuer", "T1", "S1" },
                new[] { issue.IssueId, issue.Cusip6, issue.IssueName, issue.IssuerName, issue.IssueType, issue.LegalIssueDescription, issue.LegalIssuerName, issue.TransactionId, issue.SubmissionId });
            // g32_declaration_flag maps Y, N and null to true, false and null.
            Assert.Equal(expected, issue.CdUndertakingAgreementSelection);
            // Source is expected to be 1, and ClosingDateExistedOnIssue true, for a row that has a
            // closing date.
            Assert.Equal(1, issue.Source);
            Assert.True(issue.ClosingDateExistedOnIssue);
            Assert.Equal(new DateTime(2001, 6, 1), issue.InitialIssueDate);
            Assert.Equal("I1", Sent("pkg_529_plan.sp_get_mfs_issue_detail")["p_issue_id"]);
        }

        [Fact]
        public void SubmittedMfsIssue_IsNullWithoutARow()
        {
            var db = Fresh();
            // An answer with no table makes the result null rather than throwing.
            db.Answer("pkg_529_plan.sp_get_mfs_issue_detail");

            Assert.Null(new IssueDAO().GetSubmittedMFSIssueByIssueId("I1"));
        }
    }
}
