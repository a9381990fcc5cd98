/*
 * Loads a past submission's documents, files, contacts and issues from the database by transaction
 * id. Each method runs one stored procedure on its own read connection and maps each returned row
 * into a model object. Document loading calls the file loader once per document row. Issue loading
 * adds retail order period dates inside its row loop, then per-issue NIIDS attributes in a second
 * pass. No state is kept between calls: every method opens, uses and disposes its own connection,
 * command and reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.ROP;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Utility;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// The first three loaders are static and the rest are instance methods. The class has no
    /// fields, so instances carry no state and any instance behaves the same.
    /// </summary>
    public class HistoricalSubmissionDAO : IHistoricalSubmissionDao
    {
        [ExcludeFromCodeCoverage]
        public HistoricalSubmissionDAO() { }

        /// <summary>
        /// Returns an empty list when the procedure yields no rows. Each document row triggers its
        /// own file query, so a transaction with three documents costs four procedure calls. Each
        /// file query opens a further connection while this reader is still open.
        /// </summary>
        public static List<Document> GetDocumentsByTransactionId(string transactionId)
        {
            var docs = new List<Document>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_submission_doc";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddOutputParameter("p_subm_doc_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    // The column names read below must match those in the procedure's result; a
                    // name the result lacks makes the indexer fail for the whole call. A database
                    // null read through ToString becomes an empty string.
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // DisplayOrder and OriginalDisplayOrder are both parsed from the same
                            // document_order value, so a freshly loaded document starts with the
                            // two equal.
                            var newDoc = new Document
                            {
                                DocType = reader["document_type"].ToString(),
                                Status = reader["document_status"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                EnterDate = ValueParser.ParseDate(reader["posting_date_time"]),
                                DocumentId = reader["document_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),
                                ParentDocumentId = reader["parent_document_id"].ToString(),
                                DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()),
                                OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()),
                                UserDefinedDescription = reader["document_desc"].ToString()
                            };
                            // Files are looked up with this row's document id and the caller's
                            // transaction id. A row with an empty document id gets no files and
                            // causes no query.
                            var files = GetAllFilesByDocumentIdAndTransactionId(newDoc.DocumentId, transactionId);
                            foreach (var file in files)
                            {
                                newDoc.AddSubmissionFile(file, false);
                            }
                            // Documents keep the order in which the procedure returns them;
                            // nothing here sorts them.
                            docs.Add(newDoc);
                        }
                    }
                }
            }
            return docs;
        }

        /// <summary>
        /// Returns one contact per returned row, in the procedure's order, or an empty list when
        /// there are none.
        /// </summary>
        public static List<SubmissionContact> GetSubmissionContacts(string transactionId)
        {
            var contacts = new List<SubmissionContact>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_submission_contacts";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddOutputParameter("p_contact_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The contact type text is turned into an enum value by
                            // ContactTypeMapper. Every other column is copied as its string form,
                            // so null columns arrive as empty strings.
                            contacts.Add(new SubmissionContact
                            {
                                SubmissionContactType = ContactTypeMapper.GetEnumFromStringValue(reader["contact_type"].ToString()),
                                OrganizationName = reader["organization_name"].ToString(),
                                FirstName = reader["first_name"].ToString(),
                                LastName = reader["last_name"].ToString(),
                                Title = reader["title"].ToString(),
                                Address1 = reader["address"].ToString(),
                                City = reader["city"].ToString(),
                                State = reader["state"].ToString(),
                                ZipCode = reader["postal_code"].ToString(),
                                PhoneNumber = reader["phone_number"].ToString(),
                                PhoneNumberExtension = reader["extension"].ToString(),
                                Email = reader["email_address"].ToString(),
                                TransactionId = reader["transaction_id"].ToString()
                            });
                        }
                    }
                }
            }
            return contacts;
        }

        public static List<SubmissionFile> GetAllFilesByDocumentIdAndTransactionId(string documentId, string transactionId)
        {
            List<SubmissionFile> subFileList = new List<SubmissionFile>();
            // An empty or null id on either side returns the empty list at once, without opening a
            // connection.
            if (string.IsNullOrEmpty(documentId) || string.IsNullOrEmpty(transactionId))
            {
                return subFileList;
            }

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_table_subscription.sp_get_submission_file";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_document_id", ODT.Char, documentId);
                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddOutputParameter("p_subm_file_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null file_order makes both FileOrder and OriginalDisplayOrder 1,
                            // and a null file_size leaves FileSize null. FileOrder and FileSize
                            // use int.Parse, which throws on text that is not an integer.
                            // ThumbnailExists and FullSizeExists are true only when their column
                            // holds 1: an IMAGE_T of 1 gives true, while 0 or null gives false.
                            // ReceiveDateFromIssuer is parsed from the value's string form, while
                            // PostingDate passes the raw value.
                            subFileList.Add(new SubmissionFile
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                FileId = reader["file_id"].ToString(),
                                DocumentId = reader["document_id"].ToString(),
                                FileName = reader["file_name"].ToString(),
                                FilePath = reader["file_path"].ToString(),
                                FileOrder = (reader["file_order"] != DBNull.Value)
                                    ? int.Parse(reader["file_order"].ToString())
                                    : 1,
                                OriginalDisplayOrder = (reader["file_order"] != DBNull.Value)
                                    ? (int?)ValueParser.ParseInteger(reader["file_order"].ToString())
                                    : 1,
                                FileSize = (reader["file_size"] != DBNull.Value)
                                    ? int.Parse(reader["file_size"].ToString())
                                    : (int?)null,
                                ThumbnailExists = (reader["IMAGE_T"] != DBNull.Value)
                                    ? (int.Parse(reader["IMAGE_T"].ToString()) == 1)
                                    : false,
                                FullSizeExists = reader["IMAGE_F"] != DBNull.Value
                                    ? int.Parse(reader["IMAGE_F"].ToString()) == 1
                                    : false,
                                ReceiveDateFromIssuer = ValueParser.ParseDate(reader["received_from_issuer_date"].ToString()),
                                UpdateUser = reader["update_user"].ToString(),
                                UserDefinedDescription = reader["file_desc"].ToString(),
                                Status = reader["file_status"] != DBNull.Value
                                    ? reader["file_status"].ToString()
                                    : "CURRENT", // default value to "CURRENT"
                                PostingDate = ValueParser.ParseDate(reader["file_posting_date_time"]),
                                SourceFile = reader["source_file"].ToString()
                            });
                        }
                    }
                }
            }
            return subFileList;
        }

        /// <summary>
        /// Issues load in two passes. The reader loop builds each issue and, where needed, its
        /// retail order period dates. Only after that reader and its connection are disposed does a
        /// second loop fetch NIIDS data, with one more query per issue.
        /// </summary>
        public List<Issue> GetSubmissionIssuesByTransactionId(string transactionId)
        {
            var issues = new List<Issue>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_submission.sp_get_submission_issues";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddOutputParameter("p_issue_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var issue = IssueDAO.BuildIssue(reader);
                            // Dates are fetched only when the issue has a retail order period
                            // marked as existing. They are appended to PeriodDates, after any
                            // dates BuildIssue already put there.
                            if (issue.RetailOrderPeriod != null && issue.RetailOrderPeriod.RetailOrderPeriodExists)
                            {
                                // This call runs its own query while the issue reader is still
                                // open, once per qualifying issue.
                                var dates = IssueDAO.GetRetailOrderPeriodDates(transactionId, issue.IssueId);
                                foreach (var date in dates)
                                {
                                    issue.RetailOrderPeriod.PeriodDates.Add(date);
                                }
                            }
                            // The flag is a copy taken at load time and does not follow later
                            // changes to ExpectedClosingDate.
                            issue.ClosingDateExistedOnIssue = issue.ExpectedClosingDate.HasValue;

                            issues.Add(issue);
                        }
                    }
                }
            }
            foreach(var issue in issues)
            {
                // This can set NiidsIssueData to null when the procedure returns no row for that
                // issue.
                issue.NiidsIssueData = GetIssueNiidsData(transactionId, issue.IssueId);
            }
            return issues;
        }

        /// <summary>
        /// Reads at most the first row; any further rows are ignored, and null is returned when
        /// there is none.
        /// </summary>
        public G32NiidsIssueData GetIssueNiidsData(string transactionId, string issueId)
        {
            G32NiidsIssueData niidsIssueData = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "emma.pkg_submission.sp_get_subm_issues_g32_attr";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.Char, issueId);
                    cmd.AddOutputParameter("p_issue_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // The text fields use as string, so a database null becomes null
                            // rather than the empty string ToString would give. The denomination
                            // values pass through their string form to ValueParser.ParseDouble.
                            // The three flags come from DBUtil.GetYElseNIfFieldPresent, given the
                            // reader and the column name.
                            niidsIssueData = new G32NiidsIssueData()
                            {
                                DistributionType = reader["distribution_type"] as string
                                ,
                                SaleMethod = reader["sale_method_type"] as string
                                ,
                                AdvancedRefundingMethod = reader["advanced_refunding_method"] as string
                                ,
                                MinimumDenomination = ValueParser.ParseDouble(reader["minimum_denom"].ToString())
                                ,
                                MultipleDenomination = ValueParser.ParseDouble(reader["multiple_denom"].ToString())
                                ,
                                ChangeInOriginalMinimumDenominationAllowedFlag = DBUtil.GetYElseNIfFieldPresent(reader, "change_orig_min_denom_ind")
                                ,
                                RestrictionOnNewIssueFlag = DBUtil.GetYElseNIfFieldPresent(reader, "restriction_on_issue_ind")
                                ,
                                SubjectedToObjectiveCriteria = DBUtil.GetYElseNIfFieldPresent(reader, "subjected_to_objective_ind")
                            };
                        }
                    }
                }
            }
            return niidsIssueData;
        }

        /// <summary>
        /// Lists the syndicate managers of one issue within a transaction. Each row maps to name,
        /// type and id, and null columns stay null through as string. An issue with no rows gives
        /// an empty list.
        /// </summary>
        public List<LeiEntity> GetSyndicateManagers(string transactionId, string issueId)
        {
            var syndicateManagers = new List<LeiEntity>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "emma.pkg_submission.sp_get_subm_issue_g32_org";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.Char, issueId);
                    cmd.AddOutputParameter("p_issue_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            syndicateManagers.Add(new LeiEntity
                            {
                                Name = reader["org_name"] as string
                                ,
                                Type = reader["org_type_id"] as string
                                ,
                                Id = reader["torroto_id"] as string
                            });
                        }
                    }
                }
            }
            // Sorts by name with the default string comparer, which is culture-sensitive and
            // places null names before all others. For example, names B, null and A come back as
            // null, A, B.
            return syndicateManagers.OrderBy(m => m.Name).ToList();
        }

        /// <summary>
        /// Lists the obligors of one issue the same way as the syndicate managers. Only name and id
        /// are filled; Type is left at its default.
        /// </summary>
        public List<LeiEntity> GetObligors(string transactionId, string issueId)
        {
            var obligors = new List<LeiEntity>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "emma.pkg_submission.sp_get_subm_issue_g32_obligors";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    cmd.AddParameter("p_transaction_id", ODT.Char, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.Char, issueId);
                    cmd.AddOutputParameter("p_issue_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Bit);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            obligors.Add(new LeiEntity
                            {
                                Name = reader["OBLIGOR_NAME"] as string
                                ,
                                Id = reader["OBLIGOR_LEI_ID"] as string
                            });
                        }
                    }
                }
            }
            // Uses the same name sort as the syndicate managers, with any null names first.
            return obligors.OrderBy(m => m.Name).ToList();
        }
    }
}
