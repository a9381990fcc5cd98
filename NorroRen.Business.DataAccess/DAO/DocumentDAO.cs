/*
 * Loads disclosure documents for issues, CUSIPs, transactions and 529 plans by calling stored
 * procedures over a read connection and mapping the returned cursor rows into Document objects
 * with their SubmissionFile versions. Every public method opens and disposes its own connection
 * and command, and binds its inputs plus a cursor output and a p_db_result output. Documents are
 * then built in one of three ways: by DocumentDAOHelper.ReadDocuments, by the row-grouping
 * ProcessDocumentReader with a per-row callback, or by an inline loop. Many methods then call
 * SubmissionFileDAO once per document to attach current and archived files, and each filters or
 * sorts them in its own way. The class holds no fields, so calls share no state beyond the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    using log4net;

    /// <summary>
    /// Has no fields, so an instance carries no state and the methods can be called in any order.
    /// Three public methods are static and can be used without an instance.
    /// </summary>
    public class DocumentDAO : IDocumentDAO
    {
        /// <summary>
        /// Returns the active documents for an issue and transaction. Each consecutive run of rows
        /// with the same document_id becomes one Document. Each row adds a single file built from
        /// the row's own columns rather than from a separate SubmissionFileDAO query. An empty
        /// cursor gives an empty list.
        /// </summary>
        public List<Document> GetActiveCusip9DocumentsByIssueIdAndTransactionId(string issueId,
            string transactionId)
        {
            // The connection is disposed when the method returns, including through the return
            // inside the nested using. ProcessDocumentReader has already read every row by then,
            // so the returned documents are fully built before the connection closes.
            using (var c = Database.Instance.ReadConnection)
            {
                // Opened before the command runs, because ExecuteReader inside
                // ProcessDocumentReader needs an open connection.
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "pkg_issue.sp_get_issue_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    // This method does no null or empty check on issueId or transactionId before
                    // binding them.
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR, transactionId);
                    // The procedure's rows come back through this cursor output, and the reader in
                    // ProcessDocumentReader iterates them.
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    // Every row is accepted, and each row becomes one submission file of its
                    // document via ProcessDocumentReader.
                    var documents = ProcessDocumentReader(cmd, reader => true, AddSubmissionFileToDocument);
                    return documents;
                }
            }
        }
    

    /// <summary>
    /// Builds one submission file from the current row, using file_posting_date_time as its posting
    /// date, and adds it through AddUniqueSubmissionFile. Callers that go through this path are the
    /// ones using the unique add instead of AddSubmissionFile.
    /// </summary>
    private static void AddSubmissionFileToDocument(IDataRecord reader, Document document)
        {
            // The posting date is read from file_posting_date_time on the same row that described
            // the document, so each cursor row carries both document and file columns.
            var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
            // Copies the shared file fields from the row. cdAuditEnabled is false here, as it is
            // in every call of SetCommonSubmissionFileProperties in this class.
            DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile, cdAuditEnabled: false);
            // Passes false as the second argument, as every AddSubmissionFile call in this class
            // does.
            document.AddUniqueSubmissionFile(submissionFile, false);
        }

        /// <summary>
        ///  Returns the list of archived OS and POS documents by Issue ID
        /// </summary>
        /// <param name="issueId"></param>
        public List<Document> GetArchivedOSDocumentsByIssueIDAndTransactionID(string issueId, string transactionId)
        {
            // ReadDocuments fills resultList in place; if the cursor returns no rows, the list
            // stays empty and is not null.
            var resultList = new List<Document>();

            // Uses the same connection and command pattern as the active lookup, but the rows are
            // handed whole to ReadDocuments instead of being grouped by ProcessDocumentReader.
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    // Takes the same issue and transaction inputs as sp_get_issue_docs but calls
                    // the archive procedure.
                    cmd.CommandText = "pkg_issue.sp_get_issue_archive_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // ReadDocuments adds to the caller's list. The reader is disposed right
                        // after this call, so all reading has to finish inside it.
                        DocumentDAOHelper.ReadDocuments(reader, resultList);
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        ///  Returns the list of archived OS and POS documents by ARD attached to it (Issue Id, Transaction Id)
        /// </summary>
        /// <param name="issueId"></param>
        public List<Document> GetArchivedARDDocumentsByIssueIDAndTransactionID(string issueId, string transactionId)
        {
            // Starts empty and stays empty if the cursor yields no rows, so the result is never
            // null.
            var resultList = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    // Archived ARD documents come from this procedure. Apart from the procedure
                    // name, the method matches GetArchivedOSDocumentsByIssueIDAndTransactionID.
                    cmd.CommandText = "pkg_issue.sp_get_issue_archive_ard_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        DocumentDAOHelper.ReadDocuments(reader, resultList);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        ///  Returns the list of ARD documents by Issue ID
        /// </summary>
        /// <param name="issueId"></param>
        public List<Document> GetARDDocumentsByIssueIDAndTransactionID(string issueId, string transactionId)
        {
            // Starts empty, so a cursor with no rows returns an empty list rather than null.
            var resultList = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    // Reads active ARD documents. Files are not taken from these rows but are
                    // fetched per document inside the loop.
                    cmd.CommandText = "pkg_issue.sp_get_issue_ard_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // One Document per cursor row. Unlike ProcessDocumentReader, rows with the
                        // same document_id are not merged, so a repeated id yields two separate
                        // Document objects.
                        while (reader.Read())
                        {
                            // Each row builds a fresh Document and, before moving to the next row,
                            // runs one SubmissionFileDAO query while this reader is still open. N
                            // rows therefore mean N extra database calls during the read.
                            Document document = new Document();
                            // The file query below is keyed on document.DocumentId and
                            // document.TransactionId. Nothing else sets them on this new Document,
                            // so this call has to run first.
                            DocumentDAOHelper.SetCommonDocumentProperties(reader, document);
                            //adding submission files           
                            List<SubmissionFile> docsSubFiles =
                            SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId, document.TransactionId);
                            // Adds every file version returned, current and archived alike, with
                            // no status filter.
                            foreach (SubmissionFile f in docsSubFiles)
                            {
                                document.AddSubmissionFile(f, false);
                            }
                            // Appended in cursor order once its files are attached. The list is
                            // not re-sorted afterwards.
                            resultList.Add(document);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns the continuing disclosure documents for a CUSIP. Consecutive rows are grouped by
        /// document_id and only CDD rows are kept. Each kept row adds one file built from its own
        /// columns.
        /// </summary>
        public List<Document> GetActiveCDDocumentsByCusip(string cusip)
        {
            using (var c = Database.Instance.ReadConnection)
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "pkg_cusip.sp_get_cusip_cd_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_cusip", ODT.VARCHAR, cusip);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    // Only rows whose document_type is exactly "CDD" are kept. The comparison is
                    // ordinal and case-sensitive, and a DBNull type becomes an empty string, so
                    // those rows are dropped.
                    var documents = ProcessDocumentReader(cmd, IsContinuingDisclosureDocument, (reader, document) =>
                    {
                        var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));

                        DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile,
                            cdAuditEnabled: false);
                        // Both the document and each file are set to date ordering here, unlike
                        // GetDocumentsByCusip, which sets only the file to version-number
                        // ordering.
                        document.SortMethod = DocumentFileSortMethod.DOCUMENT_ORDER_DATE;
                        submissionFile.SortMethod = DocumentFileSortMethod.DOCUMENT_ORDER_DATE;
                        // Uses AddSubmissionFile rather than the AddUniqueSubmissionFile of the
                        // shared callback, and is called only after both sort methods are set.
                        document.AddSubmissionFile(submissionFile, false);
                    }, cusip, saveRelation: true);

                    // May be empty when no row has document_type CDD, even if the cursor returned
                    // rows.
                    return documents;
                }
            }
        }
        /// <summary>
        /// Filter for ProcessDocumentReader. The "CDD" literal must match the document_type values
        /// the cusip procedure returns.
        /// </summary>
        private static bool IsContinuingDisclosureDocument(IDataRecord reader)
        {
            // Reads document_type straight from the row before any Document is built, so the
            // filter works on raw columns and the column must be present in the cursor.
            return reader["document_type"].ToString() == "CDD";
        }

        /// <summary>
        /// Groups consecutive reader rows into documents. A new Document is started only when
        /// document_id differs from the previous accepted row, so rows for one document must arrive
        /// together; if they are interleaved (A, B, A), A shows up twice in the result. Each
        /// accepted row adds one submission file to the current document.
        /// </summary>
        private static List<Document> ProcessDocumentReader(IDbCommand cmd, Func<IDataRecord, bool> shouldProcess, Action<IDataRecord, Document> addSubmissionFileToDocument, string cusip = null, bool saveRelation = false)
        {
            // Only rows accepted by shouldProcess contribute. With no rows, or no accepted rows,
            // the list is returned empty.
            var documents = new List<Document>();
            // The reader is disposed before returning, so each callback must finish its use of the
            // current row inside the loop.
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Skipped rows never start or extend a document, so a filtered-out row between
                    // two rows of the same document does not split it.
                    if (!shouldProcess(reader))
                    {
                        continue;
                    }

                    Document document;
                    // The first accepted row always starts a document, because there is no
                    // previous one to compare with.
                    if (documents.Count == 0)
                    {
                        document = new Document();
                        // cusip and saveRelation are forwarded only when a document is created.
                        // Rows that extend an existing document do not call SetDocumentProperties
                        // again, so later rows cannot change document-level fields.
                        DocumentDAOHelper.SetDocumentProperties(reader, document, cusip, saveRelation);
                        documents.Add(document);
                    }
                    else if (documents[documents.Count - 1].DocumentId == reader["document_id"].ToString())
                    {
                        // Only the last document is compared, which is why grouping depends on
                        // consecutive rows. Example: rows A, A, B give two documents, A with two
                        // files and B with one.
                        document = documents[documents.Count - 1];
                    }
                    else
                    {
                        document = new Document();
                        DocumentDAOHelper.SetDocumentProperties(reader, document, cusip, saveRelation);
                        documents.Add(document);
                    }
                    // Runs for both new and existing documents, so a document read from N rows
                    // gets N submission files from the callback.
                    addSubmissionFileToDocument(reader, document);
                }
            }
            // Documents keep the order in which their first accepted row appeared.
            return documents;
        }

        /// <summary>
        /// Returns archived continuing disclosure documents for an issue. An issue hash is passed
        /// alongside the issue and transaction ids, and the mapping is left to ReadDocuments.
        /// </summary>
        public List<Document> GetArchivedCDDocumentsByIssue(string issueHashId, string issueId,
           string transactionId)
        {
            var resultList = new List<Document>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_issue.sp_get_issue_archive_cd_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    // p_issue_hash is the only input here that the other issue-level procedures in
                    // this class do not take.
                    DbExt.AddParameter(cmd, "p_issue_hash", ODT.VARCHAR, issueHashId);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR, transactionId);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        DocumentDAOHelper.ReadDocuments(reader, resultList);
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns active OS documents for an issue that has no CUSIP, in two phases. The cursor
        /// first builds bare documents, and then each document's files are loaded and filtered.
        /// </summary>
        public List<Document> GetActiveOSNonCusipIssueDocuments(string issueId)
        {
            var resultList = new List<Document>();

            // Declared outside the loop but assigned a new Document on every row, so each list
            // entry is a separate object.
            Document document;
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_issue.sp_get_issue_docs_nocusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);

                    // This reader only builds documents. No file query runs while it is open.
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            document = new Document();
                            DocumentDAOHelper.SetCommonDocumentProperties(reader, document);
                            resultList.Add(document);
                        }
                    }
                }
            }

            // Files are loaded after the reader is disposed. Each document then costs one extra
            // query, so a result of N documents makes N+1 database calls.
            foreach (var currentDocument in resultList)
            {
                // Keyed on each document's own DocumentId and TransactionId, as set by
                // SetCommonDocumentProperties.
                var submissionFiles =
                    SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(
                        currentDocument.DocumentId, currentDocument.TransactionId);
                foreach (var submissionFile in submissionFiles)
                {
                    // Only files whose Status is exactly "CURRENT" are kept; archived versions
                    // returned by the same call are discarded.
                    if (submissionFile.Status == "CURRENT")
                    {
                        // A document whose files are all archived ends up with zero submission
                        // files but still stays in the result.
                        currentDocument.AddSubmissionFile(submissionFile, false);
                    }
                }
            }
            // Cursor order is kept, and neither documents nor files are re-sorted.
            return resultList;
        }

        /// <summary>
        /// Static, so it can be called without a DocumentDAO instance. It returns an issue's
        /// archived non-CUSIP documents through ReadDocuments.
        /// </summary>
        public static List<Document> GetArchivedNonCusipDocumentsByIssueId(string issueId)
        {
            var resultList = new List<Document>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_issue.sp_get_archive_noncusip_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    // This procedure's cursor output is named p_document_info rather than
                    // p_document_list. The name follows the procedure, not the other methods here.
                    DbExt.AddOutputParameter(cmd, "p_document_info", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        DocumentDAOHelper.ReadDocuments(reader, resultList);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns an issue's primary 529 plan documents, de-duplicated by document_id. Each
        /// carries all its current and archived file versions, and the newest document comes first.
        /// </summary>
        public List<Document> GetPrimaryDocumentsFor529PlanByIssueId(string issueId)
        {
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    // This is the same procedure that GetPrimaryDocsFor529 calls. The two methods
                    // differ only in what they do with the rows afterwards.
                    cmd.CommandText = "pkg_529_plan.sp_get_primary_document";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    // The cursor output is named p_submission_list, as in the other pkg_529_plan
                    // calls for primary and supplemental documents.
                    DbExt.AddOutputParameter(cmd, "p_submission_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Every row is mapped, including repeats. Duplicates are removed only
                            // after the reader and connection close.
                            var document = DocumentDAOHelper.GetPlan529Document(reader);
                            documents.Add(document);
                        }
                    }
                }
            }

            // Removes repeated document_id rows and keeps the first occurrence in cursor order.
            // The All() scan is quadratic, so 100 rows means up to about 5,000 comparisons.
            var uniqueDocuments = new List<Document>();
            documents.ForEach(i =>
            {
                // Example: ids X, Y, X give [X, Y]. The second X row is dropped even if its other
                // fields differ from the first.
                if (uniqueDocuments.All(d => d.DocumentId != i.DocumentId))
                {
                    uniqueDocuments.Add(i);
                }
            });

            // Files are loaded only for the unique documents, so duplicate rows cause no extra
            // file queries.
            foreach (var document in uniqueDocuments)
            {
                var files = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId,
                    document.TransactionId);
                // Files are added newest posting date first, so AddSubmissionFile receives them in
                // descending date order.
                var sortedFiles = files.OrderByDescending(f => f.PostingDate).ToList();
                foreach (var file in sortedFiles)
                {
                    document.AddSubmissionFile(file, assignFileOrder: false);
                }
            }

            // Documents are ordered by EnterDate, newest first. This ordering ignores the cursor
            // order used during de-duplication.
            return uniqueDocuments.OrderByDescending(x => x.EnterDate).ToList();
        }

        /// <summary>
        /// Returns the primary 529 documents as bare Document objects. They are de-duplicated while
        /// being read and get no files and no sorting.
        /// </summary>
        public List<Document> GetPrimaryDocsFor529(string issueId)
        {
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_529_plan.sp_get_primary_document";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_submission_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var doc = DocumentDAOHelper.GetPlan529Document(reader);
                            // The same first-wins de-duplication as
                            // GetPrimaryDocumentsFor529PlanByIssueId, but no submission files are
                            // attached and the cursor order is kept.
                            if (!documents.Exists(d => d.DocumentId == doc.DocumentId))
                            {
                                documents.Add(doc);
                            }
                        }
                    }
                }
            }

            // Order is the cursor order of each id's first row.
            return documents;
        }

        /// <summary>
        /// Returns supplemental 529 documents, keeping the first row for each document_id. Every
        /// file version is attached newest first, and documents are ordered by EnterDate, newest
        /// first.
        /// </summary>
        public List<Document> GetSupplementalDocumentsBy529Plan(string issueId)
        {
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_529_plan.sp_get_supplemental_documents";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_submission_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Read as a string first, so the lookup can run without mapping rows
                            // that will be discarded.
                            var documentId = reader["document_id"].ToString();
                            // Only the first row for each document_id builds a Document; later
                            // rows with that id are read and ignored.
                            var document = DocumentDAOHelper.DocumentExists(documentId, documents);

                            // A null result from DocumentExists means this id has not been seen
                            // yet, so only then is the row mapped.
                            if (document == null)
                            {
                                document = DocumentDAOHelper.GetPlan529Document(reader);
                                documents.Add(document);
                            }
                        }
                    }
                }
            }

            // File loading runs after the reader and connection are disposed, with one query per
            // unique document.
            foreach (var document in documents)
            {
                var docVersions =
                    SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId,
                        document.TransactionId);
                // Newest posting date first. Files with equal dates keep the order the query
                // returned, because OrderByDescending is a stable sort.
                var sortedVersions = docVersions.OrderByDescending(f => f.PostingDate).ToList();
                foreach (var version in sortedVersions)
                {
                    document.AddSubmissionFile(version, assignFileOrder: false);
                }
            }

            // EnterDate comes from GetPlan529Document. Documents with equal EnterDate keep their
            // first-seen cursor order, since this sort is also stable.
            return documents.OrderByDescending(x => x.EnterDate).ToList();
        }

        /// <summary>
        /// Returns supplemental 529 documents de-duplicated on read, without files.
        /// </summary>
        public List<Document> GetSupplementalDocsFor529(string issueId)
        {
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_529_plan.sp_get_supplemental_documents";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_submission_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Maps every row before the duplicate check, so repeated ids still pay
                            // for mapping. GetSupplementalDocumentsBy529Plan checks the id first.
                            var doc = DocumentDAOHelper.GetPlan529Document(reader);
                            // Exists scans the whole list for each row, and the first occurrence
                            // wins.
                            if (!documents.Exists(d => d.DocumentId == doc.DocumentId))
                            {
                                documents.Add(doc);
                            }
                        }
                    }
                }
            }

            // Unlike GetSupplementalDocumentsBy529Plan, this attaches no submission files; only
            // the EnterDate ordering is shared.
            return documents.OrderByDescending(x => x.EnterDate).ToList();
        }

        /// <summary>
        /// Returns an issue's archived 529 documents. Each cursor row is mapped inline, every file
        /// that is not REMOVED is attached, and rows are not de-duplicated.
        /// </summary>
        public List<Document> GetArchived529MSFDocumentsByIssueId(string issueId)
        {
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    // Calls the pkg_529_plan archive procedure. The V2 method below reads the same
                    // columns from a different package.
                    cmd.CommandText = "pkg_529_plan.sp_get_archive_529_mfs_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_document_info", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // DisplayOrder and OriginalDisplayOrder are both parsed from
                            // document_order, so they start equal, and EnterDate comes from
                            // posting_date_time. The mapping is inline, so this column list must
                            // be edited if the procedure's columns change.
                            var document = new Document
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

                            // One file query per row, run while this reader is still open.
                            var docsSubFiles =
                                SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(
                                    document.DocumentId, document.TransactionId);
                            // Files with Status "REMOVED" are excluded; every other status,
                            // including archived, is attached.
                            foreach (var f in docsSubFiles.Where(f => f.Status != "REMOVED"))
                            {
                                document.AddSubmissionFile(f, assignFileOrder: false);
                            }

                            // Added even when every one of its files was REMOVED and none were
                            // attached.
                            documents.Add(document);
                        }
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// Same mapping and file filtering as GetArchived529MSFDocumentsByIssueId, but it reads
        /// from the pkg_mfs_plan procedure.
        /// </summary>
        public List<Document> GetArchived529MSFDocumentsByIssueIdV2(string issueId)
        {
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    // The procedure name carries the emma schema prefix, unlike the plain pkg_
                    // names used elsewhere in this class except in GetArchiveDocsFor529.
                    cmd.CommandText = "emma.pkg_mfs_plan.sp_get_archive_mfs_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_document_info", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // This mapping block is a separate copy of the one in
                            // GetArchived529MSFDocumentsByIssueId, so a column change needs both
                            // edited.
                            var document = new Document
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

                            var docsSubFiles =
                                SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(
                                    document.DocumentId, document.TransactionId);
                            foreach (var f in docsSubFiles.Where(f => f.Status != "REMOVED"))
                            {
                                document.AddSubmissionFile(f, assignFileOrder: false);
                            }

                            documents.Add(document);
                        }
                    }
                }
            }

            return documents;
        }

        /// <summary>
        /// Reads the same procedure as GetArchived529MSFDocumentsByIssueIdV2 but returns documents
        /// without submission files.
        /// </summary>
        public List<Document> GetArchiveDocsFor529(string issueId)
        {
            // No file queries run, so the whole result comes from one database call.
            var documents = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "emma.pkg_mfs_plan.sp_get_archive_mfs_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_document_info", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Maps the same fields as the V2 method, listed in a different order,
                            // which has no effect on the result.
                            var document = new Document()
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                DocumentId = reader["document_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),
                                EnterDate = ValueParser.ParseDate(reader["posting_date_time"]),
                                DocType = reader["document_type"].ToString(),
                                Status = reader["document_status"].ToString(),
                                ParentDocumentId = reader["parent_document_id"].ToString(),
                                DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()),
                                OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()),
                                UserDefinedDescription = reader["document_desc"].ToString()
                            };
                            documents.Add(document);
                        }
                    }
                }
            }

            // Cursor order is kept, and rows are not de-duplicated.
            return documents;
        }

        /// <summary>
        /// Static. Returns every document of a transaction with all its current and archived file
        /// versions, one Document per cursor row.
        /// </summary>
        public static List<Document> GetDocumentsByTransactionId(string transactionId)
        {
            var resultList = new List<Document>();

            using (var c = Database.Instance.ReadConnection)
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "pkg_submission.sp_get_submission_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_transaction_id", ODT.VARCHAR, transactionId);
                    // The cursor output is named p_submission_docs for this procedure.
                    DbExt.AddOutputParameter(cmd, "p_submission_docs", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var document = new Document();
                            // After this call, the file query below uses the document's DocumentId
                            // but the method's transactionId argument rather than
                            // document.TransactionId.
                            DocumentDAOHelper.SetCommonDocumentProperties(reader, document);
                            //adding submission files          
                            var docsSubFiles = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId, transactionId);
                            foreach (var f in docsSubFiles)
                            {
                                document.AddSubmissionFile(f, false);
                            }

                            // Appended in cursor order after its files are attached.
                            resultList.Add(document);
                        }
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns all documents for a CUSIP, grouped by consecutive document_id rows. Each row
        /// adds one file set to version-number ordering.
        /// </summary>
        public List<Document> GetDocumentsByCusip(string cusip)
        {
            using (var c = Database.Instance.ReadConnection)
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    cmd.CommandText = "pkg_cusip.sp_get_cusip_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_cusip", ODT.VARCHAR, cusip);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    // Every row is accepted. cusip and saveRelation are left at their defaults of
                    // null and false.
                    var documents = ProcessDocumentReader(cmd, reader => true, (reader, document) =>
                    {
                        var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
                        DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile,
                            cdAuditEnabled: false);
                        // Only the file's sort method is set here; the document keeps whatever
                        // sort method SetDocumentProperties gave it.
                        submissionFile.SortMethod = DocumentFileSortMethod.VERSION_NUMBER;
                        // Added with AddSubmissionFile after the file's sort method is set.
                        document.AddSubmissionFile(submissionFile, false);
                    });
                    return documents;
                }
            }
        }

        /// <summary>
        /// Returns a CUSIP's archived OS documents through ReadDocuments, the mapping also used by
        /// the issue-level archive lookups.
        /// </summary>
        public List<Document> GetArchivedOSDocumentsByCusip(string cusip)
        {
            var resultList = new List<Document>();
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_cusip.sp_get_cusip_archived_docs";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_cusip", ODT.VARCHAR, cusip);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        DocumentDAOHelper.ReadDocuments(reader, resultList);
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Active (Current):  returns latest ARD document for a cusip from the list of Active Disclosure Documents (ignore archived OS+ARD for the same cusip)
        /// </summary>
        /// <param name="cusip"></param>
        public List<Document> GetActiveARDDocumentsByCusip(string cusip)
        {
            using (var c = Database.Instance.ReadConnection)
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    // Active ARD rows come from this procedure. Files come from each row through
                    // AddSubmissionFileToDocument.
                    cmd.CommandText = "pkg_cusip.sp_get_cusip_ards";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_cusip", ODT.VARCHAR, cusip);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    // Passes cusip and saveRelation: true so SetDocumentProperties can record the
                    // cusip relation; the archived variant below passes neither.
                    var documents = ProcessDocumentReader(cmd, reader => true, AddSubmissionFileToDocument, cusip: cusip, saveRelation: true);
                    // Empty when the CUSIP has no active ARD rows.
                    return documents;
                }
            }
        }

        /// <summary>
        /// Archived (Past):  returns all ARD documents for a cusip from the list of Archived Disclosure Documents (ignore archived OS for the same cusip)
        /// </summary>
        /// <param name="cusip"></param>
        public List<Document> GetArchivedARDDocumentsByCusip(string cusip)
        {
            using (var c = Database.Instance.ReadConnection)
            {
                c.Open();
                using (var cmd = c.CreateCommand())
                {
                    // Archived ARD rows for the CUSIP. Grouping and file handling match
                    // GetActiveARDDocumentsByCusip.
                    cmd.CommandText = "pkg_cusip.sp_get_cusip_archived_ards";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_cusip", ODT.VARCHAR, cusip);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    // Uses the default cusip and saveRelation, so SetDocumentProperties receives
                    // null and false for these documents.
                    var documents = ProcessDocumentReader(cmd, reader => true, AddSubmissionFileToDocument);
                    return documents;
                }
            }
        }

        /// <summary>
        /// Picks one statement for the issue. The first "OS" or "MFSDD" document in cursor order
        /// wins, and "POS" is used only when neither exists. If nothing matches, the result is an
        /// empty Document, never null, so callers must check its fields rather than test for null.
        /// </summary>
        public static Document GetLatestOSByIssueId(string issueId)
        {
            // Holds every cursor row, so the type preference below can be applied after reading.
            var resultList = new List<Document>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_issue.sp_get_issue_latest_os";
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddParameter(cmd, "p_issue_id", ODT.VARCHAR, issueId);
                    DbExt.AddOutputParameter(cmd, "p_document_list", ODT.CURSOR);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.VARCHAR2);
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Only five fields are mapped inline. Every other Document property
                            // keeps its default.
                            var document = new Document
                            {
                                SubmissionId = reader["submission_id"].ToString(),
                                EnterDate = ValueParser.ParseDate(reader["posting_date_time"]),
                                DocumentId = reader["document_id"].ToString(),
                                TransactionId = reader["transaction_id"].ToString(),
                                DocType = reader["document_type"].ToString()
                            };

                            // Files are loaded for every row before the type check, so rows that
                            // will not be chosen still cost one query each.
                            var docsSubFiles =
                                SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(
                                    document.DocumentId, document.TransactionId);
                            foreach (var f in docsSubFiles)
                            {
                                document.AddSubmissionFile(f, false);
                            }

                            resultList.Add(document);
                        }
                    }
                }
            }

            // Find returns the first match, so when several OS documents exist, the row order from
            // the procedure decides which one is returned.
            var docType = resultList.Find(d => d.DocType == "OS" || d.DocType == "MFSDD");
            // Example: rows POS, OS, MFSDD return the OS row, since it is the first match of this
            // Find.
            if (docType != null) return docType;
            // Example: rows POS1, POS2 with no OS or MFSDD return POS1.
            docType = resultList.Find(d => d.DocType == "POS");
            if (docType != null) return docType;

            // An empty result set also ends up here, even after the files have been loaded for
            // every row.
            return new Document();
        }
    }
}
