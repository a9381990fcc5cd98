/*
 * Reads pre-sale submissions, issues, CUSIPs, documents and transaction identifiers from the
 * database. Each method calls one stored procedure over its own read connection and copies the
 * returned cursor rows, column by column, onto model objects, with dates and numbers converted
 * through ValueParser. Every query runs in the same order: open the connection, create a
 * stored-procedure command, add the inputs, add the refcursor and number outputs, execute a
 * reader, and map the rows. The document queries then attach stored files through
 * SubmissionFileDAO using the MapSubmissionFiles overloads. GetTransactionId chains an exact
 * posting-time lookup with a one-second range lookup, and no state is kept between calls.
 */
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using Emma.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.BusinessModel.Model.PreSale;
using System.Data.Common;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Declares no fields, so each call builds and disposes everything it needs. Only
    /// GetPreSaleDocumentsByCusip and GetPreSaleSearch are instance methods; every other member is
    /// static and is called through the type.
    /// </summary>
    public class PreSaleSubmissionDAO : IPreSaleSubmissionDao
    {
        /// <summary>
        /// Loads one submission, its issue and that issue's CUSIPs from a single procedure call
        /// that returns three cursors. The reader consumes them in the order submission, issue,
        /// CUSIP, which matches the order the output cursors are registered below. The submission
        /// stays null when the first cursor has no row.
        /// </summary>
        public static PreSaleSubmission GetPreSaleSubmission(string submissionId)
        {
            PreSaleSubmission submission = null;

            // The using blocks dispose the connection, command and reader even when a parse or
            // mapping step throws partway through the rows.
            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_get_presale_by_submission";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    // The submission id is the only input. The three refcursor outputs become the
                    // result sets that the reader walks with NextResult.
                    cmd.AddParameter("p_submission_id", ODT.varchar, submissionId);
                    cmd.AddOutputParameter("p_submission_info", ODT.refcursor);
                    cmd.AddOutputParameter("p_issue_info", ODT.refcursor);
                    cmd.AddOutputParameter("p_cusip_info", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    // After execution the reader is positioned before the first row of the
                    // submission cursor.
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first submission row is read. Any further rows in this cursor
                        // are passed over by the NextResult call below.
                        if (reader.Read())
                        {
                            // UpdateDate uses DateTime.Parse directly instead of ValueParser. An
                            // empty update_date_time therefore throws FormatException, because
                            // DBNull renders as an empty string.
                            submission = new PreSaleSubmission()
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),
                                Type = reader["submission_type"].ToString(),
                                Status = reader["submission_status"].ToString(),
                                SubmittingPrincipalTorrotoId = reader["principal_torroto_id"].ToString(),
                                UpdateDate = DateTime.Parse(reader["update_date_time"].ToString()),
                                UpdateUser = reader["update_user"].ToString()
                            };
                        }
                        // Advances to the issue cursor whether or not the first cursor produced a
                        // row, so each later read still targets the cursor it expects.
                        reader.NextResult();

                        // Only the first issue row is mapped, and it is assigned onto the
                        // submission loaded above.
                        if (reader.Read())
                        {
                            submission.Issue = new PreSaleIssue()
                            {
                                IssueId = reader["issue_id"].ToString(),
                                IssuerName = reader["issuer_name"].ToString(),
                                IssueDescription = reader["issue_desc"].ToString(),
                                SecurityType = reader["security_type"].ToString(),
                                State = reader["state"].ToString(),
                                CusipIssuer = reader["cusip_issuer"].ToString(),
                                DatedDate = ValueParser.ParseDate(reader["dated_date"].ToString()),
                                EffectiveDate = ValueParser.ParseDate(reader["effective_date"].ToString()),
                                DocumentDate = ValueParser.ParseDate(reader["POS_date"].ToString()),
                                ClosingDate = ValueParser.ParseDate(reader["closing_date"].ToString()),
                                PosAmount = ValueParser.ParseDouble(reader["Pos_Amount"].ToString())
                            };
                        }

                        // Collects every CUSIP row first. They are filtered against the issue only
                        // after all rows have been read.
                        var cusips = new List<PreSaleCusip>();

                        // Moves to the third cursor, the CUSIP rows.
                        reader.NextResult();

                        while (reader.Read())
                        {
                            cusips.Add(
                                new PreSaleCusip
                                {
                                    TransactionId = reader["transaction_id"].ToString(),
                                    IssueId = reader["issue_id"].ToString(),
                                    CusipId = reader["cusip_id"].ToString(),
                                    Cusip9 = reader["cusip"].ToString(),
                                    MaturityDate = ValueParser.ParseDate(reader["maturity_date"].ToString()),
                                    MaturityAmount = ValueParser.ParseDouble(reader["maturity_amount"].ToString()),
                                    InterestRate = ValueParser.ParseDouble(reader["interest_rate"].ToString()),
                                    UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString()),
                                    UpdateUser = reader["update_user"].ToString()
                                });
                        }

                        // When no submission row was found, the collected CUSIPs are discarded and
                        // null is returned.
                        if (submission != null)
                        {
                            // Keeps only CUSIPs whose IssueId matches the loaded issue and that
                            // carry at least one value: a non-empty cusip, a maturity date, an
                            // interest rate or a maturity amount. For example, a matching row with
                            // an empty cusip and no date, rate or amount is dropped. The same row
                            // with an interest_rate of 4.5 is kept.
                            submission.Issue.Cusips = cusips.FindAll(c => c.IssueId == submission.Issue.IssueId && (!string.IsNullOrEmpty(c.Cusip9) || c.MaturityDate != null || c.InterestRate != null || c.MaturityAmount != null));
                        }
                    }
                }
            }

            // Null when the submission cursor was empty. Otherwise the submission is returned with
            // the issue and CUSIPs attached as mapped above.
            return submission;
        }

        /// <summary>
        /// Finds documents linked to the given cusip9. Each row is filled through
        /// SetCommonDocumentProperties, and files are then attached with the single-argument
        /// MapSubmissionFiles. That overload uses each row's own TransactionId, because documents
        /// found by CUSIP can come from different transactions.
        /// </summary>
        public List<Document> GetPreSaleDocumentsByCusip(string cusip9)
        {
            // The list is returned empty, not null, when the procedure yields no rows.
            var documents = new List<Document>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_get_presale_docs_by_cusip";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_cusip", ODT.varchar, cusip9);
                    cmd.AddOutputParameter("p_presale_docs", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Each row becomes its own Document. Two rows with the same document_id
                        // stay as separate entries, each with its own transaction id.
                        while (reader.Read())
                        {
                            var document = new Document();

                            SetCommonDocumentProperties(reader, document);

                            documents.Add(document);
                        }
                    }
                }
            }

            // The file-mapping pass runs only when at least one document was read. On an empty
            // list it would loop zero times anyway.
            if (documents.Count > 0)
            {
                MapSubmissionFiles(documents);
            }

            return documents;
        }

        /// <summary>
        /// get Presale's flow documents 
        /// </summary>
        public static List<PreSaleCatalog> GetPreSaleFlow(SearchCriteriaFormBase criteria)
        {
            // Returns the catalog rows for the posting window criteria.BeginDate to
            // criteria.EndDate, with the row bounds from the criteria passed straight to the
            // procedure. The list is empty, not null, when nothing comes back.
            List<PreSaleCatalog> preSales = new List<PreSaleCatalog>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_get_presale_flow";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_posting_from_date", ODT.date, criteria.BeginDate);
                    cmd.AddParameter("p_posting_to_date", ODT.date, criteria.EndDate);

                    //Page Index
                    cmd.AddParameter("p_row_min", ODT.number, criteria.MinRowNum);
                    // MinRowNum and MaxRowNum are sent unchanged. This method applies no paging of
                    // its own and adds every row the cursor returns.
                    cmd.AddParameter("p_row_max", ODT.number, criteria.MaxRowNum);

                    cmd.AddOutputParameter("p_presale_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // One PreSaleCatalog per row. TotalRecordsCount is read from approx_total
                        // on each row through Convert.ToInt32, which throws FormatException if
                        // that column is empty or not an integer.
                        while (reader.Read())
                        {
                            PreSaleCatalog presaleCatalog = new PreSaleCatalog
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                SecurityType = reader["security_type"].ToString(),
                                CusipIssuer = reader["cusip_issuer"].ToString(),
                                DatedDate = ValueParser.ParseDate(reader["dated_date"]),
                                State = reader["state"].ToString(),
                                IssuerName = reader["issuer_name"].ToString(),
                                IssueDesc = reader["issue_desc"].ToString(),
                                PostingDateTime = ValueParser.ParseDate(reader["update_date_time"]),
                                DocumentId = reader["document_id"].ToString(),
                                TotalRecordsCount = Convert.ToInt32(reader["approx_total"].ToString())
                            };

                            preSales.Add(presaleCatalog);
                        }
                    }
                }
            }

            return preSales;
        }

        /// <summary>
        /// get PresaleFlow MVC
        /// </summary>
        public static List<PreSaleCatalog> GetPreSaleFlowMVC(PreSaleSearchCriteriaForm criteria)
        {
            // Unlike GetPreSaleSearch, this variant sends no row bounds, sort fields or dated/POS
            // ranges, and registers no p_db_result output. It therefore adds every row the
            // procedure returns, and it also maps SUBMISSION_SOURCE and ISSUE_ID.
            List<PreSaleCatalog> preSales = new List<PreSaleCatalog>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_get_presale_subm";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_posting_from_date", ODT.date, criteria.PostingDateBegin);
                    cmd.AddParameter("p_posting_to_date", ODT.date, criteria.PostingDateEnd);
                    cmd.AddParameter("p_state", ODT.varchar, criteria.State);
                    cmd.AddParameter("p_cusip6", ODT.varchar, criteria.Cusip6);
                    // strTerms stays null unless both conditions below hold, so the procedure
                    // receives a null issuer filter by default.
                    string strTerms = null;
                    // Issuer-name terms are sent pipe-joined only when the term list has entries
                    // and the raw IssuerName text is non-empty. For example, the terms "water" and
                    // "district" become "water|district"; an empty term list or empty IssuerName
                    // sends null.
                    if (criteria.IssuerNameSearchTerms.Count > 0 && criteria.IssuerName.Length > 0)
                        strTerms = string.Join("|", criteria.IssuerNameSearchTerms);
                    cmd.AddParameter("p_issuer_name", ODT.varchar, strTerms);

                    // The variable is reset so the issuer terms cannot carry over into
                    // p_issue_desc when the description condition fails.
                    strTerms = null;
                    // Same rule as the issuer name: the description terms are pipe-joined only
                    // when the term list has entries and IssueDescription is non-empty, otherwise
                    // null is sent.
                    if (criteria.IssueDescSearchTerms.Count > 0 && criteria.IssueDescription.Length > 0)
                        strTerms = string.Join("|", criteria.IssueDescSearchTerms);
                    cmd.AddParameter("p_issue_desc", ODT.varchar, strTerms);


                    cmd.AddOutputParameter("p_presale_list", ODT.refcursor);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Rows are mapped in the order the cursor returns them; no sorting or
                        // filtering happens in this method.
                        while (reader.Read())
                        {
                            PreSaleCatalog presaleCatalog = new PreSaleCatalog
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                SecurityType = reader["security_type"].ToString(),
                                CusipIssuer = reader["cusip_issuer"].ToString(),
                                DatedDate = ValueParser.ParseDate(reader["dated_date"]),
                                State = reader["state"].ToString(),
                                IssuerName = reader["issuer_name"].ToString(),
                                IssueDesc = reader["issue_desc"].ToString(),
                                PostingDateTime = ValueParser.ParseDate(reader["update_date_time"]),
                                DocumentId = reader["document_id"].ToString(),
                                SubmissionSource = reader["SUBMISSION_SOURCE"].ToString(),
                                IssueId = reader["ISSUE_ID"].ToString()
                            };

                            preSales.Add(presaleCatalog);
                        }
                    }
                }
            }

            return preSales;
        }

        /// <summary>
        /// Runs the full search with posting, dated and POS date ranges, state, cusip6, issuer and
        /// description terms, row bounds and sort settings. It keeps a handle on the p_db_result
        /// output to detect a request with no filters.
        /// </summary>
        public List<PreSaleCatalog> GetPreSaleSearch(PreSaleSearchCriteriaForm criteria)
        {
            List<PreSaleCatalog> preSales = new List<PreSaleCatalog>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_presale_search_v2";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    // Each date bound is passed as given, including nulls from the criteria, and
                    // the procedure decides how a missing bound is treated.
                    cmd.AddParameter("p_posting_from_date", ODT.date, criteria.PostingDateBegin);
                    cmd.AddParameter("p_posting_to_date", ODT.date, criteria.PostingDateEnd);

                    // Offering Date Range
                    cmd.AddParameter("p_dated_from_date", ODT.date, criteria.DatedDateBegin);
                    cmd.AddParameter("p_dated_to_date", ODT.date, criteria.DatedDateEnd);

                    // POS Date Range
                    cmd.AddParameter("p_POS_from_date", ODT.date, criteria.POSDateBegin);
                    cmd.AddParameter("p_POS_to_date", ODT.date, criteria.POSDateEnd);

                    cmd.AddParameter("p_state", ODT.varchar, criteria.State);
                    cmd.AddParameter("p_cusip6", ODT.varchar, criteria.Cusip6);

                    // Builds the same pipe-joined term strings as GetPreSaleFlowMVC, sending null
                    // unless both the term list and the raw text are non-empty.
                    string strTerms = null;
                    if (criteria.IssuerNameSearchTerms.Count > 0 && criteria.IssuerName.Length > 0)
                        strTerms = string.Join("|", criteria.IssuerNameSearchTerms);
                    cmd.AddParameter("p_issuer_name", ODT.varchar, strTerms);

                    strTerms = null;
                    if (criteria.IssueDescSearchTerms.Count > 0 && criteria.IssueDescription.Length > 0)
                        strTerms = string.Join("|", criteria.IssueDescSearchTerms);
                    cmd.AddParameter("p_issue_desc", ODT.varchar, strTerms);

                    cmd.AddParameter("p_row_min", ODT.number, criteria.MinRowNum);
                    cmd.AddParameter("p_row_max", ODT.number, criteria.MaxRowNum);

                    // SortExpression and SortDirection are forwarded unchanged, so the procedure
                    // alone interprets the field name and direction.
                    cmd.AddParameter("p_sort_field", ODT.varchar, criteria.SortExpression);
                    cmd.AddParameter("p_sort_direction", ODT.varchar, criteria.SortDirection);

                    cmd.AddOutputParameter("p_presale_list", ODT.refcursor);
                    // AddOutputParameter returns the parameter object, which lets its value be
                    // read once the command has executed.
                    var retVal = cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Checked right after execution and before any row is read. A status of
                        // -20000 is turned into a DAOException with the message "No parameters
                        // specified." instead of returning an empty list.
                        if (retVal.AsDecimal() == -20000)
                            throw new DAOException("No parameters specified.");

                        // Each row carries its own approx_total, copied into TotalRecordsCount
                        // through Convert.ToInt32, which throws FormatException on an empty value.
                        while (reader.Read())
                        {
                            PreSaleCatalog presaleCatalog = new PreSaleCatalog
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                SecurityType = reader["security_type"].ToString(),
                                CusipIssuer = reader["cusip_issuer"].ToString(),
                                DatedDate = ValueParser.ParseDate(reader["dated_date"]),
                                State = reader["state"].ToString(),
                                IssuerName = reader["issuer_name"].ToString(),
                                IssueDesc = reader["issue_desc"].ToString(),
                                PostingDateTime = ValueParser.ParseDate(reader["update_date_time"]),
                                DocumentId = reader["document_id"].ToString(),
                                TotalRecordsCount = Convert.ToInt32(reader["approx_total"].ToString())
                            };

                            preSales.Add(presaleCatalog);
                        }
                    }
                }
            }
            return preSales;
        }

        /// <summary>
        /// Verifies that a submission exists for the given submission id and principal
        /// </summary>
        /// <param name="submissionId"></param>
        /// <param name="principalTorrotoId"></param>
        /// <returns>returns a presale submission object</returns>
        public static PreSaleSubmission VerifySubmissionExistsBySubmissionIdPrincipalId(string submissionId, string principalTorrotoId)
        {
            // Looks up a submission by submission id and principal torroto id. When a row exists,
            // it returns a PreSaleSubmission with only Status filled; with no matching row it
            // returns null.
            PreSaleSubmission submission = null;

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_occurs_presale_subm_torroto";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_submission_id", ODT.varchar, submissionId);
                    cmd.AddParameter("p_principal_torroto_id", ODT.varchar, principalTorrotoId);

                    cmd.AddOutputParameter("p_return_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first row matters: one row is enough to produce a non-null
                        // result, and all other properties stay at their defaults.
                        if (reader.Read())
                        {
                            submission = new PreSaleSubmission
                            {
                                Status = reader["submission_status"].ToString()
                            };

                        }
                    }
                }
            }

            return submission;
        }

        /// <summary>
        /// Gets a subscribed/presale submission from the database and populates the presale submission object.
        /// </summary>
        /// <param name="transactionID">Transaction Id</param>
        public static PreSaleSubmission GetPreSaleSubmissionByTransactionID(string transactionID)
        {
            // Returns the first row of the submission cursor for the given transaction, or null
            // when the cursor is empty. torroto_id is placed into a new EmmaTORROTOUserData rather
            // than onto the submission itself.
            PreSaleSubmission submission = null;

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_subscr_presale_submission";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_transaction_id", ODT.varchar, transactionID);

                    cmd.AddOutputParameter("p_submission_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // UpdateDate reads .Value from ValueParser.ParseDate. If that call
                            // yields null for update_date_time, the Nullable access throws
                            // InvalidOperationException.
                            submission = new PreSaleSubmission()
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                Type = reader["submission_type"].ToString(),
                                Status = reader["submission_status"].ToString(),
                                EmmaTORROTOUserData = new EmmaTORROTOUserData()
                                {
                                    TorrotoId = reader["torroto_id"].ToString()
                                },
                                SubmittingPrincipalTorrotoId = reader["principal_torroto_id"].ToString(),
                                UpdateDate = ValueParser.ParseDate(reader["update_date_time"]).Value,
                                UpdateUser = reader["update_user"].ToString()
                            };
                        }
                    }
                }
            }

            return submission;
        }

        /// <summary>
        /// Gets a subscribed/presale issue from the database and populates the Issue object.
        /// </summary>
        /// <param name="transactionID">Transaction Id</param>
        public static PreSaleIssue GetPreSaleIssueByTransactionID(string transactionID)
        {
            // Returns only the first issue row for the transaction, or null when there is none.
            // The columns match the issue part of GetPreSaleSubmission, but here they come from a
            // separate procedure call.
            PreSaleIssue issue = null;

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_subscr_presale_issue";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_transaction_id", ODT.varchar, transactionID);

                    cmd.AddOutputParameter("p_issue_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            issue = new PreSaleIssue()
                            {
                                IssueId = reader["issue_id"].ToString(),
                                SecurityType = reader["security_type"].ToString(),
                                CusipIssuer = reader["cusip_issuer"].ToString(),
                                IssuerName = reader["issuer_name"].ToString(),
                                IssueDescription = reader["issue_desc"].ToString(),
                                DatedDate = ValueParser.ParseDate(reader["dated_date"].ToString()),
                                ClosingDate = ValueParser.ParseDate(reader["closing_date"].ToString()),
                                EffectiveDate = ValueParser.ParseDate(reader["effective_date"].ToString()),
                                DocumentDate = ValueParser.ParseDate(reader["POS_date"].ToString()),
                                PosAmount = ValueParser.ParseDouble(reader["Pos_Amount"].ToString()),
                                State = reader["state"].ToString()
                            };
                        }
                    }
                }
            }

            return issue;
        }

        /// <summary>
        /// Gets a subscribed/presale cusip from the database and populates the collection of Cusip objects.
        /// </summary>
        /// <param name="transactionID">Transaction Id</param>
        public static List<PreSaleCusip> GetPreSaleCusipByTransactionID(string transactionID)
        {
            // Returns every CUSIP row for the transaction, without the issue match and non-empty
            // filtering that GetPreSaleSubmission applies. TransactionId is not set on these
            // entries, and an empty cursor gives an empty list.
            List<PreSaleCusip> cusipList = new List<PreSaleCusip>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_subscr_presale_cusip";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_transaction_id", ODT.varchar, transactionID);

                    cmd.AddOutputParameter("p_cusip_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cusipList.Add(
                                new PreSaleCusip
                                {
                                    CusipId = reader["cusip_id"].ToString(),
                                    IssueId = reader["issue_id"].ToString(),
                                    Cusip9 = reader["cusip"].ToString(),
                                    MaturityDate = ValueParser.ParseDate(reader["maturity_date"].ToString()),
                                    MaturityAmount = ValueParser.ParseDouble(reader["maturity_amount"].ToString()),
                                    InterestRate = ValueParser.ParseDouble(reader["interest_rate"].ToString()),
                                    UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString()),
                                    UpdateUser = reader["update_user"].ToString()
                                });
                        }
                    }
                }
            }

            return cusipList;
        }

        /// <summary>
        /// Gets a subscribed/presale documents from the database and populates the colection of Document objects.
        /// </summary>
        /// <param name="transactionId">Transaction Id</param>
        public static List<Document> GetPreSaleDocumentsForSubscriptionByTransactionId(string transactionId)
        {
            // Maps document rows inline using the same columns that SetCommonDocumentProperties
            // reads. It then attaches files looked up with the requested transactionId, not the
            // transaction_id column of each row.
            var documents = new List<Document>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_subscr_presale_document";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_transaction_id", ODT.varchar, transactionId);

                    cmd.AddOutputParameter("p_document_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Each row becomes a separate Document, so duplicate document ids in the
                        // cursor produce duplicate entries.
                        while (reader.Read())
                        {
                            // DisplayOrder and OriginalDisplayOrder are both parsed from
                            // document_order, so every document starts with the two values equal.
                            var document = new Document
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                DocumentId = reader["document_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                DocType = reader["document_type"].ToString(),
                                Status = reader["document_status"].ToString(),
                                DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()),
                                OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()),
                                UserDefinedDescription = reader["document_desc"].ToString(),
                                EnterDate = ValueParser.ParseDate(reader["posting_date_time"])
                            };

                            documents.Add(document);
                        }
                    }

                    // attach files
                    foreach (var document in documents)
                    {
                        // One SubmissionFileDAO lookup per document. The loop runs after the
                        // reader has been disposed but while this method's connection is still
                        // open.
                        var files = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId, transactionId);

                        foreach (var file in files)
                        {
                            // Every attached file is flagged IsIssuerSubmitted before it is added,
                            // the same as in both MapSubmissionFiles overloads.
                            file.IsIssuerSubmitted = true;

                            document.AddSubmissionFile(file);
                        }
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// Gets transactions from the database that is on the subscription date
        /// </summary>
        /// <param name="subscriptionDate">Subscription date</param>
        public static List<SubscriptionTransactionIdentifier> GetTransactionsForDay(DateTime subscriptionDate)
        {
            // Lists one identifier per row for the given subscriptionDate, which is passed as
            // ODT.date. PostingDate is taken from update_date_time, and an empty cursor yields an
            // empty list.
            List<SubscriptionTransactionIdentifier> transactions = new List<SubscriptionTransactionIdentifier>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_get_transactions_for_date";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_subscription_date", ODT.date, subscriptionDate);

                    cmd.AddOutputParameter("p_transaction_id_list", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SubscriptionTransactionIdentifier transaction = new SubscriptionTransactionIdentifier()
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),
                                PostingDate = ValueParser.ParseDate(reader["update_date_time"])
                            };

                            transactions.Add(transaction);
                        }
                    }
                }
            }

            return transactions;
        }

        /// <summary>
        /// Gets a transaction from the database 
        /// </summary>
        /// <param name="submissionId">Submission Identifier</param>
        /// <param name="postingDate">Posting date</param>
        [ExcludeFromCodeCoverage]
        public static string GetTransactionId(string submissionId, DateTime postingDate)
        {
            // try to find the transaction without adding an offset to the posting date
            string transactionId = GetTransactionIdBySubmissionIdPostingDateTime(submissionId, postingDate);

            // The range lookup runs only when the exact-time lookup returns null. For example, a
            // posting time of 10:15:30.456 is truncated to 10:15:30.000 and searched up to
            // 10:15:31.000. The rebuilt DateTime drops the milliseconds and has Kind Unspecified.
            if (transactionId == null)
            {
                // there is a known issue with the precision of the posted date being formatted to only be in seconds not milliseconds
                // this results in a posting date without milliseconds, so this is the fix for this bug until we can get the actual issue fixed

                var beginDateTime = new DateTime(postingDate.Year, postingDate.Month, postingDate.Day, 
                                                    postingDate.Hour, postingDate.Minute, postingDate.Second);

                // The end bound is exactly one second after the truncated start; whether that end
                // is inclusive is left to the procedure.
                var endDateTime = beginDateTime.AddSeconds(1);

                // try to find the transaction while using a range of up to a second
                transactionId = GetTransactionIdByPostingDateTimeRange(submissionId, beginDateTime, endDateTime);
            }
            // Still null when neither the exact lookup nor the one-second range lookup finds a
            // row.
            return transactionId;
        }

        /// <summary>
        /// Gets a transaction from the database by submission Id and posting date range 
        /// </summary>
        /// <param name="submissionId">Submission Identifier</param>
        /// <param name="beginDateTime">Start of the posting date range</param>
        /// <param name="endDateTime">End of the posting date range</param>
        public static string GetTransactionIdByPostingDateTimeRange(string submissionId, DateTime beginDateTime, DateTime endDateTime)
        {
            // Returns the transaction_id of the first row whose posting time the procedure places
            // between the two bounds, or null when there is none. Both bounds are sent as
            // ODT.date.
            string transactionId = null;

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_ps_trans_date_range";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_submission_id", ODT.varchar, submissionId);
                    cmd.AddParameter("p_update_date_time_from", ODT.date, beginDateTime);
                    cmd.AddParameter("p_update_date_time_to", ODT.date, endDateTime);

                    cmd.AddOutputParameter("p_submission_info", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first row is read; if several transactions fall inside the
                        // range, the procedure's row order decides which one is returned.
                        if (reader.Read())
                        {
                            transactionId = reader["transaction_id"].ToString();
                        }
                    }
                }
            }

            return transactionId;
        }

        /// <summary>
        /// Gets a transaction from the database by submission Id and posting date
        /// </summary>
        /// <param name="submissionId">Submission Identifier</param>
        /// <param name="postingDate">Posting date</param>
        public static string GetTransactionIdBySubmissionIdPostingDateTime(string submissionId, DateTime postingDate)
        {
            // Returns the transaction_id of the first row for this submission and posting time, or
            // null when there is none. Unlike the range lookup, the posting time is sent as
            // ODT.timestamp rather than ODT.date.
            string transactionId = null;

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_presale_transaction";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_submission_id", ODT.varchar, submissionId);
                    cmd.AddParameter("p_update_date_time", ODT.timestamp, postingDate);

                    cmd.AddOutputParameter("p_submission_info", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            transactionId = reader["transaction_id"].ToString();
                        }
                    }
                }
            }

            return transactionId;
        }

        /// <summary>
        /// Used when the documents can come from different transactions. Each document's own
        /// TransactionId, with its DocumentId, selects its files, at the cost of one
        /// SubmissionFileDAO call per document.
        /// </summary>
        private static void MapSubmissionFiles(List<Document> documents)
        {
            for (var i = 0; i < documents.Count; i++)
            {
                // Each row's document is used directly, so documents that share a DocumentId
                // each get the files of their own transaction.
                var doc = documents[i];

                // Any files already attached to the document are not cleared here; the loaded
                // files are appended through AddSubmissionFile.
                var files = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(doc.DocumentId, doc.TransactionId);

                foreach (var file in files)
                {
                    file.IsIssuerSubmitted = true;

                    doc.AddSubmissionFile(file);
                }
            }
        }

        /// <summary>
        /// Used when all the documents belong to one transaction. The caller's transactionId is
        /// used for every lookup, whatever each document's own TransactionId holds.
        /// </summary>
        private static void MapSubmissionFiles(string transactionId, List<Document> documents)
        {
            // attach files
            foreach (var document in documents)
            {
                var files = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId, transactionId);

                foreach (var file in files)
                {
                    file.IsIssuerSubmitted = true;

                    document.AddSubmissionFile(file);
                }
            }
        }

        /// <summary>
        /// Loads the documents for one transaction through SetCommonDocumentProperties, then
        /// attaches their files using the same transactionId. File mapping is called even for an
        /// empty list, where it does nothing.
        /// </summary>
        public static List<Document> GetPreSaleDocumentsByTransactionId(string transactionId)
        {
            var documents = new List<Document>();

            using (IDbConnection cn = Database.Instance.ReadConnection)
            {
                cn.Open();

                using (IDbCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = "pkg_presale.sp_get_presale_documents";

                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);

                    #region query parameters
                    cmd.AddParameter("p_transaction_id", ODT.varchar, transactionId);
                    cmd.AddOutputParameter("p_presale_docs", ODT.refcursor);
                    cmd.AddOutputParameter("p_db_result", ODT.number);
                    #endregion  query parameters
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var document = new Document();

                            SetCommonDocumentProperties(reader, document);

                            documents.Add(document);
                        }
                    }
                }
            }

            // Runs after the connection block has closed, so the file lookups do not depend on
            // this method's connection.
            MapSubmissionFiles(transactionId, documents);

            return documents;
        }

        /// <summary>
        /// Shared row-to-document mapping for the cursor-based document queries. It takes
        /// IDataRecord so any reader positioned on a row can be passed, and it reads the same
        /// column names as the inline mapping in GetPreSaleDocumentsForSubscriptionByTransactionId.
        /// </summary>
        private static void SetCommonDocumentProperties(IDataRecord reader, Document document)
        {
            document.DocType = reader["document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.SubmissionId = reader["submission_id"].ToString();
            document.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]);
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            // document_order is parsed twice, so DisplayOrder and OriginalDisplayOrder start with
            // the same value.
            document.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.UserDefinedDescription = reader["document_desc"].ToString();
        }
    }
}
