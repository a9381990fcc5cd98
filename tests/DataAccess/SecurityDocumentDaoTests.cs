using System;
using System.Data;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Documents for one CUSIP (the nine cursors of pkg_cusip.sp_security_details_wrapper).
    public class SecurityDocumentDaoTests
    {
        // Document and file columns shared by the document cursors (DocumentDAOHelper).
        internal const string DocColumns = "submission_id, document_id, transaction_id, document_type, document_status, posting_date_time, parent_document_id, document_order, document_desc, cusip_type, continuing_disclosure_type, disclosure_category_list, file_posting_date_time, file_id, file_name, file_path, file_size, file_order, file_type, update_user, update_date, image_t, image_f, file_status, received_from_issuer_date, file_desc, issuer_voluntary_flag, updated_flag";
        // Columns of pkg_submission.sp_get_document_files (one document's current and archived files).
        internal const string DocumentFileColumns = "transaction_id, file_id, document_id, file_name, file_path, file_order, file_type, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, effective_date, update_user, file_desc, file_status, file_posting_date_time, source_file, issuer_voluntary_flag";
        private const string Cusip = "037833100";
        private const string Wrapper = "pkg_cusip.sp_security_details_wrapper";

        /// <summary>
        /// The transaction id is "T-" plus the document id. A file order of 2 and image_t of 1 are
        /// set so the asserts can check FileOrder and ThumbnailExists.
        /// </summary>
        internal static object[] Doc(string documentId, string fileId, string type = "OS", params object[] more)
        {
            return Kit.R("document_id", documentId, "transaction_id", "T-" + documentId, "document_type", type, "file_id", fileId, "file_order", 2m, "image_t", 1m)
                .Concat(more).ToArray();
        }

        /// <summary>
        /// Adds the short_document_type and status columns that the short document cursors carry.
        /// </summary>
        internal static DataTable Docs(params object[][] rows)
        {
            return Kit.Named(DocColumns + ", short_document_type, status", rows);
        }

        [Fact]
        public void TheNineCursorsFillActiveAndArchivedDocuments()
        {
            var db = Database.Instance;
            db.Reset();
            // The nine tables answer the ref cursors in the order asserted at the end of the test.
            db.Answer(Wrapper,
                Docs(Doc("D1", "F1"), Doc("D1", "F2")),
                Docs(Doc("V1", "F3", null, "short_document_type", "VRDO"), Doc("V2", "F4"), Doc("V1", "F5")),
                Docs(),
                Docs(Doc("C1", "F6", "CDD", "cusip_type", "CD"), Doc("X1", "F7", "OS")),
                Docs(Doc("R1", "F8", "ARD", "cusip_type", "REFUNDED_ORIGINAL"), Doc("R2", "F9", "ARD", "cusip_type", "REFUNDING")),
                Docs(Doc("P1", null, "PS")),
                Docs(Doc("A1", "F10")),
                Docs(Doc("A2", "F11", "ARD")),
                Docs(Doc("A3", "F12", "CDD", "cusip_type", "CD"), Doc("A4", "F13", "OS")));
            db.Answer("pkg_submission.sp_get_document_files", Kit.Named(DocumentFileColumns, Kit.R("file_id", "PF1", "document_id", "P1", "file_order", 1m)));

            var documents = new DocumentBuilder().GetAllDocumentsByCusip(Cusip);

            var os = documents.ActiveOsDocuments.Single();
            Assert.Equal(new[] { "F1", "F2" }, os.SubmissionFiles.Select(f => f.FileId));
            // With no file_status in the row, the status reads CURRENT. Each file points back to
            // its document.
            Assert.All(os.SubmissionFiles, f => Assert.Equal(new object[] { 2, true, "CURRENT", os }, new object[] { f.FileOrder, f.ThumbnailExists, f.Status, f.Parent }));
            Assert.Equal(new[] { "V1", "V2" }, documents.ActiveVrdoDocuments.Select(d => d.DocumentId));
            Assert.Equal(new[] { "F3", "F5" }, documents.ActiveVrdoDocuments[0].SubmissionFiles.Select(f => f.FileId));
            // DocType comes from short_document_type even though document_type is null.
            Assert.Equal("VRDO", documents.ActiveVrdoDocuments[0].DocType);
            Assert.Empty(documents.ActiveArsDocuments);
            Assert.Equal(new[] { Cusip }, documents.ActiveCdDocuments.Single().Cusip9OfContinuingDisclosureSecurities);
            Assert.Equal("R1", documents.ActiveArdDocuments.Single().DocumentId);
            var presale = documents.ActivePresaleDocuments.Single();
            Assert.True(presale.SubmissionFiles.Single().IsIssuerSubmitted);
            Assert.Equal(new object[] { "P1", "T-P1" }, new[] { db.SentTo("pkg_submission.sp_get_document_files")[0]["p_document_id"], db.SentTo("pkg_submission.sp_get_document_files")[0]["p_transaction_id"] });
            // The presale document is also listed as archived, after the three archived cursors.
            Assert.Equal(new[] { "A1", "A2", "A3", "P1" }, documents.AllArchivedDocuments.Select(d => d.DocumentId));

            var sent = db.SentTo(Wrapper).Single();
            Assert.Equal(Cusip, sent["p_cusip"]);
            Assert.Equal(new[] { "p_cusip_docs_list", "p_short_docs_vrdo_list", "p_short_docs_ars_list", "p_cusip_cd_docs_list", "p_cusip_ards_list", "p_presale_docs_list", "p_archived_docs_list", "p_archived_ards_list", "p_archived_cd_docs_list" },
                sent.Parameters.Where(p => p.Type == ODT.RefCursor).Select(p => p.Name));
        }

        [Fact]
        public void UnderAfdOnlyTheLatestFinancialAndEventTransactionsAreKept()
        {
            var db = Database.Instance;
            db.Reset();
            // Builds a CD row with its own file id and posting day, marked as updated.
            Func<string, string, string, int, string, object[]> cd = (id, transaction, type, day, categories) =>
                Kit.R("document_id", id, "transaction_id", transaction, "document_type", "CDD", "cusip_type", "CD", "continuing_disclosure_type", type,
                    "disclosure_category_list", categories, "file_id", "F" + id, "file_posting_date_time", Kit.D(2024, 1, day), "updated_flag", "Y");
            db.Answer(Wrapper, Docs(), Docs(), Docs(), Docs(
                cd("A", "T1", "FINANCIAL", 5, "ANNUAL"), cd("B", "T2", "FINANCIAL", 3, "ANNUAL"), cd("C", "T1", "FINANCIAL", 1, "AUDITED"),
                cd("D", "T3", "FINANCIAL", 9, "BUDGET"), cd("E", "T4", "EVENT", 2, "BOND_CALL"), cd("F", "T5", "EVENT", 4, "BOND_CALL")));

            // The CD documents are split into financial and event lists, leaving the plain CD list
            // empty.
            var documents = new SecurityDocumentDAO(new FeaturesOn("AFD", "CDAudit")).GetAllDocumentsByCusip(Cusip);

            // Of the financial rows only transaction T1's A and C remain. B (T2, day 3) and D (T3,
            // day 9) are dropped.
            Assert.Equal(new[] { "A", "C" }, documents.ActiveCdFinancialDocuments.Select(d => d.DocumentId));
            // Of the two events only F (T5, day 4) remains, not E (T4, day 2).
            Assert.Equal(new[] { "F" }, documents.ActiveCdEventDocuments.Select(d => d.DocumentId));
            Assert.Empty(documents.ActiveCdDocuments);
            // The updated_flag "Y" marks the file as modified.
            Assert.True(documents.ActiveCdFinancialDocuments[0].SubmissionFiles.Single().IsModified);
        }
    }
}
