/*
 * Reads municipal issue records from the database through stored procedures and turns each result
 * row into an Issue or a related model object. Each query method follows the same steps: take a
 * read connection from Database.Instance and open it, create a stored-procedure command with
 * BindByName set, add the inputs plus a cursor output and a decimal p_db_result output, then walk
 * the reader that ExecuteReader returns. Rows meant to become full Issue objects go through
 * BuildIssue, which hands work to small Set/Load helpers. Most of those helpers check first
 * whether a column exists, so one mapper can serve procedures that return different column lists.
 * The class keeps no fields, and the using blocks dispose every connection, command and reader
 * before a method returns.
 */
#region NameSpaces

using System;
using NorroRen.Business.Utility;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.ROP;
using NorroRen.BusinessModel.Model.Search;
using System.Data;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;
using Issue = NorroRen.BusinessModel.Model.Issue;

#endregion NameSpaces

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// This class contains the Database specific implementation for retrieving a list of Issues on EMMA. 
    /// this does not  refer to the corresponding MATURITIES.
    /// </summary>
    public class IssueDAO : IIssueDAO
    {
        #region Public methods

        /// <summary>
        /// build an issue object from an issue in a database query result
        /// </summary>
        /// <param name="reader" type="IDataReader">the data reader that returns an issue</param>
        /// <returns> an Issue derved from the supplier data reader</returns>
        public static Issue BuildIssue(IDataRecord reader)
        {
            // Creates an empty Issue and lets the private overload fill it in place from the
            // current row, so callers get whatever fields that row's columns support.
            var issue = new Issue();
            BuildIssue(ref issue, reader);
            return issue;
        }

        /// <summary>
        /// Maps each row straight into an IssuerDetailsIssue without BuildIssue, so every column
        /// named below must exist in the cursor. The "as" casts turn DBNull or a value of another
        /// type into null. Source is the exception: it uses .Value, so a null source throws
        /// InvalidOperationException. PreviewAvailable is true only when preview_exists is the
        /// decimal 1; a null becomes 0 through GetValueOrDefault and gives false.
        /// </summary>
        public static List<IssuerDetailsIssue> GetIssuerDetailsIssues(string cusip6)
        {
            var issues = new List<IssuerDetailsIssue>();

            // The using block disposes the connection even if reading throws, and that also ends
            // the command and the reader opened on it.
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                // The connection has to be open before ExecuteReader runs further down; creating
                // the command alone does not need it.
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer.sp_get_issues_v1";
                    command.CommandType = CommandType.StoredProcedure;
                    // Parameters are added by name below, and BindByName is set so that the names,
                    // not the order of the AddParameter calls, link them to the procedure's
                    // arguments.
                    command.BindByName(true);

                    command.AddParameter("p_cusip6", ODT.Varchar2, cusip6);
                    // The rows that the loop below reads come from this cursor output; p_db_result
                    // is registered as an output but is not read back in this method.
                    command.AddOutputParameter("p_data", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    // ExecuteReader runs the procedure once and returns one reader over all result
                    // rows.
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each string column read with "as string" stays null when the
                            // database value is null, unlike the ToString reads in BuildIssue,
                            // which turn null into an empty string.
                            issues.Add(new IssuerDetailsIssue
                            {
                                Source = (int)(reader["source"] as decimal?).Value,
                                IssueType = reader["issue_type"] as string,
                                IssueDescription = reader["issue_desc"] as string,
                                SmIssueDescription = reader["sm_issue_desc"] as string,
                                LegalIssueDescription = reader["legal_issue_desc"] as string,
                                IssueId = reader["issue_id"] as string,
                                IssueHashId = reader["issue_hash"] as string,
                                SecurityType = reader["security_type"] as string,
                                ClosingDate = reader["closing_date"] as DateTime?,
                                SettleDate = reader["settle_date"] as DateTime?,
                                DatedDate = reader["dated_date"] as DateTime?,
                                SmDatedDate = reader["sm_dated_date"] as DateTime?,
                                DatedDateUser = reader["dated_date_user"] as DateTime?,
                                PosDate = reader["pos_date"] as DateTime?,
                                FirstMaturityDate = reader["first_maturity_date"] as DateTime?,
                                LastMaturityDate = reader["last_maturity_date"] as DateTime?,
                                FileId = reader["file_id"] as string,
                                PreviewAvailable = (reader["preview_exists"] as decimal?).GetValueOrDefault() == 1,
                                SubmissionId = reader["submission_id"] as string,
                            });
                        }
                    }
                }
            }

            // Returns an empty list, never null, when the cursor has no rows.
            return issues;
        }

        /// <summary>
        /// this method gets a collection of issues for a given cusip 6
        /// the issue is the generic idea of an issuance of municipal securities
        /// 
        /// this is used on an issuer details page to show all issues for an issuer
        /// 
        /// </summary>
        /// <param name="cusip6"></param>
        /// <returns>List of Issue</returns>
        public static List<Issue> GetIssuerIssuesByCusip6(string cusip6)
        {
            // Builds each row with the shared mapper and then overwrites two dates. SetClosingDate
            // inside BuildIssue has already set ExpectedClosingDate from closing_date or, failing
            // that, settle_date; the override here only replaces it when closing_date is
            // non-empty. So a row whose closing_date is null keeps the settle_date fallback.
            var issuerIssues = new List<Issue>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issuer.sp_get_issuer_issues";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_cusip6", ODT.Varchar2, cusip6);
                    command.AddOutputParameter("p_issue_list", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // BuildIssue reads issue_type, security_type and state without
                            // checking for them, so this procedure's cursor must return those
                            // columns.
                            var issue = (Issue)BuildIssue(reader);
                            //POS Change update the ExpectedClosingDate and PosDate of the IssuerIssue
                            if (!string.IsNullOrEmpty(reader["closing_date"].ToString()))
                            {
                                // DateTime.Parse reads the value's text in the current culture;
                                // the text came from ToString in that same culture, so a stored
                                // DateTime parses back to the same value.
                                issue.ExpectedClosingDate = DateTime.Parse(reader["closing_date"].ToString());
                            }
                            // POS_date is read without a presence check, so the cursor must
                            // contain a column of that name or the indexer throws.
                            if (!string.IsNullOrEmpty(reader["POS_date"].ToString()))
                            {
                                issue.PosDate = DateTime.Parse(reader["POS_date"].ToString());
                            }

                            // Rows are kept in the order the cursor returns them; nothing here
                            // sorts or removes duplicates.
                            issuerIssues.Add(issue);
                        }
                    }
                }
            }

            return issuerIssues;
        }

        #endregion Public methods

        #region Private methods and functions

        #region Build Helper Methods

        /// <summary>
        /// set the issue properties from the database data reader
        /// </summary>
        /// <param name="issue">Issue</param>
        /// <param name="reader" type="IDataReader">the data reader that returns an issue</param>
        private static void BuildIssue(ref Issue issue, IDataRecord reader)
        {
            // The order of the steps matters: SecurityType is set before SetDatedDate runs,
            // because that helper chooses its source column by SecurityType. State, issue_type and
            // security_type are read without a presence check, so every result set passed here
            // must contain them. A null in any of them becomes an empty string through ToString.
            // Optional columns are read through the reader's IfFieldPresent helpers or behind
            // ReaderContainsFieldName checks.
            SetIssueName(issue, reader);
            SetIssuerName(issue, reader);

            issue.G36Flag = reader.GetYElseNIfFieldPresent("G36_flag");

            issue.State = reader["state"].ToString();
            // state_name is optional; without the column StateName is set to an empty string, not
            // null.
            issue.StateName = reader.ReaderContainsFieldName("state_name") ? reader["state_name"].ToString() : string.Empty;
            issue.IssueType = reader["issue_type"].ToString();
            issue.SecurityType = reader["security_type"].ToString();

            // Must stay after the SecurityType assignment above, since the dated-date choice
            // depends on it.
            SetDatedDate(reader, issue);

            issue.OriginalDatedDate = reader.GetDateIfFieldPresent("original_dated_date");
            issue.Source = reader.GetIntIfFieldPresent("source");

            if (reader.ReaderContainsFieldName("cusip6"))
            {
                issue.Cusip6 = reader["cusip6"].ToString();
            }

            if (reader.ReaderContainsFieldName("legal_issuer_name"))
            {
                issue.LegalIssuerName = reader["legal_issuer_name"].ToString();
            }

            if (reader.ReaderContainsFieldName("legal_issue_desc"))
            {
                issue.LegalIssueDescription = reader["legal_issue_desc"].ToString();
            }

            if (reader.ReaderContainsFieldName("submission_id"))
            {
                issue.SubmissionId = reader["submission_id"].ToString();
            }

            if (reader.ReaderContainsFieldName("transaction_id"))
            {
                issue.TransactionId = reader["transaction_id"].ToString();
            }

            if (reader.ReaderContainsFieldName("issue_id"))
            {
                issue.IssueId = reader["issue_id"].ToString();
            }

            if (reader.ReaderContainsFieldName("issue_hash"))
            {
                // issue_hash is the one optional text column here that keeps a database null as
                // null; the other ToString reads turn null into an empty string.
                issue.IssueHashId = reader["issue_hash"] == DBNull.Value ? null : reader["issue_hash"].ToString();
            }

            if (reader.ReaderContainsFieldName("underwritten_flag"))
            {
                // Anything other than an exact "N" counts as underwritten, including a null column
                // (empty string) and a lowercase "n". For example, "N" gives false, while "Y", ""
                // and "n" all give true.
                issue.Underwritten = reader["underwritten_flag"].ToString() == "N" ? false : true;
            }

            if (reader.ReaderContainsFieldName("posting_date_time"))
            {
                // The same posting_date_time value is also copied to PrimaryDocument.EnterDate
                // when LoadPrimaryDocument finds a document.
                issue.SubmissionPostingDate = ValueParser.ParseDate(reader["posting_date_time"]);
            }

            if (reader.ReaderContainsFieldName("niids_eligible_ind"))
            {
                var niidsEligibleInd = reader["niids_eligible_ind"].ToString();
                // An empty or null indicator leaves IsNiidsEligible as it was. Only an exact "Y"
                // sets it true; any other non-empty text, such as "N" or "y", sets it false.
                if (!string.IsNullOrEmpty(niidsEligibleInd))
                {
                    issue.IsNiidsEligible = niidsEligibleInd.Equals("Y");
                }
            }

            issue.InitialMaturityDate = reader.GetDateIfFieldPresent("first_maturity_date");
            issue.FinalMaturityDate = reader.GetDateIfFieldPresent("last_maturity_date");

            // orig_principal_amt is preferred. The ?? falls back to par_value only when the first
            // lookup yields null, so a row with orig_principal_amt 0 keeps 0 and never uses
            // par_value.
            issue.ParValue = reader.GetDecimalIfFieldPresent("orig_principal_amt") ?? reader.GetDecimalIfFieldPresent("par_value");

            issue.ParValueUnderwritten = reader.GetDecimalIfFieldPresent("par_value_underwritten");
            // A missing or null approx_total gives a RecordCount of 0.
            issue.RecordCount = reader.GetIntIfFieldPresent("approx_total") ?? 0;

            // Sets ExpectedClosingDate from closing_date, or from settle_date when closing_date
            // gives no value.
            SetClosingDate(issue, reader);

            // Attaches a PrimaryDocument only when the row carries a non-null document_id.
            LoadPrimaryDocument(issue, reader);

            // Defaults to 0, as RecordCount does, when the column is missing or null.
            issue.DocumentsAvailableCount = reader.GetIntIfFieldPresent("document_available_count") ?? 0;

            issue.ChangeInCusipFlag = reader.GetYElseNIfFieldPresent("change_in_cusip_flag");
            issue.AdvanceRefundFlag = reader.GetYElseNIfFieldPresent("advance_refund_flag");
            // Unlike the two flags above, this one goes through the YN-or-null helper, so the
            // property can stay null rather than being forced to a yes/no.
            issue.CdUndertakingAgreementSelection = reader.GetYNOrNullIfFieldPresent("g32_declaration_flag");

            issue.InitialIssueDate = reader.GetDateIfFieldPresent("initial_issue_date");
            issue.FormalAwardDateTime = reader.GetDateIfFieldPresent("formal_award_date");
            issue.FirstExecutionDateTime = reader.GetDateIfFieldPresent("first_execution_date");
            // Runs last, and only creates a RetailOrderPeriod when the flag column is present and
            // non-null.
            SetRetailOrderPeriod(issue, reader);
        }

        /// <summary>
        /// Prefers sm_issuer_name. issuer_name is used only when that column is missing or gave an
        /// empty value. For example, a row with sm_issuer_name null and issuer_name "X" ends with
        /// IssuerName "X", because DBNull turns into "" and fails the IsNullOrEmpty test.
        /// </summary>
        private static void SetIssuerName(Issue issue, IDataRecord reader)
        {
            if (reader.ReaderContainsFieldName("sm_issuer_name"))
            {
                issue.IssuerName = reader["sm_issuer_name"].ToString();
            }

            if (reader.ReaderContainsFieldName("issuer_name") && string.IsNullOrEmpty(issue.IssuerName))
            {
                issue.IssuerName = reader["issuer_name"].ToString();
            }
        }

        /// <summary>
        /// Same fallback rule as SetIssuerName: sm_issue_desc wins when it is present and
        /// non-empty, otherwise issue_desc fills IssueName.
        /// </summary>
        private static void SetIssueName(Issue issue, IDataRecord reader)
        {
            if (reader.ReaderContainsFieldName("sm_issue_desc"))
            {
                issue.IssueName = reader["sm_issue_desc"].ToString();
            }

            if (reader.ReaderContainsFieldName("issue_desc") && string.IsNullOrEmpty(issue.IssueName))
            {
                issue.IssueName = reader["issue_desc"].ToString();
            }
        }

        /// <summary>
        /// Always assigns ExpectedClosingDate, so any earlier value is replaced. settle_date is
        /// read only when closing_date produced no value, whether the column was absent or null.
        /// </summary>
        private static void SetClosingDate(Issue issue, IDataRecord reader)
        {
            issue.ExpectedClosingDate = reader.GetDateIfFieldPresent("closing_date");

            if (!issue.ExpectedClosingDate.HasValue)
            {
                issue.ExpectedClosingDate = reader.GetDateIfFieldPresent("settle_date");
            }
        }

        private static void SetRetailOrderPeriod(Issue issue, IDataRecord reader)
        {
            // Checks both that the column exists and that it is non-null; otherwise
            // RetailOrderPeriod is not assigned at all.
            if (reader.ReaderContainsFieldName("retail_order_period_flag") && reader["retail_order_period_flag"] != DBNull.Value)
            {
                issue.RetailOrderPeriod = new RetailOrderPeriod();
                // RetailOrderPeriodExists is true only for an exact "Y"; any other non-null value
                // creates the object with false.
                issue.RetailOrderPeriod.RetailOrderPeriodExists = reader["retail_order_period_flag"].ToString().Equals("Y");
            }
        }

        private static void LoadPrimaryDocument(Issue issue, IDataRecord reader)
        {
            // The document is built only when the row carries a non-null document_id.
            if (reader.ReaderContainsFieldName("document_id") && reader["document_id"] != DBNull.Value)
            {
                issue.PrimaryDocument = new Document();
                issue.PrimaryDocument.DocumentId = reader["document_id"].ToString();
                // transaction_id and submission_id are read here without presence checks, so any
                // result set that includes document_id must also contain both columns or the
                // indexer throws.
                issue.PrimaryDocument.TransactionId = reader["transaction_id"].ToString();
                issue.PrimaryDocument.SubmissionId = reader["submission_id"].ToString();

                if (reader.ReaderContainsFieldName("posting_date_time"))
                {
                    // Uses the same posting_date_time value as the issue's SubmissionPostingDate.
                    issue.PrimaryDocument.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]);
                }
            }
        }

        private static void SetDatedDate(IDataRecord reader, Issue issue)
        {
            // sm_dated_date is preferred; when it is missing or null, dated_date is used. NONCUSIP
            // and CUSIP6 issues only ever read dated_date_user.
            switch (issue.SecurityType)
            {
                // Matching is exact and case-sensitive, so "cusip6" or a null SecurityType goes to
                // the default branch.
                case "NONCUSIP":
                case "CUSIP6":
                    if (reader.ReaderContainsFieldName("dated_date_user"))
                    {
                        issue.DatedDate = ValueParser.ParseDate(reader["dated_date_user"].ToString());
                    }
                    break;

                default:
                    if (reader.ReaderContainsFieldName("sm_dated_date"))
                    {
                        issue.DatedDate = ValueParser.ParseDate(reader["sm_dated_date"].ToString());
                    }
                    // The dated_date fallback applies only when sm_dated_date left DatedDate null,
                    // either because the column is absent or because ParseDate returned null for
                    // its text.
                    if (issue.DatedDate == null && reader.ReaderContainsFieldName("dated_date"))
                    {
                        issue.DatedDate = ValueParser.ParseDate(reader["dated_date"].ToString());
                    }

                    break;
            }
        }

        #endregion Build Helper Methods

        #region Query Helper methods

        /// <summary>
        /// Posting-date query with a row window: p_row_min and p_row_max are passed to the
        /// procedure so it can page the results, and each row is mapped through BuildIssue. Used by
        /// GetARIssuesForDateRange.
        /// </summary>
        private static List<Issue> ExecuteIssueQueryByPostingDateRange(string procedureName, DateRange daterange, int minRowNum, int maxRowNum)
        {
            var issueList = new List<Issue>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = procedureName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_posting_date_begin", ODT.Date, daterange.BeginDate);
                    command.AddParameter("p_posting_date_end", ODT.Date, daterange.EndDate);
                    // The int row bounds are bound as a decimal database type.
                    command.AddParameter("p_row_min", ODT.Decimal, minRowNum);
                    command.AddParameter("p_row_max", ODT.Decimal, maxRowNum);
                    command.AddOutputParameter("p_issue_list", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            issueList.Add(BuildIssue(reader));
                        }
                    }
                }
            }

            return issueList;
        }

        /// <summary>
        /// Same shape as the paged variant but without row bounds, so the procedure returns its
        /// whole result for the date range. Used by GetOSIssuesForDateRange.
        /// </summary>
        private static List<Issue> ExecuteIssueQueryForPostingDateRange(string procedureName, DateRange daterange)
        {
            var issueList = new List<Issue>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = procedureName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_posting_date_begin", ODT.Date, daterange.BeginDate);
                    command.AddParameter("p_posting_date_end", ODT.Date, daterange.EndDate);
                    command.AddOutputParameter("p_issue_list", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            issueList.Add(BuildIssue(reader));
                        }
                    }
                }
            }

            return issueList;
        }

        /// <summary>
        /// Same as ExecuteIssueQueryForPostingDateRange except that the dates go to the settle-date
        /// parameters. Used by GetNewIssuesBySettleDate.
        /// </summary>
        private static List<Issue> ExecuteIssueQueryForSettleDateRange(string procedureName, DateRange daterange)
        {
            var issueList = new List<Issue>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = procedureName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    // The procedure receives the range ends exactly as DateRange exposes them;
                    // nothing here checks that BeginDate comes before EndDate.
                    command.AddParameter("p_settle_date_begin", ODT.Date, daterange.BeginDate);
                    command.AddParameter("p_settle_date_end", ODT.Date, daterange.EndDate);
                    command.AddOutputParameter("p_issue_list", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            issueList.Add(BuildIssue(reader));
                        }
                    }
                }
            }

            return issueList;
        }

        #endregion Query Helper methods

        #endregion Private method and function

        #region Internal methods

        /// <summary>
        /// this method retrieves the outstanding issues that are issued within a certain period
        /// </summary>
        /// <param name="criteria">SearchCriteriaForm</param>
        /// <returns>an IssueCollection </returns>
        internal static List<Issue> GetOSIssuesForDateRange(SearchCriteriaFormBase criteria)
        {
            // Copies the criteria's begin and end dates into a DateRange; row bounds on the
            // criteria are ignored on this path.
            var daterange = new DateRange(criteria.BeginDate, criteria.EndDate);
            return ExecuteIssueQueryForPostingDateRange("pkg_issue.sp_get_posted_pm_doc_issues_v2", daterange);
        }

        public static List<Issue> GetNewIssuesBySettleDate(SearchCriteriaFormBase criteria)
        {
            var daterange = new DateRange(criteria.BeginDate, criteria.EndDate);
            // Goes through the settle-date helper, so the criteria dates filter by settle date,
            // not posting date.
            return ExecuteIssueQueryForSettleDateRange("pkg_issue.sp_get_new_issues_v2", daterange);
        }

        /// <summary>
        /// this method retrieves the AR Issues that were posted within a certain period
        /// </summary>
        /// <param name="criteria">SearchCriteriaForm</param>
        /// <returns>an IssueCollection </returns>
        internal static List<Issue> GetARIssuesForDateRange(SearchCriteriaFormBase criteria)
        {
            var daterange = new DateRange(criteria.BeginDate, criteria.EndDate);
            // The only entry point that passes the criteria's MinRowNum and MaxRowNum to the
            // procedure.
            return ExecuteIssueQueryByPostingDateRange("pkg_issue.sp_get_posted_sm_doc_issues", daterange, criteria.MinRowNum, criteria.MaxRowNum);
        }

        /// <summary>
        /// this method retrieves the latest submitted issue for the given issue id
        /// </summary>
        /// <param name="issueId">string</param>
        /// <returns></returns>
        internal static Issue GetLatestSubmittedIssueByIssueId(string issueId)
        {
            // Reads at most the first row and returns null when the cursor is empty.
            Issue issue = null;

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_submission_issue_detail";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_issue_id", ODT.Varchar2, issueId);
                    command.AddOutputParameter("p_subm_issue_detail", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // After BuildIssue, IssueId is replaced with the caller's argument and
                            // Source is forced to 1, so whatever the cursor held for those two
                            // columns is discarded.
                            issue = BuildIssue(reader);
                            issue.IssueId = issueId;
                            issue.Source = 1;
                        }
                    }
                }
            }

            return issue;
        }

        /// <summary>
        /// Maps the first row by hand instead of through BuildIssue, so every column read below is
        /// required, and a null text column becomes an empty string. Returns null when there is no
        /// row.
        /// </summary>
        public Issue GetSubmittedMFSIssueByIssueId(string issueId)
        {
            Issue issue = null;

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_529_plan.sp_get_mfs_issue_detail";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_issue_id", ODT.Varchar2, issueId);
                    command.AddOutputParameter("p_mfs_issue_detail", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            issue = new Issue();
                            issue.IssueId = issueId;
                            issue.Cusip6 = reader["cusip6"].ToString();
                            issue.IssueName = reader["issue_desc"].ToString();
                            issue.IssuerName = reader["issuer_name"].ToString();
                            issue.State = reader["state"].ToString();
                            issue.IssueId = issueId;
                            issue.IssueType = reader["issue_type"].ToString();
                            issue.LegalIssueDescription = reader["legal_issue_desc"].ToString();
                            issue.LegalIssuerName = reader["legal_issuer_name"].ToString();
                            issue.ExpectedClosingDate = ValueParser.ParseDate(reader["closing_date"].ToString());
                            issue.Source = 1;
                            issue.TransactionId = reader["transaction_id"].ToString();
                            // Records whether ParseDate produced a closing date, so
                            // ClosingDateExistedOnIssue mirrors whether ExpectedClosingDate has a
                            // value.
                            issue.ClosingDateExistedOnIssue = issue.ExpectedClosingDate.HasValue;
                            // Three-way mapping: "Y" gives true, "N" gives false, and any other
                            // value, including null (empty string), gives null.
                            issue.CdUndertakingAgreementSelection = (reader["g32_declaration_flag"].ToString().Equals("Y")) ? true
                                : (reader["g32_declaration_flag"].ToString().Equals("N")) ? false
                                    : (bool?) null;
                            // A null initial_issue_date becomes an empty string, and
                            // DateTime.Parse throws FormatException on it, so this column must be
                            // non-null for the method to return.
                            issue.InitialIssueDate = DateTime.Parse(reader["initial_issue_date"].ToString());
                            issue.SubmissionId = reader["submission_id"].ToString();
                        }
                    }
                }
            }

            return issue;
        }

        /// <summary>
        /// Fetches an issue corresponding to a given issue hash ID.
        /// </summary>
        /// <returns>Issue object, or null if none found.</returns>
        internal static Issue GetIssueByIssueHashId(string issueHashId)
        {
            // Fills a new Issue through the ref overload from the first row; returns null when the
            // hash matches nothing.
            Issue issue = null;

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_sm_issue_detail";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_issue_hash", ODT.Varchar2, issueHashId);
                    command.AddOutputParameter("p_issue_detail", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            issue = new Issue();
                            BuildIssue(ref issue, reader);
                            // This override comes after BuildIssue has already run SetDatedDate,
                            // so the dated-date choice used the cursor's security_type, not
                            // "CUSIP9".
                            issue.SecurityType = "CUSIP9";
                        }
                    }
                }
            }

            return issue;
        }

        #region Plan529

        /// <summary>
        /// Gets 529 Plan Issues by state
        /// </summary>
        /// <returns>529 Plan Issues by state</returns>
        public List<Plan529OtherMFSSearchResult> GetPlan529IssuesByState(string state)
        {
            // Each row becomes a Plan529OtherMFSSearchResult whose issue has both IssueType and
            // SecurityType fixed to "529". Returns an empty list when the state has no rows.
            var plan529Issues = new List<Plan529OtherMFSSearchResult>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_529_plan.sp_get_529issues_by_state";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_state", ODT.Varchar2, state);
                    command.AddOutputParameter("p_issue_results", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var plan529 = new Plan529OtherMFSSearchResult();
                            plan529.Issue = new Issue();
                            plan529.Issue.IssueType = "529";
                            plan529.Issue.SecurityType = "529";
                            plan529.Issue.IssuerName = reader["issuer_name"].ToString();
                            plan529.Issue.IssueName = reader["issue_desc"].ToString();
                            plan529.Issue.State = reader["state"].ToString();
                            plan529.Issue.IssueId = reader["issue_id"].ToString();
                            plan529.Issue.ExpectedClosingDate = ValueParser.ParseDate(reader["closing_date"].ToString());
                            // IssuerSubmitted is true only for an exact "Y"; a null flag becomes
                            // "" and gives false.
                            plan529.IssuerSubmitted = reader["issuer_voluntary_flag"].ToString().Equals("Y");

                            plan529Issues.Add(plan529);
                        }
                    }
                }
            }

            return plan529Issues;
        }

        /// <summary>
        /// Gets MFS Issues by state for Other Plan, with type 529, CollegeSavings, IABCS
        /// </summary>
        /// <returns>MFS Issues by state</returns>
        public List<Plan529OtherMFSSearchResult> GetMFSIssuesByState(string state, string issueType)
        {
            // Same mapping as GetPlan529IssuesByState, except that the caller's issueType is sent
            // to the procedure and copied into both IssueType and SecurityType of every result.
            var mfsIssues = new List<Plan529OtherMFSSearchResult>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "emma.pkg_mfs_plan.sp_get_issues_by_state";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_state", ODT.Varchar2, state);
                    command.AddParameter("p_issue_type", ODT.Varchar2, issueType);
                    command.AddOutputParameter("p_issue_results", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var plan529 = new Plan529OtherMFSSearchResult();
                            plan529.Issue = new Issue();
                            // The type comes from the argument, not from the row, so every result
                            // in one call carries the same type.
                            plan529.Issue.IssueType = issueType;
                            plan529.Issue.SecurityType = issueType;
                            plan529.Issue.IssuerName = reader["issuer_name"].ToString();
                            plan529.Issue.IssueName = reader["issue_desc"].ToString();
                            plan529.Issue.State = reader["state"].ToString();
                            plan529.Issue.IssueId = reader["issue_id"].ToString();
                            plan529.Issue.ExpectedClosingDate = ValueParser.ParseDate(reader["closing_date"].ToString());
                            plan529.IssuerSubmitted = reader["issuer_voluntary_flag"].ToString().Equals("Y");

                            mfsIssues.Add(plan529);
                        }
                    }
                }
            }

            return mfsIssues;
        }

        #endregion Plan529

        /// <summary>
        /// Fetches all Issues of a Transaction which have been associated with the last submission done for a Transaction
        /// </summary>
        /// <returns>Returns Issues if any or an empty list</returns>
        public List<Issue> GetSubmissionIssuesFromPreviousTransaction(string currentTransactionId)
        {
            // Only IssueId and SubmissionId are filled on each Issue; every other property keeps
            // its default. A null column becomes an empty string through ToString.
            var issues = new List<Issue>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_prior_transaction_info";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_transaction_id", ODT.Varchar2, currentTransactionId);
                    command.AddOutputParameter("p_prior_trans_list", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            issues.Add(new Issue
                            {
                                IssueId = reader["issue_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString()
                            });
                        }
                    }
                }
            }

            return issues;
        }

        /// <summary>
        /// Sends every id in one text parameter joined with "|". For example, ["A1","B2"] is sent
        /// as "A1|B2", and an empty list as an empty string. A null list throws
        /// ArgumentNullException from string.Join before any database call.
        /// </summary>
        public List<NiidsIssueData> GetNiidsData(List<string> issueIds)
        {
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_niids_data";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_issue_ids", ODT.Varchar2, string.Join("|", issueIds));
                    command.AddOutputParameter("p_data", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // The list is returned from inside the using blocks; the reader, command
                        // and connection are still disposed as the return leaves each block.
                        List<NiidsIssueData> niidsIssueData = new List<NiidsIssueData>();

                        while (reader.Read())
                        {
                            niidsIssueData.Add(new NiidsIssueData
                            {
                                IssueId = reader["issue_id"] as string,
                                FormalAwardDateTime = reader["formal_award_date_time"] as DateTime?,
                                FirstTradeExecDateTime = reader["first_trade_exec_date_time"] as DateTime?
                            });
                        }

                        return niidsIssueData;
                    }
                }
            }
        }

        /// <summary>
        /// Returns every retail order period row recorded for the transaction and issue pair, in
        /// cursor order.
        /// </summary>
        public static List<RetailOrderPeriodDates> GetRetailOrderPeriodDates(string transactionId, string issueId)
        {
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_submission.sp_get_submission_rop";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_transaction_id", ODT.Varchar2, transactionId);
                    command.AddParameter("p_issue_id", ODT.Varchar2, issueId);
                    command.AddOutputParameter("p_submission_rops", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        List<RetailOrderPeriodDates> retailOrderPeriodCollection = new List<RetailOrderPeriodDates>();

                        while (reader.Read())
                        {
                            retailOrderPeriodCollection.Add(new RetailOrderPeriodDates
                            {
                                BeginDate = (DateTime)reader["begin_date"],
                                EndDate = (DateTime)reader["end_date"]
                            });
                        }

                        return retailOrderPeriodCollection;
                    }
                }
            }
        }

        /// <summary>
        /// Always returns a new ArsVrdoArdAvailability, never null. HasArd is set only when the
        /// cursor has a row, and it is true only for an exact "Y" in has_ard.
        /// </summary>
        public ArsVrdoArdAvailability GetHasArd(string issueId, string transactionId)
        {
            var ardAvailability = new ArsVrdoArdAvailability();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_has_ard";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_issue_id", ODT.Varchar2, issueId);
                    command.AddParameter("p_transaction_id", ODT.Varchar2, transactionId);
                    command.AddOutputParameter("p_data", ODT.Cursor);
                    command.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is looked at; any further rows are ignored.
                        if (reader.Read())
                        {
                            ardAvailability.HasArd = reader["has_ard"].ToString() == "Y";
                        }
                    }
                }
            }

            return ardAvailability;
        }

        #endregion Internal methods
    }
}
