/*
 * Loads short documents and their submission files through stored procedures in the pkg_short
 * package, and maps each row onto Document and SubmissionFile objects. There are two read paths.
 * By transaction id, documents come from one procedure, and each document's files then come from a
 * separate call per document. By CUSIP9 plus instrument type, a single cursor yields one row per
 * document-file pair, and those rows are folded into documents by DocumentId. Each query opens its
 * own read connection and closes it when its using block ends, and the two private helpers hold
 * the column-to-property mapping for the CUSIP path.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Holds no fields, so every call builds its own connection and its own result list, and no
    /// state is shared between calls.
    /// </summary>
    public class ShortDocumentDAO : IShortDocumentDAO
    {
        // READ
        public List<Document> GetDocumentsByTransactionId(string transactionId)
        {
            var documents = new List<Document>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_short.sp_get_short_document";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_transaction_id", ODT.Text, transactionId);
                    command.AddOutputParameter("p_short_docs", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Varchar2);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // DisplayOrder and OriginalDisplayOrder both start from
                            // document_order, so a row with document_order 4 gives 4 for both, the
                            // same mapping SetDocumentProperties uses on the CUSIP path.
                            Document document = new Document()
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                DocumentId = reader["document_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                DocType = reader["short_document_type"].ToString(),
                                Status = reader["document_status"].ToString(),
                                EnterDate = Emma.Config.ValueParser.ParseDate(reader["posting_date_time"]),
                                DisplayOrder = Emma.Config.ValueParser.ParseInteger(reader["document_order"].ToString()),
                                OriginalDisplayOrder = Emma.Config.ValueParser.ParseInteger(reader["document_order"].ToString()),
                                UserDefinedDescription = reader["document_desc"].ToString(),
                            };

                            documents.Add(document);
                        }

                    }
                }
            }
            // Runs only after the reader and connection above are disposed, so one connection is
            // open at a time; each document costs one further procedure call, so five documents
            // mean six calls in total.
            foreach (Document document in documents)
            {
                List<SubmissionFile> currentAndArchivedFiles = GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId, transactionId);
                foreach (SubmissionFile file in currentAndArchivedFiles)
                {
                    document.AddSubmissionFile(file, false);
                }
            }
            return documents;
        }

        /// <summary>
        /// Static, so it needs no instance; it returns an empty list without touching the database
        /// when either id is null or empty, and otherwise one SubmissionFile per row returned.
        /// </summary>
        public static List<SubmissionFile> GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(string documentId, string transactionId)
        {
            List<SubmissionFile> submissionFiles = new List<SubmissionFile>();


            if (!string.IsNullOrEmpty(documentId) && !string.IsNullOrEmpty(transactionId))
            {
                using (var connection = Database.Instance.ReadConnection)
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = "pkg_short.sp_get_short_document_files";
                        command.CommandType = System.Data.CommandType.StoredProcedure;
                        command.BindByName(true);

                        command.AddParameter("p_document_id", ODT.Text, documentId);
                        command.AddParameter("p_transaction_id", ODT.Text, transactionId);

                        command.AddOutputParameter("p_document_files", ODT.RefCursor);
                        command.AddOutputParameter("p_db_result", ODT.Varchar2);

                        using (var reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Null columns get defaults: file_order gives 1 for both orders,
                                // file_size stays null, missing image flags give false and a
                                // missing file_status gives "CURRENT". A non-null flag counts only
                                // when it parses to 1, so 0 or 2 both give false. FileOrder uses
                                // int.Parse, which throws on non-numeric text, while
                                // OriginalDisplayOrder reads the same column through
                                // ValueParser.ParseInteger.
                                submissionFiles.Add(new SubmissionFile
                                {
                                    TransactionId = reader["transaction_id"].ToString(),
                                    FileId = reader["file_id"].ToString(),
                                    DocumentId = reader["document_id"].ToString(),
                                    FileName = reader["file_name"].ToString(),
                                    FilePath = reader["file_path"].ToString(),
                                    FileOrder = reader["file_order"] != DBNull.Value ? int.Parse(reader["file_order"].ToString()) : 1,
                                    FileType = reader["file_type"].ToString(),
                                    OriginalDisplayOrder = reader["file_order"] != DBNull.Value ? Emma.Config.ValueParser.ParseInteger(reader["file_order"].ToString()) : 1,
                                    FileSize = reader["file_size"] != DBNull.Value ? int.Parse(reader["file_size"].ToString()) : (int?)null,
                                    ThumbnailExists = reader["IMAGE_T"] != DBNull.Value ? int.Parse(reader["IMAGE_T"].ToString()) == 1 : false,
                                    FullSizeExists = reader["IMAGE_F"] != DBNull.Value ? int.Parse(reader["IMAGE_F"].ToString()) == 1 : false,
                                    ReceiveDateFromIssuer = Emma.Config.ValueParser.ParseDate(reader["received_from_issuer_date"].ToString()),
                                    UpdateUser = reader["update_user"].ToString(),  
                                    UserDefinedDescription = reader["file_desc"].ToString(),
                                    Status = reader["file_status"] != DBNull.Value ? reader["file_status"].ToString() : "CURRENT",
                                    PostingDate = Emma.Config.ValueParser.ParseDate(reader["file_posting_date_time"]),
                                    OriginalPostingDate = Emma.Config.ValueParser.ParseDate(reader["original_posting_date_time"]),
                                    SourceFile = reader["source_file"].ToString()
                                }); 
                            }
                        }
                    }
                }
            }
            return submissionFiles;
        }


        /// <summary>
        /// Reads one row per document-file pair for the given CUSIP9 and instrument type, and
        /// groups the files under their documents, keeping the documents in the order their first
        /// row appears.
        /// </summary>
        public List<Document> GetShortDocumentsByCusip9(string cusip9, string instrumentType)
        {
            List<Document> submissions = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_short.sp_get_short_docs_by_cusip";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName(true);

                    command.AddParameter("p_cusip9", ODT.Text, cusip9);
                    command.AddParameter("p_short_instrument_type", ODT.Text, instrumentType);
                    command.AddOutputParameter("p_document_list", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.Varchar2);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Document document = new Document();

                            SetDocumentProperties(reader, document);

                            // A document id seen before reuses the earlier Document, so the
                            // document properties just read from this row are dropped and only its
                            // file is kept. Example: rows (D1,F1), (D1,F2), (D2,F3) give two
                            // documents, with D1 holding F1 and F2. The search is linear over the
                            // documents collected so far.
                            Document existingDocument = submissions.Find(d => d.DocumentId == document.DocumentId);
                            if (existingDocument == null)
                            {
                                submissions.Add(document);
                            }
                            else
                            {
                                document = existingDocument;
                            }

                            // The posting date goes in through the constructor here, while the
                            // transaction path sets PostingDate as a property.
                            SubmissionFile file = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));

                            // The file takes its DocumentId and TransactionId from the document
                            // object, which after the lookup above is the first Document seen with
                            // this id.
                            SetCommonSubmissionFileProperties(reader, document, file);

                            // Every file on this path is set to sort by receive date from issuer
                            // ascending; the transaction path does not assign SortMethod.
                            file.SortMethod = DocumentFileSortMethod.ReceiveDateFromIssuerAscending;

                            document.AddSubmissionFile(file, false);
                        }
                    }
                }
            }
            return submissions;
        }

        /// <summary>
        /// Used by the CUSIP path; maps the same document columns as the initializer in
        /// GetDocumentsByTransactionId, including document_order feeding both display orders.
        /// </summary>
        private static void SetDocumentProperties(System.Data.IDataRecord reader, Document document) 
        {
            // Document properties
            document.SubmissionId = reader["submission_id"].ToString();
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            document.DocType = reader["short_document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.EnterDate = Emma.Config.ValueParser.ParseDate(reader["posting_date_time"]);
            document.DisplayOrder = Emma.Config.ValueParser.ParseInteger(reader["document_order"].ToString());
            document.OriginalDisplayOrder = Emma.Config.ValueParser.ParseInteger(reader["document_order"].ToString());
            document.UserDefinedDescription = reader["document_desc"].ToString();
        }

        /// <summary>
        /// Fills the file properties read on the CUSIP path except the posting date, which the
        /// caller passes to the constructor, and the sort method, which the caller sets afterwards.
        /// </summary>
        private static void SetCommonSubmissionFileProperties(System.Data.IDataRecord reader, Document document, SubmissionFile submissionFile)
        {
            submissionFile.DocumentId = document.DocumentId;
            submissionFile.TransactionId = document.TransactionId;
            submissionFile.FileId = reader["file_id"].ToString();
            submissionFile.FileName = reader["file_name"].ToString();
            submissionFile.FilePath = reader["file_path"].ToString();
            // Unlike the transaction path, file_size has no null check here: a null column reaches
            // ValueParser.ParseInteger as an empty string, since DBNull converts to an empty
            // string.
            submissionFile.FileSize = ValueParser.ParseInteger(reader["file_size"].ToString());
            // A null file_order gives 1 for both FileOrder and OriginalDisplayOrder, and a value
            // such as 3 gives 3 for both.
            submissionFile.FileOrder = reader["file_order"] != DBNull.Value ? int.Parse(reader["file_order"].ToString()) : 1;
            submissionFile.OriginalDisplayOrder = reader["file_order"] != DBNull.Value ? int.Parse(reader["file_order"].ToString()) : 1;
            submissionFile.FileType = reader["file_type"].ToString();
            submissionFile.UpdateUser = reader["update_user"].ToString();
            // UpdateDate is filled only on this path; the transaction path reads update_user but
            // not update_date.
            submissionFile.UpdateDate = ValueParser.ParseDate(reader["update_date"]);
            submissionFile.ThumbnailExists = reader["image_t"] != DBNull.Value ? int.Parse(reader["image_t"].ToString()) == 1 : false;
            submissionFile.FullSizeExists = reader["image_f"] != DBNull.Value ? int.Parse(reader["image_f"].ToString()) == 1 : false;
            // As on the transaction path, the image flags are true only for a stored 1, and a null
            // file_status becomes "CURRENT".
            submissionFile.Status = reader["file_status"] != DBNull.Value ? reader["file_status"].ToString() : "CURRENT";
            submissionFile.ReceiveDateFromIssuer = Emma.Config.ValueParser.ParseDate(reader["received_from_issuer_date"].ToString());
            submissionFile.UserDefinedDescription = reader["file_desc"].ToString();
        }
    }
}
