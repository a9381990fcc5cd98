/*
 * Reads financial reporting submissions and their transaction ids through stored procedures. Each
 * method opens its own read connection and returns null or an empty list when no row comes back.
 * Two methods map a single submission row onto FinancialReportingSubmission, one by submission id
 * for the latest transaction and one by transaction id. GetTransactionId finds the transaction for
 * a submission posted at a given time. It first asks for the exact timestamp and, only when that
 * finds nothing, searches a window of a few seconds around it. GetTransactionsForDay lists
 * submission and transaction ids for a single date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.FinancialReporting;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class FinancialReportingSubmissionDAO
    {
        /// <summary>
        /// Returns null when the cursor is empty; otherwise returns a submission built from the
        /// first row only.
        /// </summary>
        public static FinancialReportingSubmission GetFinancialSubmissionLatestTransaction(string submissionId)
        {
            FinancialReportingSubmission submission = null;

            const string FUNCTION_NAME = "pkg_financial_report.sp_get_latest_transaction";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_submission_id", ODT.VARCHAR2, submissionId);
                    DbExt.AddOutputParameter(cmd, "p_latest_transaction_detail", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        // An if rather than a loop, so any rows after the first are ignored.
                        if (dr.Read())
                        {
                            submission = new FinancialReportingSubmission();
                            submission.TransactionId = dr["TRANSACTION_ID"].ToString();
                            submission.SubmissionId = dr["SUBMISSION_ID"].ToString();

                            submission.Description = dr["DISCLOSURE_DESCRIPTION"].ToString();
                            // The three fiscal-year fields are stringified before parsing, so a
                            // null column reaches ParseInteger as an empty string.
                            submission.DaysAfterFiscalYearEnd = ValueParser.ParseInteger(dr["DAYS_AFTER_FISCAL_YEAR_END"].ToString());
                            submission.FiscalYearEndMonth = ValueParser.ParseInteger(dr["FISCAL_YEAR_END_MONTH"].ToString());
                            submission.FiscalYearEndDay = ValueParser.ParseInteger(dr["FISCAL_YEAR_END_DAY"].ToString());
                            submission.ReportingAdditionalInformation = dr["REPORTING_ADDL_INFORMATION"].ToString();
                            submission.OrganizationUrl = dr["ORGANIZATION_URL"].ToString();
                            submission.OrganizationUrlAdditionalInformation = dr["ORGANIZATION_ADDL_INFORMATION"].ToString();
                            submission.GAAPType = dr["GAAP_TYPE"].ToString();
                            submission.GAAPAdditionalInformation = dr["GAAP_ADDL_INFORMATION"].ToString();
                            submission.TorrotoId = dr["TORROTO_ID"].ToString();
                            // DateTime.Parse throws FormatException on an unparsable value,
                            // including the empty string a null UPDATE_DATE_TIME gives, so this
                            // column must be present.
                            submission.UpdateDate = DateTime.Parse(dr["UPDATE_DATE_TIME"].ToString());
                            // associated CUSIP related fields
                            submission.AssociatedSecurityType = dr["ASSOCIATED_SECURITY_TYPE"].ToString();
                            // The workflow path is set to "KNOWCUSIP9" only when the security type
                            // is exactly "CUSIP9"; any other value, including empty, gives
                            // String.Empty.
                            submission.CUSIP9WorkflowPath = submission.AssociatedSecurityType == "CUSIP9" ? "KNOWCUSIP9" : String.Empty;


                            submission.Status = dr["SUBMISSION_STATUS"].ToString();
                            submission.UpdateDate = DateTime.Parse(dr["UPDATE_DATE_TIME"].ToString());
                            submission.UpdateUser = dr["update_user"].ToString();
                            submission.SubmittingPrincipalTorrotoId = dr["principal_torroto_id"].ToString();
                        }
                    }
                }
            }

            return submission;
        }


        /// <summary>
        /// Returns one identifier per row for the given date and an empty list when there are none.
        /// </summary>
        public static List<SubscriptionTransactionIdentifier> GetTransactionsForDay(DateTime dateToRetrieve)
        {
            List<SubscriptionTransactionIdentifier> subscriptionTransactions = new List<SubscriptionTransactionIdentifier>();

            const string FUNCTION_NAME = "pkg_financial_report.sp_get_transactions_for_date";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_subscription_date", ODT.Date, dateToRetrieve);
                    DbExt.AddOutputParameter(cmd, "p_transaction_id_list", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Unlike the string-based parsing elsewhere, ParseDate receives the
                            // raw column object here.
                            subscriptionTransactions.Add(new SubscriptionTransactionIdentifier() { SubmissionId = dr["SUBMISSION_ID"].ToString(), TransactionId = dr["TRANSACTION_ID"].ToString(), PostingDate = ValueParser.ParseDate(dr["UPDATE_DATE_TIME"]) });
                        }
                    }
                }
            }

            return subscriptionTransactions;
        }


        /// <summary>
        /// Unlike the other methods, this is an instance method, so callers need a
        /// FinancialReportingSubmissionDAO instance. It returns null when the cursor is empty.
        /// </summary>
        public FinancialReportingSubmission GetFinancialReportingSubmissionByTransactionId(string transactionId)
        {
            FinancialReportingSubmission submission = null;

            const string FUNCTION_NAME = "pkg_financial_report.sp_subscription_submission_nm";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR2, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_submission_list", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        // Only the first row of p_submission_list is mapped.
                        if (dr.Read())
                        {
                            submission = new FinancialReportingSubmission();
                            submission.TransactionId = dr["TRANSACTION_ID"].ToString();
                            submission.SubmissionId = dr["SUBMISSION_ID"].ToString();
                            submission.Status = dr["SUBMISSION_STATUS"].ToString();
                            submission.Description = dr["DISCLOSURE_DESCRIPTION"].ToString();
                            submission.DaysAfterFiscalYearEnd = ValueParser.ParseInteger(dr["DAYS_AFTER_FISCAL_YEAR_END"].ToString());
                            submission.FiscalYearEndMonth = ValueParser.ParseInteger(dr["FISCAL_YEAR_END_MONTH"].ToString());
                            submission.FiscalYearEndDay = ValueParser.ParseInteger(dr["FISCAL_YEAR_END_DAY"].ToString());
                            submission.ReportingAdditionalInformation = dr["REPORTING_ADDL_INFORMATION"].ToString();
                            submission.OrganizationUrl = dr["ORGANIZATION_URL"].ToString();
                            submission.OrganizationUrlAdditionalInformation = dr["ORGANIZATION_ADDL_INFORMATION"].ToString();
                            submission.GAAPType = dr["GAAP_TYPE"].ToString();
                            submission.GAAPAdditionalInformation = dr["GAAP_ADDL_INFORMATION"].ToString();
                            submission.TorrotoId = dr["TORROTO_ID"].ToString();

                            submission.AssociatedSecurityType = dr["ASSOCIATED_SECURITY_TYPE"].ToString();

                            // The cast from the nullable result throws InvalidOperationException
                            // if ParseDate yields null for this column.
                            submission.UpdateDate = (DateTime)ValueParser.ParseDate(dr["UPDATE_DATE_TIME"]);

                            submission.UpdateUser = dr["update_user"].ToString();
                            // SubmitterRole is filled from the organization_role column, a field
                            // the latest-transaction mapping above does not set.
                            submission.SubmitterRole = dr["organization_role"].ToString();

                            // New nested user-data and organization objects are created on every
                            // call; only the organization's TorrotoId is filled.
                            submission.EmmaTORROTOUserData = new EmmaTORROTOUserData();
                            submission.EmmaTORROTOUserData.Organization = new EmmaUserOrganization();
                            // The torroto_id column is read again here to fill the nested
                            // organization, in addition to TorrotoId above.
                            submission.EmmaTORROTOUserData.Organization.TorrotoId = dr["torroto_id"].ToString();
                        }
                    }
                }
            }

            return submission;
        }

        [ExcludeFromCodeCoverage]
        public static string GetTransactionId(string submissionId, DateTime postingDate)
        {
            // The exact-timestamp lookup runs first; the wider window below runs only if it
            // returns null.
            string transactionId = GetTransactionIdBySubmissionIdPostingDateTime(submissionId, postingDate);

            // assume that the posting of the received message can vary by a second or two from the submission timestamp due to clock skew and general isolation
            //   of the two applications. Perhaps even also major time differences if RIDS is not properly configured (business owner's responsibility)
            if (transactionId == null)
            {
                // Drops the milliseconds and widens by two seconds on each side. For example,
                // 10:15:30.742 gives a window from 10:15:28.000 to 10:15:33.000, so skew of a
                // second or two, across a second boundary, still matches.
                DateTime postingSecond = new DateTime(postingDate.Year, postingDate.Month, postingDate.Day, postingDate.Hour, postingDate.Minute, postingDate.Second, 0);
                DateTime beginDateTime = postingSecond.AddSeconds(-2);
                DateTime endDateTime = postingSecond.AddSeconds(3);
                // Bounds that differ by more than about two seconds still return null.
                transactionId = GetTransactionIdByPostingDateTimeRange(submissionId, beginDateTime, endDateTime);
            }

            // The result can still be null when neither the exact nor the window search finds a
            // row, so callers must handle null.
            return transactionId;
        }

        /// <summary>
        /// Returns the transaction id from the first row whose posting time the procedure places
        /// between the two bounds, or null when there is none.
        /// </summary>
        public static string GetTransactionIdByPostingDateTimeRange(string submissionId, DateTime beginDateTime, DateTime endDateTime)
        {
            string transactionId = null;

            const string FUNCTION_NAME = "pkg_table_subscription.sp_get_fr_trans_date_range";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_submission_id", ODT.VARCHAR2, submissionId);
                    // The bounds are bound as ODT.Date, while the exact lookup binds its time as
                    // ODT.TimeStamp.
                    DbExt.AddParameter(cmd, "p_update_date_time_from", ODT.Date, beginDateTime);
                    DbExt.AddParameter(cmd, "p_update_date_time_to", ODT.Date, endDateTime);
                    DbExt.AddOutputParameter(cmd, "p_submission_info", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            transactionId = dr["transaction_id"].ToString();
                        }
                    }
                }
            }

            return transactionId;
        }

        /// <summary>
        /// Returns the transaction id for the exact posting time, or null if no row matches. It
        /// binds that time as ODT.TimeStamp.
        /// </summary>
        public static string GetTransactionIdBySubmissionIdPostingDateTime(string submissionId, DateTime postingDate)
        {
            string transactionId = null;

            const string FUNCTION_NAME = "pkg_table_subscription.sp_get_fnclrpt_transaction";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_submission_id", ODT.VARCHAR2, submissionId);
                    DbExt.AddParameter(cmd, "p_update_date_time", ODT.TimeStamp, postingDate);
                    DbExt.AddOutputParameter(cmd, "p_submission_info", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            // Only the first matching row is used; later rows are ignored.
                            transactionId = dr["transaction_id"].ToString();
                        }
                    }
                }
            }

            return transactionId;
        }
    }
}
