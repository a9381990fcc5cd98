/*
 * Loads every document linked to one CUSIP with a single stored-procedure call that returns
 * several cursors, and sorts the rows into the lists of an ImportantDocuments result.
 * GetAllDocumentsByCusip binds the parameters and passes the reader to ProcessResults, which reads
 * the result sets in a fixed order and calls NextResult between each. Most sets go through
 * ProcessReader, which merges adjacent rows that share a document_id into one Document and uses a
 * callback to attach one SubmissionFile per row. Short and presale sets use their own loops, and
 * presale files come from a separate SubmissionFileDAO query for each document. The CDAudit flag,
 * read once at construction, goes to every DocumentDAOHelper file-property call, while AFD is
 * checked on each load and decides how continuing-disclosure documents are split.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.BusinessModel.Model;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;
using System.Data;

namespace NorroRen.Business.DataAccess.DAO
{
    public class SecurityDocumentDAO : ISecurityDocumentDAO
    {
        private readonly IFeatureSetSwitch _featureSetSwitch;
        /// <summary>
        /// Read only in the constructor, so a change to the CDAudit switch does not reach an
        /// instance that already exists.
        /// </summary>
        private readonly bool _cdAuditEnabled;

        /// <summary>
        /// Builds its own FeatureSetSwitch, while the other constructor takes the switch as an
        /// argument.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SecurityDocumentDAO()
            : this(new FeatureSetSwitch())
        {
        }

        public SecurityDocumentDAO(IFeatureSetSwitch featureSetSwitch)
        {
            _featureSetSwitch = featureSetSwitch;
            _cdAuditEnabled = _featureSetSwitch.IsEnabled("CDAudit");
        }

        public ImportantDocuments GetAllDocumentsByCusip(string cusip)
        {
            var result = new ImportantDocuments();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_cusip.sp_security_details_wrapper";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_cusip", ODT.VarChar, cusip);
                    // ProcessResults reads the result sets by position in this same order, so
                    // adding, removing or reordering a cursor here needs the matching change
                    // there.
                    DbExt.AddOutputParameter(command, "p_cusip_docs_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_short_docs_vrdo_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_short_docs_ars_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_cusip_cd_docs_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_cusip_ards_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_presale_docs_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_archived_docs_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_archived_ards_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_archived_cd_docs_list", ODT.RefCursor);
                    DbExt.AddOutputParameter(command, "p_db_result", ODT.Integer);

                    using (var allDataReader = command.ExecuteReader())
                    {
                        // Fills the result in place, and the using blocks close the reader,
                        // command and connection even if parsing throws.
                        ProcessResults(cusip, result, allDataReader);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each block must read its set to the end before the next NextResult, and a missing or
        /// extra NextResult would make every later block parse the wrong cursor.
        /// </summary>
        private void ProcessResults(string cusip, ImportantDocuments result, IDataReader allDataReader)
        {            
            // First set: every row is accepted and documents are built with a null cusip and no
            // relation saved, and each file is sorted newest posting first.
            result.ActiveOsDocuments = ProcessReader(
                allDataReader,
                reader => true,
                (reader, document) =>
                {
                    var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
                    DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile, _cdAuditEnabled);
                    submissionFile.SortMethod = DocumentFileSortMethod.PostingDateDesc;
                    document.AddSubmissionFile(submissionFile);
                }, null, false);
            allDataReader.NextResult();

            // The second and third sets share the short-document loop, which merges rows by id
            // anywhere in the set rather than only adjacent ones.
            GetShortDocuments(allDataReader, result.ActiveVrdoDocuments);
            allDataReader.NextResult();
            GetShortDocuments(allDataReader, result.ActiveArsDocuments);
            allDataReader.NextResult();

            // Unlike CDAudit, AFD is checked on every load, so switching it changes which result
            // properties the next call fills.
            if (_featureSetSwitch.IsEnabled("AFD"))
            {
                var activeCdDocuments = ProcessReader(allDataReader, IsContinuingDisclosureDocument, (reader, document) =>
                {
                    var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
                    DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile, _cdAuditEnabled);
                    document.SortMethod = DocumentFileSortMethod.PostingDateDesc;
                    submissionFile.SortMethod = DocumentFileSortMethod.PostingDateDesc;
                    document.AddSubmissionFile(submissionFile);
                }, cusip, true);

                // The subtype test is whole-string equality, so a value that lists BUDGET together
                // with other subtypes still counts as financial.
                var activeCdFinancialDocuments =
                    activeCdDocuments.FindAll(d =>
                        d.ContinuingDisclosureType == "FINANCIAL" && d.DisclosureSubTypesList != "BUDGET");


                // Ranks documents by their newest file's posting date, and when two tie,
                // OrderByDescending keeps reader order, so the first one read wins.
                var latestFinancial = activeCdFinancialDocuments.OrderByDescending(
                    d => d.SubmissionFiles.Max(f => f.PostingDate)).FirstOrDefault();

                // If there are no financial documents, ActiveCdFinancialDocuments is not assigned
                // here; otherwise every financial document in the winning transaction is returned,
                // so a filing made of several documents stays together.
                if (latestFinancial != null)
                {
                    result.ActiveCdFinancialDocuments = activeCdFinancialDocuments.FindAll(
                        i => i.TransactionId == latestFinancial.TransactionId);
                }

                // Events are chosen like financials but with no subtype filter, keeping every
                // event document from the transaction whose newest file was posted last.
                var activeCdEventDocuments =
                    activeCdDocuments.FindAll(d => d.ContinuingDisclosureType == "EVENT");

                var latestEvent = activeCdEventDocuments.OrderByDescending(
                    d => d.SubmissionFiles.Max(f => f.PostingDate)).FirstOrDefault();

                if (latestEvent != null)
                {
                    result.ActiveCdEventDocuments = activeCdEventDocuments.FindAll(
                        i => i.TransactionId == latestEvent.TransactionId);
                }
            }
            else
            {
                // Without AFD the continuing-disclosure documents stay in one unsplit list, and
                // with AFD this property is not assigned.
                result.ActiveCdDocuments = ProcessReader(allDataReader, IsContinuingDisclosureDocument, (reader, document) =>
                {
                    var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
                    DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile, _cdAuditEnabled);
                    document.SortMethod = DocumentFileSortMethod.PostingDateDesc;
                    submissionFile.SortMethod = DocumentFileSortMethod.PostingDateDesc;
                    document.AddSubmissionFile(submissionFile);
                }, cusip, true);
            }
            allDataReader.NextResult();

            // Every ARD row is read first, and the CUSIP filter below is applied afterwards.
            var activeArds =
                ProcessReader(
                    allDataReader,
                    reader => true, AddSubmissionFileToDocument, cusip, true);

            // An ARD is kept only when the requested CUSIP appears in one of its three CUSIP9
            // fields, so ARDs that only mention other securities are dropped.
            result.ActiveArdDocuments = activeArds.Where(
                doc => doc.OriginalCUSIP9OfRefundedSecurities.Contains(cusip)
                || doc.NewCUSIP9OfRefundedSecurities.Contains(cusip)
                || doc.NewCUSIP9OfUnrefundedSecurities.Contains(cusip)
                ).ToList();

            allDataReader.NextResult();

            // Presale documents are read from the reader here, but their files come from separate
            // queries.
            GetPresaleDocuments(allDataReader, result.ActivePresaleDocuments);
            allDataReader.NextResult();
           
            // Archived results build up across three cursors: the helper's generic reader first,
            // then archived ARDs with no CUSIP filter, then archived continuing-disclosure
            // documents.
            DocumentDAOHelper.ReadDocuments(allDataReader, result.AllArchivedDocuments);
            allDataReader.NextResult();
            result.AllArchivedDocuments.AddRange(
                ProcessReader(
                    allDataReader,
                    reader => true,
                    AddSubmissionFileToDocument, null, false));

            allDataReader.NextResult();
            // Each file copies the document's description over the description the helper set, and
            // AddUniqueSubmissionFile is used instead of AddSubmissionFile.
            result.AllArchivedDocuments.AddRange(ProcessReader(allDataReader, IsContinuingDisclosureDocument, (reader, document) =>
            {
                var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
                DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile, _cdAuditEnabled);
                submissionFile.UserDefinedDescription = document.UserDefinedDescription;
                document.AddUniqueSubmissionFile(submissionFile);
            }, cusip, true));
            // Presale entries therefore appear both in ActivePresaleDocuments and at the end of
            // AllArchivedDocuments.
            result.AllArchivedDocuments.AddRange(result.ActivePresaleDocuments);
        }

        /// <summary>
        /// Every row becomes a new document with no merging by id, and the file lookup is skipped
        /// when the set is empty, so it costs no extra queries.
        /// </summary>
        private void GetPresaleDocuments(IDataReader allDataReader, List<Document> presaleDocuments)
        {
            while (allDataReader.Read())
            {
                var document = new Document();
                SetCommonPresaleDocumentProperties(allDataReader, document);
                presaleDocuments.Add(document);
            }
            if (presaleDocuments.Count > 0)
                MapSubmissionFiles(presaleDocuments);
        }

        /// <summary>
        /// Looks up each row's document_id among all documents read so far, so rows for one
        /// document need not be adjacent. A repeated id throws away the new row's document fields,
        /// keeping the first row's values, and adds only its file.
        /// </summary>
        private void GetShortDocuments(IDataReader allDataReader, List<Document> shortDocuments)
        {
            while (allDataReader.Read())
            {
                var document = new Document();
                SetDocumentProperties(allDataReader, document);
                
                var existingDocument = shortDocuments.Find(d => d.DocumentId == document.DocumentId);
                if (existingDocument == null)
                {
                    shortDocuments.Add(document);
                }
                else
                {
                    document = existingDocument;
                }
            
                var submissionFile = new SubmissionFile(ValueParser.ParseDate(allDataReader["file_posting_date_time"]));
                // Uses this class's own file-property setter, which takes no CDAudit flag.
                SetCommonSubmissionFileProperties(allDataReader, document, submissionFile);
                submissionFile.SortMethod = DocumentFileSortMethod.PostingDateDesc;
                document.AddSubmissionFile(submissionFile);
            }
        }

        /// <summary>
        /// Runs one query per document. First returns the earliest document with a given id, so if
        /// two presale rows share an id, that document gets the file list twice and the second gets
        /// none.
        /// </summary>
        private void MapSubmissionFiles(List<Document> documents)
        {
            var documentIds = documents.Select(d => d.DocumentId).ToList();

            foreach (var documentId in documentIds)
            {
                var document = documents.First(d => d.DocumentId == documentId);
                var submissionFiles = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId(document.DocumentId, document.TransactionId);
                foreach (var submissionFile in submissionFiles)
                {
                    // Every file fetched this way is marked as submitted by the issuer, whatever
                    // its status.
                    submissionFile.IsIssuerSubmitted = true;
                    document.AddSubmissionFile(submissionFile);
                }
            }
        }

        /// <summary>
        /// Presale rows carry the type in document_type, while short rows use short_document_type.
        /// </summary>
        private void SetCommonPresaleDocumentProperties(IDataRecord reader, Document document)
        {
            document.DocType = reader["document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.SubmissionId = reader["submission_id"].ToString();
            document.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]);
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            // DisplayOrder and OriginalDisplayOrder are parsed from the same column, so both start
            // equal.
            document.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.UserDefinedDescription = reader["document_desc"].ToString();
        }

        private void SetDocumentProperties(IDataRecord reader, Document document)
        {
            document.SubmissionId = reader["submission_id"].ToString();
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            document.DocType = reader["short_document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]);
            document.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.UserDefinedDescription = reader["document_desc"].ToString();

        }

        /// <summary>
        /// Null file_order becomes 1 for both order fields. Null image_t or image_f gives false,
        /// and otherwise only a value that parses to 1 gives true, so "0" gives false. Null
        /// file_status becomes "CURRENT". A non-numeric value in any int.Parse column throws.
        /// </summary>
        private static void SetCommonSubmissionFileProperties(IDataRecord reader, Document document, SubmissionFile submissionFile)
        {
            submissionFile.DocumentId = document.DocumentId;
            submissionFile.TransactionId = document.TransactionId;
            submissionFile.FileId = reader["file_id"].ToString();
            submissionFile.FileName = reader["file_name"].ToString();
            submissionFile.FilePath = reader["file_path"].ToString();
            submissionFile.FileSize = ValueParser.ParseInteger(reader["file_size"].ToString());
            submissionFile.FileOrder = reader["file_order"] != DBNull.Value ? int.Parse(reader["file_order"].ToString()) : 1;
            submissionFile.OriginalDisplayOrder = reader["file_order"] != DBNull.Value ? int.Parse(reader["file_order"].ToString()) : 1;
            submissionFile.FileType = reader["file_type"].ToString();
            submissionFile.UpdateUser = reader["update_user"].ToString();
            submissionFile.UpdateDate = ValueParser.ParseDate(reader["update_date"]);
            submissionFile.ThumbnailExists = reader["image_t"] != DBNull.Value ? int.Parse(reader["image_t"].ToString()) == 1 : false;
            submissionFile.FullSizeExists = reader["image_f"] != DBNull.Value ? int.Parse(reader["image_f"].ToString()) == 1 : false;
            submissionFile.Status = reader["file_status"] != DBNull.Value ? reader["file_status"].ToString() : "CURRENT";
            // This date is passed as a string from ToString, while the other dates pass the raw
            // column value.
            submissionFile.ReceiveDateFromIssuer = ValueParser.ParseDate(reader["received_from_issuer_date"].ToString());
            submissionFile.UserDefinedDescription = reader["file_desc"].ToString();
        }

        /// <summary>
        /// Only compares a row with the last document added, so rows of one document must be
        /// adjacent. For example, ids 7, 7, 9, 7 give three documents: 7 with two files, 9, then a
        /// second 7 with one file. Rows that fail shouldProcess are skipped before this check, so
        /// they do not split a run.
        /// </summary>
        private static List<Document> ProcessReader(IDataReader reader, Func<IDataRecord, bool> shouldProcess, Action<IDataRecord, Document> addSubmissionFileToDocument, string cusip, bool saveRelation)
        {
            var documents = new List<Document>();
            while (reader.Read())
            {
                if (!shouldProcess(reader)) continue;
                Document document;
                if (documents.Count == 0)
                {
                    document = new Document();
                    DocumentDAOHelper.SetDocumentProperties(reader, document, cusip, saveRelation);
                    documents.Add(document);
                }
                else if (documents[documents.Count - 1].DocumentId == reader["document_id"].ToString())
                {
                    document = documents[documents.Count - 1];
                }
                else
                {
                    document = new Document();
                    DocumentDAOHelper.SetDocumentProperties(reader, document, cusip, saveRelation);
                    documents.Add(document);
                }
                addSubmissionFileToDocument(reader, document);
            }
            return documents;
        }

        /// <summary>
        /// Exact, case-sensitive match on "CDD".
        /// </summary>
        private static bool IsContinuingDisclosureDocument(IDataRecord reader)
        {
            return reader["document_type"].ToString() == "CDD";
        }

        /// <summary>
        /// Sets no sort method and adds through AddUniqueSubmissionFile, unlike the inline
        /// callbacks that use AddSubmissionFile.
        /// </summary>
        private void AddSubmissionFileToDocument(IDataRecord reader, Document document)
        {
            var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
            DocumentDAOHelper.SetCommonSubmissionFileProperties(reader, document, submissionFile, _cdAuditEnabled);
            document.AddUniqueSubmissionFile(submissionFile);
        }
    }
}
