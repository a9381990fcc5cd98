/*
 * Reads submission file records and continuing disclosure file data from the database through
 * stored procedures, mapping each result row onto SubmissionFile, Document and
 * ContinuingDisclosureSubmissionFileDTO objects. Every query method opens its own read connection,
 * builds a stored-procedure command with by-name binding and a ref cursor output, reads the rows,
 * and disposes everything before returning. The methods share no state except _cdAuditEnabled.
 * That flag is fixed at construction from the "CDAudit" feature switch and is consulted only when
 * building continuing disclosure DTOs. The static lookups can be called without an instance; the
 * continuing disclosure queries are instance methods because they depend on that flag.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.DataAccess.TextMappers;
using NorroRen.Business.Utility;

namespace NorroRen.Business.DataAccess.DAO
{
    public class SubmissionFileDAO : ISubmissionFileDAO
    {
        /// <summary>
        /// Fixed once at construction and never changed afterwards. When false,
        /// BuildCdSubmissionFileDtosFromReader ignores the last_submission_date and
        /// orig_posting_date columns even if the cursor returns them.
        /// </summary>
        private readonly bool _cdAuditEnabled;

        /// <summary>
        /// Builds a FeatureSetSwitch and delegates to the injecting constructor, so the "CDAudit"
        /// setting is read exactly once per DAO instance.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SubmissionFileDAO() : this(new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// The switch is queried only here, so a later change to the feature setting does not
        /// affect an instance that already exists. A null switch throws when IsEnabled is called.
        /// </summary>
        public SubmissionFileDAO(IFeatureSetSwitch featureSwitch)
        {
            _cdAuditEnabled = featureSwitch.IsEnabled("CDAudit");
        }

        /// <summary>
        /// Every cursor row overwrites both doc and submissionType, so the last row returned wins.
        /// If there are no rows, the method returns null and submissionType stays null. The stored
        /// procedure's p_db_result output is bound but never read. FileOrder and
        /// OriginalDisplayOrder both come from file_order and default to 1 on DBNull, but FileOrder
        /// uses int.Parse, which throws on a non-integer value.
        /// </summary>
        public static SubmissionFile GetFilesByFileId(string fileId, out string submissionType)
        {
            SubmissionFile doc = null;
            submissionType = null;
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_subscription.sp_request_document_by_file_id";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_file_id", ODT.VARCHAR, fileId);
                    command.AddOutputParameter("p_file_info", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    // The rows read here come from the p_file_info ref cursor, because the column
                    // names below match that cursor's fields rather than a plain result set.
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            doc = new SubmissionFile
                            {
                                FileId = reader["file_id"].ToString(),
                                FileName = reader["file_name"].ToString(),
                                FilePath = reader["file_path"].ToString(),
                                FileOrder = (reader["file_order"] != System.DBNull.Value) ? int.Parse(reader["file_order"].ToString()) : 1,
                                OriginalDisplayOrder = (reader["file_order"] != System.DBNull.Value)
                                    ? ValueParser.ParseInteger(reader["file_order"].ToString())
                                    : 1,
                                FileType = reader["file_type"].ToString(),
                                PostingDate = ValueParser.ParseDate(reader["file_posting_date_time"]),
                                Status = reader["file_status"].ToString()
                            };
                            // Assigned inside the same loop iteration as doc, so the returned file
                            // and the submission type always come from the same row.
                            submissionType = reader["submission_type"].ToString();
                        }
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Fills only FileId, FileName and FilePath, leaving every other SubmissionFile property at
        /// its default. It returns null when no row matches, and when several rows match the last
        /// one wins.
        /// </summary>
        public static SubmissionFile GetFilesByFileId_NoJoin(string fileId)
        {
            SubmissionFile doc = null;
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_subscription.sp_request_file_id_information";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_file_id", ODT.VARCHAR, fileId);
                    command.AddOutputParameter("p_file_info", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            doc = new SubmissionFile();
                            doc.FileId = reader["file_id"].ToString();
                            doc.FileName = reader["file_name"].ToString();
                            doc.FilePath = reader["file_path"].ToString();
                        }
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Differs from GetFilesByFileId in its fallback: when no row is returned, submissionType
        /// is string.Empty rather than null, and doc is still null. Callers that test the type for
        /// null will see different results from the two methods.
        /// </summary>
        public static SubmissionFile GetFilesByFileId_WithSubmissionType(string fileId, out string submissionType)
        {
            SubmissionFile doc = null;
            submissionType = string.Empty;
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_subscription.sp_get_doc_info_by_file_id";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_file_id", ODT.VARCHAR, fileId);
                    command.AddOutputParameter("p_file_info", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            doc = new SubmissionFile
                            {
                                FileId = reader["file_id"].ToString(),
                                FileName = reader["file_name"].ToString(),
                                FilePath = reader["file_path"].ToString()
                            };
                            submissionType = reader["submission_type"].ToString();
                        }
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Only the first cursor row is examined; any further rows are ignored.
        /// </summary>
        public static DateTime? GetLatestTransactionDateForFileId(string fileId)
        {
            DateTime? date = null;

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_subscription.sp_get_latest_transaction_date";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_file_id", ODT.VARCHAR, fileId);
                    command.AddOutputParameter("p_latest_trans_date", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // The result stays null in two cases: no row comes back, or the row holds
                        // DBNull in latest_transaction_date. A non-null value goes through
                        // Convert.ToDateTime, which throws if it cannot be converted.
                        if (reader.Read())
                        {
                            if (reader["latest_transaction_date"] != System.DBNull.Value)
                            {
                                date = Convert.ToDateTime(reader["latest_transaction_date"]);
                            }
                        }
                    }
                }
            }
            return date;
        }

        /// <summary>
        /// Either identifier being null or empty short-circuits to an empty list without opening a
        /// connection. Callers therefore get an empty list, never null, for missing input.
        /// </summary>
        public static List<SubmissionFile> GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(string documentId, string transactionId)
        {
            List<SubmissionFile> docs = new List<SubmissionFile>();
            if (string.IsNullOrEmpty(documentId) || string.IsNullOrEmpty(transactionId))
            {
                return docs;
            }

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_submission.sp_get_document_files";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_document_id", ODT.VARCHAR, documentId);
                    command.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    command.AddOutputParameter("p_document_files", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Column ordinals are resolved once and then reused for every row, which
                        // avoids a by-name lookup per field per row. The zero starting values are
                        // placeholders that are overwritten on the first row before any read. The
                        // issuer voluntary flag starts at -1 as a marker meaning the cursor has no
                        // such column.
                        int transactionIdOrdinal = 0,
                            fileIdOrdinal = 0,
                            documentIdOrdinal = 0,
                            fileNameOrdinal = 0,
                            filePathOrdinal = 0,
                            fileOrderOrdinal = 0,
                            fileTypeOrdinal = 0,
                            displayOrderOrdinal = 0,
                            fileSizeOrdinal = 0,
                            fileThumbnailOrdinal = 0,
                            fileFullSizeOrdinal = 0,
                            receiveDateOrdinal = 0,
                            updateUserOrdinal = 0,
                            descriptionOrdinal = 0,
                            statusOrdinal = 0,
                            postingDateOrdinal = 0,
                            effectiveDateOrdinal = 0,
                            originalPostingDateOrdinal = 0,
                            sourceFileOrdinal = 0,
                            issuerVoluntaryFlagOrdinal = -1;

                        // The ordinals can only be looked up once a row is available, so the first
                        // Read triggers the lookup. If the cursor is empty, none of this runs and
                        // the list stays empty.
                        var firstRecord = true;
                        while (reader.Read())
                        {
                            // We only want to do the field search once
                            if (firstRecord)
                            {
                                firstRecord = false;
                                transactionIdOrdinal = reader.GetOrdinal("transaction_id");
                                fileIdOrdinal = reader.GetOrdinal("file_id");
                                documentIdOrdinal = reader.GetOrdinal("document_id");
                                fileNameOrdinal = reader.GetOrdinal("file_name");
                                filePathOrdinal = reader.GetOrdinal("file_path");
                                fileOrderOrdinal = reader.GetOrdinal("file_order");
                                fileTypeOrdinal = reader.GetOrdinal("file_type");
                                // Both display order and file order point at file_order, so
                                // FileOrder and OriginalDisplayOrder always hold the same source
                                // value, parsed by int.Parse and ValueParser.ParseInteger
                                // respectively.
                                displayOrderOrdinal = reader.GetOrdinal("file_order");
                                fileSizeOrdinal = reader.GetOrdinal("file_size");
                                // IMAGE_T and IMAGE_F are integer flags. Below, only a value of
                                // exactly 1 marks the image as present; DBNull or any other
                                // integer gives false.
                                fileThumbnailOrdinal = reader.GetOrdinal("IMAGE_T");
                                fileFullSizeOrdinal = reader.GetOrdinal("IMAGE_F");
                                receiveDateOrdinal = reader.GetOrdinal("received_from_issuer_date");
                                effectiveDateOrdinal = reader.GetOrdinal("effective_date");
                                updateUserOrdinal = reader.GetOrdinal("update_user");
                                descriptionOrdinal = reader.GetOrdinal("file_desc");
                                statusOrdinal = reader.GetOrdinal("file_status");
                                postingDateOrdinal = reader.GetOrdinal("file_posting_date_time");
                                // Posting date and original posting date share one column, so both
                                // properties get the same parsed value for every file returned
                                // here.
                                originalPostingDateOrdinal = reader.GetOrdinal("file_posting_date_time");
                                sourceFileOrdinal = reader.GetOrdinal("source_file");

                                // The presence check runs once per result set. If the column is
                                // absent the ordinal stays -1, and IsIssuerSubmitted is then left
                                // at its default for every row.
                                if (reader.ReaderContainsFieldName("issuer_voluntary_flag"))
                                {
                                    issuerVoluntaryFlagOrdinal = reader.GetOrdinal("issuer_voluntary_flag");
                                }
                            }

                             // Raw values are fetched once into locals so each can be tested
                             // against DBNull and then parsed without reading the column a second
                             // time.
                             var fileOrder = reader[fileOrderOrdinal];
                             var displayOrder = reader[displayOrderOrdinal];
                             // FileSize becomes null for DBNull instead of a default number, so
                             // callers can tell a missing size apart from zero.
                             var fileSize = reader[fileSizeOrdinal];
                             var thumbnailOrder = reader[fileThumbnailOrdinal];
                             var fullsizeOrder = reader[fileFullSizeOrdinal];
                             // A null status is reported as "CURRENT". A row with no status is
                             // therefore indistinguishable from one explicitly marked current.
                             var fileStatus = reader[statusOrdinal];
                             var doc = new SubmissionFile
                             {
                                 TransactionId = reader[transactionIdOrdinal].ToString(),
                                 FileId = reader[fileIdOrdinal].ToString(),
                                 DocumentId = reader[documentIdOrdinal].ToString(),
                                 FileName = reader[fileNameOrdinal].ToString(),
                                 FilePath = reader[filePathOrdinal].ToString(),
                                 FileOrder = fileOrder != System.DBNull.Value ? int.Parse(fileOrder.ToString()) : 1,
                                 FileType = reader[fileTypeOrdinal].ToString(),
                                 OriginalDisplayOrder = displayOrder != System.DBNull.Value
                                     ? ValueParser.ParseInteger(displayOrder.ToString())
                                     : 1,
                                 FileSize = fileSize != System.DBNull.Value
                                     ? (int?)int.Parse(fileSize.ToString())
                                     : null,
                                 ThumbnailExists = thumbnailOrder != System.DBNull.Value ? int.Parse(thumbnailOrder.ToString()) == 1 : false,
                                 FullSizeExists = fullsizeOrder != System.DBNull.Value ? int.Parse(fullsizeOrder.ToString()) == 1 : false,
                                 ReceiveDateFromIssuer = ValueParser.ParseDate(reader[receiveDateOrdinal].ToString()),
                                 EffectiveDate = ValueParser.ParseDate(reader[effectiveDateOrdinal].ToString()),
                                 UpdateUser = reader[updateUserOrdinal].ToString(),
                                 UserDefinedDescription = reader[descriptionOrdinal].ToString(),
                                 Status = fileStatus != System.DBNull.Value ? fileStatus.ToString() : "CURRENT",
                                 PostingDate = ValueParser.ParseDate(reader[postingDateOrdinal]),
                                 OriginalPostingDate = ValueParser.ParseDate(reader[originalPostingDateOrdinal]),
                                 SourceFile = reader[sourceFileOrdinal].ToString()
                             };

                            // Only taken when the cursor actually supplied issuer_voluntary_flag;
                            // see the -1 sentinel above.
                            if (issuerVoluntaryFlagOrdinal >= 0)
                            {
                                // Uses an ordinal, case-sensitive comparison, so only "Y" sets the
                                // flag. "y", "N" and an empty string from DBNull all give false.
                                doc.IsIssuerSubmitted = reader[issuerVoluntaryFlagOrdinal].ToString().Equals("Y");
                            }

                            docs.Add(doc);
                        }
                    }
                }
            }
            return docs;
        }

        /// <summary>
        /// Returns an empty list for a null or empty issue id without touching the database. Unlike
        /// the other list queries, it binds no p_db_result output parameter. It also resolves every
        /// column by name on each row instead of caching ordinals, and it leaves EffectiveDate
        /// unset. It does not read _cdAuditEnabled even though it is an instance method.
        /// </summary>
        public List<SubmissionFile> GetAll529FilesByIssueId(string issueId)
        {
            List<SubmissionFile> docs = new List<SubmissionFile>();
            if (string.IsNullOrEmpty(issueId))
            {
                return docs;
            }
            
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_submission.sp_get_doc_files_by_issue";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_issue_id", ODT.VARCHAR, issueId);
                    command.AddOutputParameter("p_document_files", ODT.REFCURSOR);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                                // fileOrder and displayOrder read the same file_order column, so
                                // the two order properties of each file come from one value.
                                var fileOrder = reader["file_order"];
                                var displayOrder = reader["file_order"];
                                var fileSize = reader["file_size"];
                                var thumbnailOrder = reader["image_t"];
                                var fullsizeOrder = reader["image_f"];
                                var fileStatus = reader["file_status"];

                                 var doc = new SubmissionFile
                                 {
                                     TransactionId = reader["transaction_id"].ToString(),
                                     FileId = reader["file_id"].ToString(),
                                     DocumentId = reader["document_id"].ToString(),
                                     FileName = reader["file_name"].ToString(),
                                     FilePath = reader["file_path"].ToString(),
                                     FileOrder = fileOrder != System.DBNull.Value ? int.Parse(fileOrder.ToString()) : 1,
                                     FileType = reader["file_type"].ToString(),
                                     OriginalDisplayOrder = displayOrder != System.DBNull.Value
                                         ? ValueParser.ParseInteger(displayOrder.ToString())
                                         : 1,
                                     FileSize = fileSize != System.DBNull.Value
                                         ? (int?)int.Parse(fileSize.ToString())
                                         : null,
                                     ThumbnailExists = thumbnailOrder != System.DBNull.Value ? int.Parse(thumbnailOrder.ToString()) == 1 : false,
                                     FullSizeExists = fullsizeOrder != System.DBNull.Value ? int.Parse(fullsizeOrder.ToString()) == 1 : false,
                                     ReceiveDateFromIssuer = ValueParser.ParseDate(reader["received_from_issuer_date"].ToString()),
                                     UpdateUser = reader["update_user"].ToString(),
                                     UserDefinedDescription = reader["file_desc"].ToString(),
                                     Status = fileStatus != System.DBNull.Value ? fileStatus.ToString() : "CURRENT",
                                     PostingDate = ValueParser.ParseDate(reader["file_posting_date_time"]),
                                     OriginalPostingDate = ValueParser.ParseDate(reader["file_posting_date_time"]),
                                     SourceFile = reader["source_file"].ToString()
                                 };
                                // The column check is repeated for every row here, rather than
                                // once as in
                                // GetCurrentAndArchivedFilesByDocumentIdAndTransactionId. The
                                // outcome is the same: the flag is set only when the column
                                // exists, and only "Y" makes it true.
                                if (reader.ReaderContainsFieldName("issuer_voluntary_flag"))
                                {
                                    doc.IsIssuerSubmitted = reader["issuer_voluntary_flag"].ToString().Equals("Y");
                                }

                            docs.Add(doc);
                        }
                    }
                }
            }

            return docs;
        }

        /// <summary>
        /// Builds a smaller record than GetCurrentAndArchivedFilesByDocumentIdAndTransactionId,
        /// leaving EffectiveDate, OriginalPostingDate and IsIssuerSubmitted unset. It uses a
        /// different procedure and looks columns up by name on each row. Null or empty input yields
        /// an empty list and no database call.
        /// </summary>
        public static List<SubmissionFile> GetAllFilesByDocumentIdAndTransactionId(string documentId, string transactionId)
        {
            var docs = new List<SubmissionFile>();
            if (string.IsNullOrEmpty(documentId) || string.IsNullOrEmpty(transactionId))
            {
                return docs;
            }

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_submission.sp_get_all_document_files";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_document_id", ODT.VARCHAR, documentId);
                    command.AddParameter("p_transaction_id", ODT.VARCHAR, transactionId);
                    command.AddOutputParameter("p_document_files", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            docs.Add(new SubmissionFile
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                FileId = reader["file_id"].ToString(),
                                DocumentId = reader["document_id"].ToString(),
                                FileName = reader["file_name"].ToString(),
                                FilePath = reader["file_path"].ToString(),
                                FileOrder = (reader["file_order"] != System.DBNull.Value) ? int.Parse(reader["file_order"].ToString()) : 1,
                                OriginalDisplayOrder = (reader["file_order"] != System.DBNull.Value) ? ValueParser.ParseInteger(reader["file_order"].ToString()) : 1,
                                FileSize = (reader["file_size"] != System.DBNull.Value) ? (int?)int.Parse(reader["file_size"].ToString()) : null,
                                ThumbnailExists = (reader["IMAGE_T"] != System.DBNull.Value) ? int.Parse(reader["IMAGE_T"].ToString()) == 1 : false,
                                FullSizeExists = (reader["IMAGE_F"] != System.DBNull.Value) ? int.Parse(reader["IMAGE_F"].ToString()) == 1 : false,
                                ReceiveDateFromIssuer = ValueParser.ParseDate(reader["received_from_issuer_date"].ToString()),
                                UpdateUser = reader["update_user"].ToString(),
                                UserDefinedDescription = reader["file_desc"].ToString(),
                                Status = (reader["file_status"] != System.DBNull.Value) ? reader["file_status"].ToString() : "CURRENT",
                                PostingDate = ValueParser.ParseDate(reader["file_posting_date_time"]),
                                SourceFile = reader["source_file"].ToString()
                            });
                        }
                    }
                }
            }

            return docs;
        }

        /// <summary>
        /// Get documents by CUSIP and convert to continuing disclosure submission file DTOs.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByCusip(string cusip)
        {
            // docs is a scratch list that BuildCdSubmissionFileDtosFromReader uses to group files
            // under shared Document objects. Only the DTO list leaves this method.
            var docs = new List<Document>();
            var cdDocs = new List<ContinuingDisclosureSubmissionFileDTO>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_cusip.sp_get_cusip_cd_doc_categories";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    // The cusip is passed through as given, with no empty check. Unlike the
                    // file-id queries, a null or empty value still reaches the procedure.
                    command.AddParameter("p_cusip", ODT.VARCHAR, cusip);
                    command.AddOutputParameter("p_document_list", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        BuildCdSubmissionFileDtosFromReader(reader, docs, cdDocs);
                    }
                }
            }
            return cdDocs;
        }

        /// <summary>
        /// Copies document-level columns from the current row and takes EnterDate from the caller's
        /// postingDate. That date is either file_posting_date_time or orig_posting_date, depending
        /// on the audit flag. It runs only when a document id is first seen, so later rows for the
        /// same document never update these properties. DisplayOrder goes through
        /// ValueParser.ParseInteger rather than int.Parse.
        /// </summary>
        private static void SetDocumentProperties(IDataRecord reader, Document document, DateTime? postingDate)
        {
            document.SubmissionId = reader["submission_id"].ToString();
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            document.DocType = reader["document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.EnterDate = postingDate;
            document.ParentDocumentId = reader["parent_document_id"].ToString();
            document.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.UserDefinedDescription = reader["document_desc"].ToString();
        }

        /// <summary>
        /// Get documents by issue id or issue hash and convert to continuing disclosure submission file DTOs.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByIssue(string issueIdOrHashId)
        {
            // Decides which argument slot receives the input, so exactly one of the two-argument
            // overload's parameters is non-null. For example, a value recognised as a hash is sent
            // as hashId with issueId null.
            return CustomComparer.IsIssueHashId(issueIdOrHashId)
                ? GetCDSubmissionFileDTOsByIssue(null, issueIdOrHashId)
                : GetCDSubmissionFileDTOsByIssue(issueIdOrHashId, null);
        }

        /// <summary>
        /// Pure pass-through to GetCDSubmissionFileDTOsByIssue(string), so both names resolve the
        /// hash-versus-id choice the same way.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOListByIssue(string issueIdOrHashId)
        {
            return GetCDSubmissionFileDTOsByIssue(issueIdOrHashId);
        }

        /// <summary>
        /// Same flow as the cusip query, but it calls a procedure keyed only by issue id and does
        /// no hash detection, so the caller must supply a real issue id.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByNonCusipIssue(string issueId)
        {
            var docs = new List<Document>();
            var cdDocs = new List<ContinuingDisclosureSubmissionFileDTO>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_issue_cd_docs_nocusip";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_issue_id", ODT.VARCHAR, issueId);
                    command.AddOutputParameter("p_document_list", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        BuildCdSubmissionFileDtosFromReader(reader, docs, cdDocs);
                    }
                }
            }
            return cdDocs;
        }

        /// <summary>
        /// Both parameters are bound on every call, so the procedure receives a null for whichever
        /// identifier is absent. This overload itself does not check that at least one is supplied.
        /// </summary>
        public List<ContinuingDisclosureSubmissionFileDTO> GetCDSubmissionFileDTOsByIssue(string issueId, string hashId)
        {
            var docs = new List<Document>();
            var cdDocs = new List<ContinuingDisclosureSubmissionFileDTO>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_issue.sp_get_issue_cd_doc_categories";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_issue_hash", ODT.VARCHAR, hashId);
                    command.AddParameter("p_issue_id", ODT.VARCHAR, issueId);
                    command.AddOutputParameter("p_document_list", ODT.REFCURSOR);
                    command.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        BuildCdSubmissionFileDtosFromReader(reader, docs, cdDocs);
                    }
                }
            }
            return cdDocs;
        }

        /// <summary>
        /// Turns each cursor row into one DTO and groups the rows' files under shared Document
        /// objects held in the caller's list. The list must start empty for the grouping to reflect
        /// only this result set. Rows are processed in cursor order, and the DTO order matches the
        /// row order.
        /// </summary>
        private void BuildCdSubmissionFileDtosFromReader(IDataReader reader, List<Document> documents, ICollection<ContinuingDisclosureSubmissionFileDTO> cdFileDtos)
        {
            // The column checks happen once before the loop and are both gated by the feature
            // switch. With the switch off, neither column is read even when present. With it on
            // but the column missing, the matching field is skipped instead of throwing.
            var includeAudit = _cdAuditEnabled && reader.ReaderContainsFieldName("last_submission_date");
            var includeOrgPostDate = _cdAuditEnabled && reader.ReaderContainsFieldName("orig_posting_date");

            while (reader.Read())
            {
                var cdDto = new ContinuingDisclosureSubmissionFileDTO();
                // The `as DateTime?` cast gives null for DBNull or for any value that is not
                // already a DateTime; it performs no conversion.
                var postingDate = reader["file_posting_date_time"] as DateTime?;

                if (includeOrgPostDate)
                {
                    // When original posting dates are enabled, this replaces the file posting date
                    // entirely, even with null. For example, a row with file_posting_date_time set
                    // and orig_posting_date null ends up with postingDate null for the document,
                    // the file and the DTO.
                    postingDate = reader["orig_posting_date"] as DateTime?;
                    cdDto.OriginalPostingDate = postingDate;
                }

                Document doc;

                // The empty-list branch and the not-found branch do the same thing. The split only
                // skips the search when nothing has been collected yet.
                if (documents.Count == 0)
                {
                    doc = new Document();
                    SetDocumentProperties(reader, doc, postingDate);
                    documents.Add(doc);
                }
                else
                {
                    // A linear search by document id string, so n rows cost O(n²) comparisons in
                    // the worst case. The first row seen for a document decides that Document's
                    // properties, including its EnterDate.
                    var matchingDocument = documents.FirstOrDefault(d => d.DocumentId == reader["document_id"].ToString());

                    if (matchingDocument != null)
                    {
                        doc = matchingDocument;
                    }
                    else
                    {
                        doc = new Document();
                        SetDocumentProperties(reader, doc, postingDate);
                        documents.Add(doc);
                    }
                }

                // The file is built from the possibly substituted postingDate and linked to the
                // shared Document. Unlike the other mappers in this class, FileSize goes through
                // ValueParser.ParseInteger, and the description is taken from document_desc rather
                // than file_desc. SortMethod is fixed to Original for every file built here.
                var file = new SubmissionFile(postingDate)
                {
                    Parent = doc,
                    DocumentId = reader["document_id"].ToString(),
                    TransactionId = reader["transaction_id"].ToString(),
                    FileId = reader["file_id"].ToString(),
                    FileName = reader["file_name"].ToString(),
                    FilePath = reader["file_path"].ToString(),
                    FileSize = ValueParser.ParseInteger(reader["file_size"].ToString()),
                    FileOrder = (reader["file_order"] != System.DBNull.Value) ? int.Parse(reader["file_order"].ToString()) : 1,
                    OriginalDisplayOrder = (reader["file_order"] != System.DBNull.Value)
                        ? ValueParser.ParseInteger(reader["file_order"].ToString())
                        : 1,
                    FileType = reader["file_type"].ToString(),
                    UpdateUser = reader["update_user"].ToString(),
                    UpdateDate = ValueParser.ParseDate(reader["update_date"]),
                    ThumbnailExists = (reader["image_t"] != System.DBNull.Value) ? int.Parse(reader["image_t"].ToString()) == 1 : false,
                    FullSizeExists = (reader["image_f"] != System.DBNull.Value) ? int.Parse(reader["image_f"].ToString()) == 1 : false,
                    Status = (reader["file_status"] != System.DBNull.Value) ? reader["file_status"].ToString() : "CURRENT",
                    ReceiveDateFromIssuer = ValueParser.ParseDate(reader["received_from_issuer_date"].ToString()),
                    UserDefinedDescription = reader["document_desc"].ToString(),
                    SortMethod = DocumentFileSortMethod.Original
                };

                // The file is handed to the shared document here. The DTO below still references
                // this same file object whatever AddUniqueSubmissionFile decides.
                doc.AddUniqueSubmissionFile(file, false);

                // PeriodType stays null when period_desc is DBNull, so the text mapper is called
                // only with real text. The date columns go through ToString first, so a DBNull
                // arrives at ValueParser.ParseDate as an empty string.
                var disclosureData = new ContinuingDisclosureData
                {
                    PeriodType = reader["period_desc"] != System.DBNull.Value
                        ? ContinuingDisclosureTextMapper.MapDatabaseTextToPeriodType(reader["period_desc"].ToString())
                        : (ContinuingDisclosurePeriodType?)null,
                    AsOfDate = ValueParser.ParseDate(reader["PERIOD_AS_OF_DATE"].ToString()),
                    BeginDate = ValueParser.ParseDate(reader["PERIOD_FROM_DATE"].ToString()),
                    EndDate = ValueParser.ParseDate(reader["PERIOD_TO_DATE"].ToString()),
                    DatedDate = ValueParser.ParseDate(reader["DOCUMENT_DATED_DATE"].ToString()),
                    OtherText = reader["OTHER_DESC"].ToString(),
                    DisclosureSubType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureSubType(reader["DISCLOSURE_CATEGORY"].ToString()),
                    DisclosureSubTypeShortText = reader["disclosure_category_short"].ToString(),
                    CategoryActiveToDate = ValueParser.ParseDate(reader["active_to_date"].ToString())
                };

                cdDto.DisclosureData = disclosureData;
                // The disclosure type is mapped from the raw column text on every row, so two
                // files of one document can carry different types when their rows differ.
                cdDto.DisclosureType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureType(reader["continuing_disclosure_type"].ToString());
                cdDto.SubmissionFile = file;
                // Convert.ToString turns DBNull into an empty string, so TorrotoId is never null
                // here.
                cdDto.TorrotoId = Convert.ToString(reader["user_torroto_id"]);

                if (includeAudit)
                {
                    // Set only when the audit columns are enabled and present. A DBNull or
                    // non-DateTime value still yields null, because of the `as` cast.
                    cdDto.LastModifiedDate = reader["last_submission_date"] as DateTime?;
                }

                // One DTO is added per cursor row. For example, a document with three files
                // produces three DTOs whose files all point to the same Document parent.
                cdFileDtos.Add(cdDto);
            }
        }
    }
}
