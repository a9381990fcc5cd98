/*
 * Turns the issue references stored for a transaction into full Issue objects. A cursor procedure
 * first yields only an issue id and a financial reporting status per row. After the connection is
 * closed, each id is looked up through IssueDAO.GetLatestSubmittedIssueByIssueId, one call per
 * row, and the status is copied onto the returned issue. Ids the lookup cannot find are dropped
 * without error. Both methods call the same procedure: one sorts the issues into a submission's
 * withdrawn and active lists, the other returns them as one list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.FinancialReporting;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class FinancialReportingIssueDAO
    {
        /// <summary>
        /// Populates the financial reporting references for issues. Each issue must additionally query Issue data to get descriptions.
        /// </summary>
        /// <param name="submission"></param>
        public static void BuildFinancialReportingIssueReferences(FinancialReportingSubmission submission)
        {
            // Requires submission.TransactionId to be set and submission.Issues and
            // submission.WithdrawnIssues to be non-null. Items are appended and the lists are
            // never cleared, so calling this twice on one submission adds each issue twice.
            const string FUNCTION_NAME = "pkg_financial_report.sp_get_fnclrpt_issue";
            List<Issue> financialReportingIssues = new List<Issue>();

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR2, submission.TransactionId);
                    DbExt.AddOutputParameter(cmd, "p_issue_detail", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // A temporary holder that carries only the id and status until the
                            // full issue is loaded below.
                            Issue fnclIssue = new Issue();
                            fnclIssue.IssueId = dr["submission_issue_id"].ToString();
                            fnclIssue.FinancialReportingStatus = dr["issue_status"].ToString();
                            financialReportingIssues.Add(fnclIssue);
                        }
                    }
                }
            }

            // now fill issues with correct number of statuses
            foreach (Issue fnIssue in financialReportingIssues)
            {
                // Runs once per row and only after the reader and connection above have been
                // disposed, so each lookup works independently of this method's connection.
                Issue issue = IssueDAO.GetLatestSubmittedIssueByIssueId(fnIssue.IssueId);
                // A null result, for an id with no latest submitted issue, is skipped and appears
                // in neither list.
                if (issue != null)
                {
                    // The financial reporting status is not part of the loaded issue, so it is
                    // copied over from the cursor row.
                    issue.FinancialReportingStatus = fnIssue.FinancialReportingStatus;

                    // populate submission objct (this separation exists to keep the same behavior as the raw XML processing)
                    if (fnIssue.FinancialReportingStatus == "WITHDRAWN")
                    {
                        // The match is exact and case-sensitive. Any other status, including an
                        // empty one, sends the issue to submission.Issues.
                        submission.WithdrawnIssues.Add(issue);
                    }
                    else
                    {
                        submission.Issues.Add(issue);
                    }
                }
            }
        }

        /// <summary>
        /// Same two-step load as BuildFinancialReportingIssueReferences, but it returns one flat
        /// list with no withdrawn split. The result holds only issues that the IssueDAO lookup
        /// found.
        /// </summary>
        public static List<Issue> GetFinancialReportingIssueReferencesForSubscriptionByTransactionId(string transactionId)
        {
            List<Issue> fnIssues = new List<Issue>();
            const string FUNCTION_NAME = "pkg_financial_report.sp_get_fnclrpt_issue";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR2, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_issue_detail", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            fnIssues.Add(new Issue() { IssueId = dr["submission_issue_id"].ToString(), FinancialReportingStatus = dr["issue_status"].ToString() });
                        }
                    }
                }
            }

            // fill in issue info and FR status
            List<Issue> issues = new List<Issue>();
            foreach (Issue fnIssue in fnIssues)
            {
                // One lookup per cursor row, made after the connection above has closed.
                Issue issue = IssueDAO.GetLatestSubmittedIssueByIssueId(fnIssue.IssueId);
                if (issue != null)
                {
                    issue.FinancialReportingStatus = fnIssue.FinancialReportingStatus;
                    issues.Add(issue);
                }
            }

            return issues;
        }
    }
}
