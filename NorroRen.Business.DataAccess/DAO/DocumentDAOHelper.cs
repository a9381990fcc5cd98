/*
 * Maps rows of document queries onto Document and SubmissionFile models. ReadDocuments drives a
 * reader in which each row describes one file and groups consecutive rows that share a document_id
 * into a single Document. SetDocumentProperties fills a Document the first time an id appears, and
 * SetCommonSubmissionFileProperties builds a SubmissionFile from the same row, copying ids from
 * that Document. The grouping compares each row only with the last document added, so rows must
 * arrive clustered by document_id. SetCommonDocumentProperties and GetPlan529Document fill the
 * same document fields from a row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public static class DocumentDAOHelper
    {
        public static void SetCommonDocumentProperties(IDataRecord reader, Document document)
        {
            // Every column read here must exist in the row, because the indexer throws for an
            // absent name. ToString is used without a DBNull check, so a database null is stored
            // as DBNull's text form, not as null.
            document.DocType = reader["document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.SubmissionId = reader["submission_id"].ToString();
            document.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]);
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            document.ParentDocumentId = reader["parent_document_id"].ToString();
            // DisplayOrder and OriginalDisplayOrder both start equal, parsed from the same
            // document_order column.
            document.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()); 
            document.OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()); 
            document.UserDefinedDescription = reader["document_desc"].ToString();
        }

        public static void SetCommonSubmissionFileProperties(IDataRecord reader, Document document, SubmissionFile submissionFile, bool cdAuditEnabled=false)
        {
            // Ids come from the document rather than the row, so the document must already be
            // populated before this runs.
            submissionFile.DocumentId = document.DocumentId;
            submissionFile.TransactionId = document.TransactionId;
            submissionFile.FileId = reader["file_id"].ToString();
            submissionFile.FileName = reader["file_name"].ToString();
            submissionFile.FilePath = reader["file_path"].ToString();
            submissionFile.FileSize = ValueParser.ParseInteger(reader["file_size"].ToString());
            // A null file_order defaults to 1, and the same value seeds OriginalDisplayOrder so
            // the two start equal.
            submissionFile.FileOrder = reader["file_order"] != DBNull.Value
                ? int.Parse(reader["file_order"].ToString())
                : 1; // Default first file to order 1
            submissionFile.OriginalDisplayOrder = reader["file_order"] != DBNull.Value
                ? int.Parse(reader["file_order"].ToString())
                : 1; // Default first file to order 1
            submissionFile.FileType = reader["file_type"].ToString();
            submissionFile.UpdateUser = reader["update_user"].ToString();
            submissionFile.UpdateDate = ValueParser.ParseDate(reader["update_date"]);
            // Each image flag is true only when its column is non-null and parses to exactly 1;
            // for example 0, 2 or null give false.
            submissionFile.ThumbnailExists = reader["image_t"] != DBNull.Value ? int.Parse(reader["image_t"].ToString()) == 1 : false;
            submissionFile.FullSizeExists = reader["image_f"] != DBNull.Value ? int.Parse(reader["image_f"].ToString()) == 1 : false;
            // A null file_status defaults to "CURRENT".
            submissionFile.Status = reader["file_status"] != DBNull.Value ? reader["file_status"].ToString() : "CURRENT";
            submissionFile.ReceiveDateFromIssuer = ValueParser.ParseDate(reader["received_from_issuer_date"].ToString());
            submissionFile.UserDefinedDescription = reader["file_desc"].ToString();

            // This column is optional: when it is absent, IsIssuerSubmitted keeps whatever value
            // the object already held.
            if (DBUtil.ReaderContainsFieldName(reader, "issuer_voluntary_flag"))
            {
                submissionFile.IsIssuerSubmitted = reader["issuer_voluntary_flag"].ToString().Equals("Y");
            }
            // IsModified is set only when the caller passes cdAuditEnabled. ReadDocuments relies
            // on the default false, so it never sets IsModified.
            if (cdAuditEnabled && DBUtil.ReaderContainsFieldName(reader, "updated_flag"))
            {
                submissionFile.IsModified = reader["updated_flag"] != DBNull.Value && reader["updated_flag"].ToString().Equals("Y");
            }
        }

        /// <summary>
        /// Creates a new Document from one row. It matches SetCommonDocumentProperties except that
        /// the status comes from the column "status" rather than "document_status".
        /// </summary>
        public static Document GetPlan529Document(IDataRecord reader)
        {
            var doc = new Document();
            doc.SubmissionId = reader["submission_id"].ToString();
            doc.DocumentId = reader["document_id"].ToString();
            doc.TransactionId = reader["transaction_id"].ToString();
            doc.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]); 
            doc.DocType = reader["document_type"].ToString();
            doc.Status = reader["status"].ToString();
            doc.ParentDocumentId = reader["parent_document_id"].ToString();
            doc.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()); 
            doc.OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()); 
            doc.UserDefinedDescription = reader["document_desc"].ToString();

            return doc;
        }

        /// <summary>
        /// When saveRelation is true, cusip is appended to one of five lists, chosen by the exact
        /// cusip_type text; any other cusip_type adds nothing. The lists are appended to, so
        /// calling this for several rows of the same document accumulates their cusips.
        /// </summary>
        public static void SetDocumentProperties(IDataRecord reader, Document document, string cusip, bool saveRelation)
        {
            document.SubmissionId = reader["submission_id"].ToString();
            document.DocumentId = reader["document_id"].ToString();
            document.TransactionId = reader["transaction_id"].ToString();
            document.DocType = reader["document_type"].ToString();
            document.Status = reader["document_status"].ToString();
            document.EnterDate = ValueParser.ParseDate(reader["posting_date_time"]);
            document.ParentDocumentId = reader["parent_document_id"].ToString();
            document.DisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString());
            document.OriginalDisplayOrder = ValueParser.ParseInteger(reader["document_order"].ToString()); 
            document.UserDefinedDescription = reader["document_desc"].ToString();


            if (saveRelation)
            {
                if (reader["cusip_type"].ToString() == "REFUNDING")
                {
                    document.OriginalCUSIP9OfRefundingSecurities.Add(cusip);
                }
                else if (reader["cusip_type"].ToString() == "REFUNDED_ORIGINAL")
                {
                    document.OriginalCUSIP9OfRefundedSecurities.Add(cusip);
                }
                else if (reader["cusip_type"].ToString() == "UNREFUNDED_NEW")
                {
                    document.NewCUSIP9OfUnrefundedSecurities.Add(cusip);
                }
                else if (reader["cusip_type"].ToString() == "REFUNDED_NEW")
                {
                    document.NewCUSIP9OfRefundedSecurities.Add(cusip);
                }
                else if (reader["cusip_type"].ToString() == "CD")
                {
                    document.Cusip9OfContinuingDisclosureSecurities.Add(cusip);
                }
            }

            // These columns are optional; when they are absent, the properties keep their existing
            // values.
            if (DBUtil.ReaderContainsFieldName(reader, "continuing_disclosure_type"))
            {
                document.ContinuingDisclosureType = reader["continuing_disclosure_type"].ToString();
            }

            if (DBUtil.ReaderContainsFieldName(reader, "disclosure_category_list"))
            {
                document.DisclosureSubTypesList = reader["disclosure_category_list"].ToString();
            }
        }

        /// <summary>
        /// A linear search by exact, case-sensitive string equality on DocumentId. It returns the
        /// first match, or null when nothing matches or the sequence is empty.
        /// </summary>
        public static Document DocumentExists(string docId, IEnumerable<Document> documents)
        {
            foreach (Document doc in documents)
            {
                if (docId == doc.DocumentId)
                {
                    return doc;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Reads until the reader is exhausted and appends to the caller's list. The list may
        /// already hold documents, and the first row is compared with its last entry.
        /// </summary>
        public static void ReadDocuments(IDataReader reader, List<Document> documents)
        {
            while (reader.Read())
            {
                Document doc;

                // With an empty list there is no previous document to compare against, so a new
                // one is started.
                if (documents.Count == 0)
                {
                    doc = new Document();
                    SetDocumentProperties(reader, doc, null, false);
                    documents.Add(doc);
                }
                else if (documents[documents.Count - 1].DocumentId == reader["document_id"].ToString())
                {
                    doc = documents[documents.Count - 1];
                }
                else
                {
                    doc = new Document();
                    SetDocumentProperties(reader, doc, null, false);
                    documents.Add(doc);
                }


                // Every row yields exactly one SubmissionFile, whether or not it started a new
                // document; its constructor receives file_posting_date_time.
                var submissionFile = new SubmissionFile(ValueParser.ParseDate(reader["file_posting_date_time"]));
                SetCommonSubmissionFileProperties(reader, doc, submissionFile);
                doc.AddSubmissionFile(submissionFile);  // add all submission files to the doc
            }
        }
    }
}
