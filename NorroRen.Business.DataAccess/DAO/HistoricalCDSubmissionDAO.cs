/*
 * Reads continuing disclosure submission records from stored procedures in the
 * pkg_table_subscription package, each lookup keyed by a transaction id or, for the daily list, a
 * submission date. Every public method opens its own read connection and runs one stored
 * procedure. It reads the rows of a ref cursor output parameter through a data reader and maps the
 * columns onto model objects. No state is shared between calls, so the methods can be called in
 * any order. Single-record lookups return null when the cursor is empty, and list lookups return
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.TextMappers;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Holds only static methods and no fields, so nothing has to be created or set up before a
    /// call.
    /// </summary>
    public class HistoricalCDSubmissionDAO
    {
        /// <summary>
        /// Returns a Continuing Disclosure (CD) submission by searching on the transaction table by transaction id.
        /// </summary>
        public static ContinuingDisclosureSubmission GetSubmissionByTransactionId(string transactionId)
        {
            // Stays null unless the cursor yields a row, so callers must treat null as "no
            // submission for this transaction".
            ContinuingDisclosureSubmission submission = null;

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                // The connection is opened explicitly before the command is created, and the using
                // blocks dispose the reader, the command and the connection in reverse order even
                // when mapping throws.
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_table_subscription.sp_get_cd_submission";
                    command.CommandType = CommandType.StoredProcedure;
                    // Parameters are added by name, so each name string must match the procedure's
                    // parameter name rather than its position.
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.Varchar, transactionId);
                    // The ref cursor output is what ExecuteReader iterates. The p_db_result output
                    // is registered but its value is never read in this method.
                    command.AddOutputParameter("p_cd_submission_info", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Int32);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is mapped; any further rows the cursor returns are
                        // ignored.
                        if (reader.Read())
                        {
                            // Null text columns become empty strings through DBNull.ToString().
                            // The flag is true only for an exact, case-sensitive "Y". A null
                            // workflow path defaults to "KNOWCUSIP9", and a null disclosure type
                            // becomes ContinuingDisclosureType.None. UpdateDate reads .Value, so a
                            // row whose update_date_time does not parse throws
                            // InvalidOperationException instead of returning a submission.
                            submission = new ContinuingDisclosureSubmission()
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),
                                Type = reader["submission_type"].ToString(),
                                Status = reader["submission_status"].ToString(),
                                DisclosureType = (reader["continuing_disclosure_type"] == DBNull.Value
                                ? ContinuingDisclosureType.None
                                : ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureType(reader["continuing_disclosure_type"].ToString())),
                                SubmittingPrincipalTorrotoId = reader["principal_torroto_id"].ToString(),
                                UpdateDate = ValueParser.ParseDate(reader["update_date_time"]).Value,
                                AssociatedSecurityType = reader["cd_associated_security_type"].ToString(),
                                CommercialPaperAcknowledgment = reader["cp_message_override_flag"].ToString().Equals("Y"),
                                Cusip9WorkflowPath = reader["cusip9_workflow_path"] != DBNull.Value ? reader["cusip9_workflow_path"].ToString() : "KNOWCUSIP9",                                    
                            };
                        }
                    }
                }
            }
            return submission;
        }

        /// <summary>
        /// Returns the disclosure data from the TableSubscription for the specified transaction
        /// </summary>
        /// <param name="transactionId">transaction id of which we want list of document details</param>
        /// <returns>list of disclosure data associated with the specified tranaction</returns>
        public static List<ContinuingDisclosureData> GetContinuingDisclosureData(string transactionId)
        {
            // Starts empty and is returned as is when the cursor has no rows, so callers never
            // receive null.
            List<ContinuingDisclosureData> disclosureDataList = new List<ContinuingDisclosureData>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_table_subscription.sp_get_disclosure_category";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.Varchar, transactionId);
                    command.AddOutputParameter("p_cd_category_info", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Each cursor row becomes one ContinuingDisclosureData entry, in the order
                        // the procedure returns them.
                        while (reader.Read())
                        {
                            // Only PeriodType checks for DBNull and stays null. The date columns
                            // are converted with ToString() first, so a database null reaches
                            // ValueParser.ParseDate as an empty string. DISCLOSURE_CATEGORY is
                            // passed to the mapper even when it is empty.
                            ContinuingDisclosureData currentDisclosureData = new ContinuingDisclosureData()
                            {
                                PeriodType = (reader["period_desc"] == DBNull.Value
                                ? (ContinuingDisclosurePeriodType?)null
                                : ContinuingDisclosureTextMapper.MapDatabaseTextToPeriodType(reader["period_desc"].ToString())),
                                AsOfDate = ValueParser.ParseDate(reader["PERIOD_AS_OF_DATE"].ToString()),
                                BeginDate = ValueParser.ParseDate(reader["PERIOD_FROM_DATE"].ToString()),
                                EndDate = ValueParser.ParseDate(reader["PERIOD_TO_DATE"].ToString()),
                                DatedDate = ValueParser.ParseDate(reader["DOCUMENT_DATED_DATE"].ToString()),
                                VoluntaryDisclosureFlag = reader["VOLUNTARY_SUBMISSION_FLAG"].ToString().Equals("Y"),
                                OtherText = reader["OTHER_DESC"].ToString(),
                                DisclosureSubType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureSubType(reader["DISCLOSURE_CATEGORY"].ToString()),
                                DisclosureSubTypeText = reader["DISCLOSURE_CATEGORY_TEXT"].ToString(),
                                DisclosureSubTypeShortText = reader["DISCLOSURE_CATEGORY_SHORT"].ToString(),
                                CategoryActiveToDate = ValueParser.ParseDate(reader["ACTIVE_TO_DATE"].ToString())
                            };

                            // No de-duplication is done, so repeated category rows appear as
                            // repeated entries.
                            disclosureDataList.Add(currentDisclosureData);
                        }
                    }
                }
            }

            return disclosureDataList;
        }

        /// <summary>
        /// Returns the continuing disclosure subcategories from the TableSubscription for the specified transaction
        /// </summary>       
        public static List<CdSubcategory> GetCdSubcategories(string transactionId)
        {
            // Returned empty rather than null when the transaction has no subcategory rows.
            List<CdSubcategory> subcategories = new List<CdSubcategory>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_table_subscription.sp_get_disclosure_subcat";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.Varchar, transactionId);
                    // Unlike the other lookups, this procedure is given no p_db_result output, so
                    // only the cursor parameter is registered.
                    command.AddOutputParameter("p_data", ODT.RefCursor);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row pairs a category code with one subcategory code. A category
                            // with several subcategories therefore appears in several entries, and
                            // null codes become empty strings.
                            var subcategory = new CdSubcategory
                            {
                                DisclosureCategoryCode = reader["disclosure_category_code"].ToString(),
                                SubcategoryCode = reader["subcategory_code"].ToString()
                            };

                            subcategories.Add(subcategory);                                
                        }
                    }
                }
            }
            
            return subcategories;
        }

        /// <summary>
        /// Returns the submitter's contact information for the specified submission.
        /// </summary>
        /// <param name="transactionId">The transaction id.</param>
        public static EmmaTORROTOUserData GetSubmitterContactRecordFromTransactionTable(string transactionId)
        {
            // Stays null when no contact row exists for the transaction, and only the first row is
            // used.
            EmmaTORROTOUserData submitterContactInformation = null;

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_table_subscription.sp_get_contact_detail";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.Varchar, transactionId);
                    command.AddOutputParameter("p_contact_detail", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Int32);
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            submitterContactInformation = new EmmaTORROTOUserData();
                            submitterContactInformation.Organization = new EmmaUserOrganization() { Name = reader["user_organization_name"].ToString() };
                            submitterContactInformation.UserName = new UserName { UserFirstName = reader["user_first_name"].ToString(), UserLastName = reader["user_last_name"].ToString() };
                            submitterContactInformation.Address = new Address { Address1 = reader["user_address1"].ToString(), Address2 = reader["user_address2"].ToString(), City = reader["user_city"].ToString(), State = reader["user_state"].ToString(), ZipCode = reader["user_postal_code"].ToString() };
                            // Phone is always set to a new object, so callers get a non-null Phone
                            // even when none of its parts are filled in.
                            submitterContactInformation.Phone = new Phone();
                               
                            string phone = reader["user_phone"].ToString();
                            // Only dashes are stripped. For example, "555-123-4567" becomes
                            // "5551234567", which is ten characters long and is split below.
                            // "(555) 123-4567" becomes "(555) 1234567", thirteen characters, which
                            // is left unsplit.
                            phone = phone.Replace("-", string.Empty);
                            // Any length other than ten, including an empty string from a null
                            // column, leaves every phone part unset, the extension included.
                            if (phone.Length == 10)
                            {
                                // Splits the ten characters 3/3/4. For "5551234567" this gives
                                // area code "555", prefix "123" and suffix "4567".
                                submitterContactInformation.Phone.PhoneAreaCode = phone.Substring(0, 3);
                                submitterContactInformation.Phone.PhonePrefix = phone.Substring(3, 3);
                                submitterContactInformation.Phone.PhoneSuffix = phone.Substring(6, 4);
                                submitterContactInformation.Phone.PhoneExtension = reader["user_extension"].ToString();
                            }
                            submitterContactInformation.EmailAddress = reader["user_email_address"].ToString();
                            // Convert.ToString turns a DBNull id into an empty string rather than
                            // throwing.
                            submitterContactInformation.TorrotoId = Convert.ToString(reader["user_torroto_id"]);
                        }
                    }
                }
            }

            return submitterContactInformation;
        }

        /// <summary>
        /// Retrieves all Cusips attached to a Continuing Disclosure submission based on the specified transaction id.
        /// </summary>
        public static List<Security> GetContinuingDisclosureCusipsByTransactionId(string transactionId)
        {
            // Empty when the submission has no CUSIPs, and never null.
            List<Security> cusips = new List<Security>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_table_subscription.sp_get_cd_cusips_by_trans_id";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_transaction_id", ODT.Varchar, transactionId);
                    command.AddOutputParameter("p_cusip_list", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Both maturity dates are parsed from their text form, so a database
                            // null reaches the parser as an empty string.
                            DateTime? maturityDateFromKbs = ValueParser.ParseDate(reader["maturity_date_kbs"].ToString());
                            DateTime? maturityDateFromCsb = ValueParser.ParseDate(reader["maturity_date_csb"].ToString());

                            // The kbs maturity date wins whenever it parses. The csb date is used
                            // only when the kbs date is null, and MaturityDate stays null if both
                            // are null.
                            Security newSecurity = new Security()
                            {
                                Cusip9 = reader["cusip"].ToString(),
                                Cusip6 = reader["cusip_issuer"].ToString(),
                                MaturityDate = maturityDateFromKbs == null ? maturityDateFromCsb : maturityDateFromKbs
                            };
                            cusips.Add(newSecurity);
                        }
                    }
                }
            }

            return cusips;
        }

        /// <summary>
        /// Retrieves the transactions submitted for a given day.
        /// </summary>
        /// <param name="dateToRetrieve">Date of which we want transactions for.</param>
        /// <param name="excludeABS"> True by default.</param>
        public static List<string> GetTransactionsForDay(DateTime dateToRetrieve, bool excludeABS = true)
        {
            // The flag only chooses which stored procedure runs. Both are called with the same
            // parameters and read through TransactionsForDay.
            if (excludeABS)
            {
                return TransactionsForDay(dateToRetrieve, "pkg_table_subscription.sp_get_cd_transactions");
            }
            return TransactionsForDay(dateToRetrieve, "pkg_table_subscription.sp_get_cd_transactions_v1");
        }

        /// <summary>
        /// Shared by both branches of GetTransactionsForDay, with the procedure name as the only
        /// thing that varies between them.
        /// </summary>
        private static List<string> TransactionsForDay(DateTime dateToRetrieve, string procName)
        {
            List<string> transactionList = new List<string>();
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = procName;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    // The full DateTime is bound as a Date parameter, so how any time-of-day part
                    // is treated depends on that parameter type and on the procedure.
                    command.AddParameter("p_submission_date", ODT.Date, dateToRetrieve);
                    command.AddOutputParameter("p_transaction_list", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Collects one transaction id per row, as text, keeping the cursor's order
                        // and any duplicates.
                        while (reader.Read())
                        {
                            transactionList.Add(reader["TRANSACTION_ID"].ToString());
                        }
                    }
                }
            }

            // An empty list means the procedure returned no transactions for that date.
            return transactionList;
        }
    }
}
