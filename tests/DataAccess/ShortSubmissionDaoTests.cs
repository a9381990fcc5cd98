using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Short-term (ARS/VRDO) submissions and documents (pkg_short).
    public class ShortSubmissionDaoTests
    {
        private const string ListColumns = "submission_id, submission_status, document_type_label, update_date_time";

        [Fact]
        public void SubmissionByTransactionId_MapsTheSubmitterAndFlags()
        {
            var db = Fresh();
            db.Answer("pkg_short.sp_short_subscr_submission_nm", Database.Table(
                "transaction_id, submission_id, submission_status, principal_torroto_id, short_instrument_type, transition_period_flag, unavailable_document_flag, update_date_time, update_user, torroto_id",
                R("T7", "A1", "PUBLISHED", "P1", "VRDO", "Y", "y", new DateTime(2024, 5, 1, 12, 0, 0), "u1", "U1")));

            var s = new ShortSubmissionDAO().GetShortSubmissionByTransactionId("T7");

            Assert.Equal(new[] { "T7", "A1", "PUBLISHED", "P1", "VRDO", "u1", "U1" },
                new[] { s.TransactionId, s.SubmissionId, s.Status, s.SubmittingPrincipalTorrotoId, s.InstrumentType, s.UpdateUser, s.EmmaTORROTOUserData.TorrotoId });
            Assert.True(s.TransitionPeriodFlag);
            Assert.False(s.DocumentNotAvailable);
            // No organization columns are returned, yet the user data still holds an organization
            // object.
            Assert.NotNull(s.EmmaTORROTOUserData.Organization);
            Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0), s.UpdateDate);
            Assert.Equal("T7", Sent("pkg_short.sp_short_subscr_submission_nm")["p_transaction_id"]);
        }

        [Fact]
        public void SubmissionsByCusip_KeepOnlyPublishedOnes_TheFirstBeingTheLatest()
        {
            var db = Fresh();
            var rows = Database.Table(ListColumns,
                R("A3", "DRAFT", "Remarketing", new DateTime(2024, 5, 3)),
                R("A2", "PUBLISHED", "Remarketing", new DateTime(2024, 5, 2)),
                R("A1", "PUBLISHED", "Auction", new DateTime(2024, 5, 1)));
            // The same rows are queued for the published call and the latest call. The third call
            // gets only a draft.
            db.Answer("pkg_short.sp_verify_short_cusip", rows);
            db.Answer("pkg_short.sp_verify_short_cusip", rows);
            db.Answer("pkg_short.sp_verify_short_cusip", Database.Table(ListColumns, R("A3", "DRAFT", "Remarketing", new DateTime(2024, 5, 3))));

            var published = ShortSubmissionDAO.GetPublishedShortSubmissionsByCusip("030370AB1", "VRDO", "P1");
            var latest = ShortSubmissionDAO.GetLatestShortSubmissionByCusip("030370AB1", "VRDO", "P1");
            var none = ShortSubmissionDAO.GetLatestShortSubmissionByCusip("030370AB1", "VRDO", "P1");

            // A3, a draft, is dropped, and the remaining rows keep the order they were returned
            // in.
            Assert.Equal(new[] { "A2", "A1" }, published.Select(s => s.SubmissionId));
            Assert.Equal("Auction", published[1].DocumentTypeString);
            Assert.Equal(new DateTime(2024, 5, 1), published[1].UpdateDate);
            // The latest submission is the first published row, not the newest update date, which
            // belongs to the draft.
            Assert.Equal("A2", latest.SubmissionId);
            // When no submission is published, the latest lookup returns null.
            Assert.Null(none);
            var sent = db.SentTo("pkg_short.sp_verify_short_cusip")[0];
            Assert.Equal(new[] { "030370AB1", "VRDO", "P1" }, new[] { sent["p_cusip"], sent["p_instrument_type"], sent["p_torroto_id"] });
        }

        [Fact]
        public void LatestSubmissionByIdAndPrincipal_ReadsTheFirstRowOnly()
        {
            var db = Fresh();
            // The second row must be ignored; only the first row is read.
            db.Answer("pkg_short.sp_verify_short_submission", Database.Table("submission_id, submission_status, short_instrument_type",
                R("A1", "PUBLISHED", "ARS"), R("A0", "DRAFT", "ARS")));

            var s = ShortSubmissionDAO.GetLatestSubmissionBySubmissionIdAndTorrotoId("A1", "P1");

            Assert.Equal("A1/PUBLISHED/ARS", s.SubmissionId + "/" + s.Status + "/" + s.InstrumentType);
            Assert.Equal("P1", Sent("pkg_short.sp_verify_short_submission")["p_torroto_id"]);
        }

        [Fact]
        public void DocumentsByTransactionId_GetTheirShortFiles()
        {
            var db = Fresh();
            db.Answer("pkg_short.sp_get_short_document", Database.Table(
                "transaction_id, document_id, submission_id, short_document_type, document_status, posting_date_time, document_order, document_desc",
                R("T7", "D1", "A1", "RMKT_AGREEMENT", "ACTIVE", new DateTime(2024, 5, 1), 2m, "Agreement")));
            db.Answer("pkg_short.sp_get_short_document_files", Database.Table(
                "transaction_id, file_id, document_id, file_name, file_path, file_order, file_type, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, update_user, file_desc, file_status, file_posting_date_time, original_posting_date_time, source_file",
                R("T7", "F1", "D1", "a.pdf", "/p", null, "PDF", null, null, 1m, null, "u", null, null, new DateTime(2024, 5, 1), new DateTime(2024, 4, 1), null)));

            var doc = new ShortDocumentDAO().GetDocumentsByTransactionId("T7").Single();

            Assert.Equal("D1/RMKT_AGREEMENT/Agreement/2", doc.DocumentId + "/" + doc.DocType + "/" + doc.UserDefinedDescription + "/" + doc.DisplayOrder);
            var file = doc.SubmissionFiles.Single();
            // A null file order reads as 1, a null status reads as CURRENT, and image_f of 1 sets
            // FullSizeExists.
            Assert.Equal(new object[] { "F1", 1, null, true, "CURRENT", new DateTime(2024, 4, 1) },
                new object[] { file.FileId, file.FileOrder, file.FileSize, file.FullSizeExists, file.Status, file.OriginalPostingDate });
            var sent = Sent("pkg_short.sp_get_short_document_files");
            // Files are requested per document, with both the document id and its transaction id.
            Assert.Equal("D1/T7", sent["p_document_id"] + "/" + sent["p_transaction_id"]);
        }

        [Fact]
        public void DocumentsByCusip_FoldFileRowsIntoOneDocumentPerId()
        {
            var db = Fresh();
            var columns = "submission_id, document_id, transaction_id, short_document_type, document_status, posting_date_time, document_order, document_desc, file_posting_date_time, file_id, file_name, file_path, file_size, file_order, file_type, update_user, update_date, image_t, image_f, file_status, received_from_issuer_date, file_desc";
            db.Answer("pkg_short.sp_get_short_docs_by_cusip", Database.Table(columns,
                R("A1", "D1", "T1", "OFFERING", "ACTIVE", null, 1m, "First", new DateTime(2024, 5, 1), "F1", "a.pdf", "/p", 10m, 1m, "PDF", "u", null, null, null, null, new DateTime(2024, 4, 30), null),
                R("A1", "D1", "T9", "OTHER", "ACTIVE", null, 1m, "Ignored", new DateTime(2024, 5, 2), "F2", "b.pdf", "/p", null, null, "PDF", "u", null, 1m, null, "ARCHIVED", null, null),
                R("A2", "D2", "T2", "OFFERING", "ACTIVE", null, 1m, "Second", new DateTime(2024, 5, 3), "F3", "c.pdf", "/p", null, 2m, "PDF", "u", null, null, null, null, null, null)));

            var docs = new ShortDocumentDAO().GetShortDocumentsByCusip9("030370AB1", "VRDO");

            Assert.Equal(new[] { "D1/OFFERING/First", "D2/OFFERING/Second" }, docs.Select(d => d.DocumentId + "/" + d.DocType + "/" + d.UserDefinedDescription));
            // Folded files take the transaction id of the document's first row, T1 rather than T9.
            // A null file order reads as 1.
            Assert.Equal(new[] { "F1/T1/1", "F2/T1/1" }, docs[0].SubmissionFiles.Select(f => f.FileId + "/" + f.TransactionId + "/" + f.FileOrder));
            Assert.Equal(new DateTime?[] { new DateTime(2024, 5, 1), new DateTime(2024, 5, 2) }, docs[0].SubmissionFiles.Select(f => f.PostingDate));
            Assert.Equal("ARCHIVED", docs[0].SubmissionFiles[1].Status);
            Assert.True(docs[0].SubmissionFiles[1].ThumbnailExists);
            // Every file from this cursor is sorted by the date received from the issuer,
            // ascending.
            Assert.All(docs.SelectMany(d => d.SubmissionFiles), f => Assert.Equal(DocumentFileSortMethod.ReceiveDateFromIssuerAscending, f.SortMethod));
            var sent = Sent("pkg_short.sp_get_short_docs_by_cusip");
            Assert.Equal("030370AB1/VRDO", sent["p_cusip9"] + "/" + sent["p_short_instrument_type"]);
        }

        [Fact]
        public void SubmissionCusips_AreAllMarkedPublished()
        {
            var db = Fresh();
            // No status column is returned, yet every CUSIP comes back marked PUBLISHED.
            db.Answer("pkg_short.sp_short_subscr_cusip", Database.Table("cusip, transaction_id, submission_id", R("030370AB1", "T7", "A1")));

            var cusip = ShortSubmissionCusipDAO.GetSubmissionCusips("T7").Single();

            Assert.Equal("030370AB1/PUBLISHED/T7/A1", cusip.ValidCUSIP9 + "/" + cusip.Status + "/" + cusip.TransactionId + "/" + cusip.SubmissionId);
            Assert.Equal("T7", Sent("pkg_short.sp_short_subscr_cusip")["p_transaction_id"]);
        }
    }
}
