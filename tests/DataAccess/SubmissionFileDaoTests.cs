using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Submission files and file lookup.
    public class SubmissionFileDaoTests
    {
        /// <summary>
        /// This column list is shared by every continuing-disclosure file read below.
        /// </summary>
        private const string CdFileColumns = "document_id, transaction_id, submission_id, document_type, document_status, parent_document_id, document_order, document_desc, file_posting_date_time, file_id, file_name, file_path, file_size, file_order, file_type, update_user, update_date, image_t, image_f, file_status, received_from_issuer_date, period_desc, PERIOD_AS_OF_DATE, PERIOD_FROM_DATE, PERIOD_TO_DATE, DOCUMENT_DATED_DATE, OTHER_DESC, DISCLOSURE_CATEGORY, disclosure_category_short, active_to_date, continuing_disclosure_type, user_torroto_id, last_submission_date, orig_posting_date";

        [Fact]
        public void FilesAreLookedUpByFileId()
        {
            var db = Database.Instance;
            db.Reset();
            // file_order is null in this row.
            db.Answer("pkg_subscription.sp_request_document_by_file_id", Database.Table("file_id, file_name, file_path, file_order, file_type, file_posting_date_time, file_status, submission_type",
                new object[] { "F1", "os.pdf", "/a/os.pdf", null, "PDF", Kit.D(2024, 1, 1), "CURRENT", "PM" }));
            db.Answer("pkg_subscription.sp_request_file_id_information", Database.Table("file_id, file_name, file_path", new object[] { "F1", "os.pdf", "/a/os.pdf" }));
            // An empty result drives the null return and empty type checked below.
            db.Answer("pkg_subscription.sp_get_doc_info_by_file_id", Database.Table("file_id, file_name, file_path, submission_type"));
            db.Answer("pkg_subscription.sp_get_latest_transaction_date", Database.Table("latest_transaction_date", new object[] { Kit.D(2024, 2, 2) }));

            string type;
            var file = SubmissionFileDAO.GetFilesByFileId("F1", out type);
            // A null file_order reads as 1. The submission type comes back through the out
            // parameter.
            Assert.Equal(new object[] { "F1", "/a/os.pdf", 1, "PM", Kit.D(2024, 1, 1) }, new object[] { file.FileId, file.FilePath, file.FileOrder, type, file.PostingDate });
            Assert.Equal("F1", db.SentTo("pkg_subscription.sp_request_document_by_file_id")[0]["p_file_id"]);
            Assert.Equal("/a/os.pdf", SubmissionFileDAO.GetFilesByFileId_NoJoin("F1").FilePath);
            Assert.Null(SubmissionFileDAO.GetFilesByFileId_WithSubmissionType("F1", out type));
            // The out type is "" rather than null when no row is found.
            Assert.Equal("", type);
            Assert.Equal(Kit.D(2024, 2, 2), SubmissionFileDAO.GetLatestTransactionDateForFileId("F1"));
        }

        [Fact]
        public void ADocumentsCurrentAndArchivedFilesAreMappedAndEmptyIdsSkipTheDatabase()
        {
            var db = Database.Instance;
            db.Reset();
            // The first row sets IMAGE_F but no IMAGE_T. The second row sets no order or size.
            db.Answer("pkg_submission.sp_get_document_files", Kit.Named(SecurityDocumentDaoTests.DocumentFileColumns,
                Kit.R("transaction_id", "T1", "document_id", "D1", "file_id", "F1", "file_order", 3m, "file_size", 2048m, "IMAGE_F", 1m, "file_posting_date_time", Kit.D(2024, 1, 1), "issuer_voluntary_flag", "Y", "source_file", "src.pdf"),
                Kit.R("file_id", "F2", "file_status", "NOTCURRENT")));
            db.Answer("pkg_submission.sp_get_all_document_files", Kit.Named("transaction_id, file_id, document_id, file_name, file_path, file_order, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, update_user, file_desc, file_status, file_posting_date_time, source_file",
                Kit.R("file_id", "F3", "file_status", "REMOVED")));

            var files = SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId("D1", "T1");

            var first = files[0];
            // file_order 3 fills both FileOrder and OriginalDisplayOrder. IMAGE_F 1 marks the
            // full-size image. The missing IMAGE_T clears the thumbnail flag. Status reads CURRENT
            // even though the row sets no file_status.
            Assert.Equal(new object[] { "F1", "D1", 3, 3, 2048, true, false, "CURRENT", true, "src.pdf" },
                new object[] { first.FileId, first.DocumentId, first.FileOrder, first.OriginalDisplayOrder, first.FileSize, first.FullSizeExists, first.ThumbnailExists, first.Status, first.IsIssuerSubmitted, first.SourceFile });
            // The original posting date starts equal to the posting date.
            Assert.Equal(first.PostingDate, first.OriginalPostingDate);
            // A row without file_order gets 1, and one without file_size keeps a null size.
            Assert.Equal(new object[] { "NOTCURRENT", 1, null }, new object[] { files[1].Status, files[1].FileOrder, files[1].FileSize });
            Assert.Equal("REMOVED", SubmissionFileDAO.GetAllFilesByDocumentIdAndTransactionId("D1", "T1").Single().Status);
            // An empty transaction id or a null document id returns an empty list without calling
            // the database.
            Assert.Empty(SubmissionFileDAO.GetCurrentAndArchivedFilesByDocumentIdAndTransactionId("D1", ""));
            Assert.Empty(SubmissionFileDAO.GetAllFilesByDocumentIdAndTransactionId(null, "T1"));
            // Only the two calls with both ids present reached the database.
            Assert.Equal(2, db.Sent.Count);
        }

        /// <summary>
        /// Under CDAudit, the posting date comes from orig_posting_date and LastModifiedDate from
        /// last_submission_date. Otherwise they come from file_posting_date_time and null.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CdFilesByIssueCarryTheirDisclosureDataAndUnderCdAuditTheOriginalPostingDate(bool cdAudit)
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_issue.sp_get_issue_cd_doc_categories", Kit.Named(CdFileColumns,
                Kit.R("document_id", "D1", "transaction_id", "T1", "file_id", "F1", "file_posting_date_time", Kit.D(2024, 4, 4), "period_desc", "YEAR_END", "PERIOD_TO_DATE", Kit.D(2023, 12, 31),
                    "DISCLOSURE_CATEGORY", "AUDITED", "disclosure_category_short", "Audited", "continuing_disclosure_type", "FINANCIAL", "user_torroto_id", "U1",
                    "last_submission_date", Kit.D(2024, 4, 5), "orig_posting_date", Kit.D(2024, 3, 3)),
                Kit.R("document_id", "D1", "transaction_id", "T1", "file_id", "F2", "DISCLOSURE_CATEGORY", "BUDGET", "orig_posting_date", Kit.D(2024, 3, 3))));
            var dao = cdAudit ? new SubmissionFileDAO(new FeaturesOn("CDAudit")) : new SubmissionFileDAO();

            var files = dao.GetCDSubmissionFileDTOListByIssue("E1");

            var first = files[0];
            // FINANCIAL maps to Annual, YEAR_END to yearEnded and AUDITED to Audited.
            // PERIOD_TO_DATE becomes the end date.
            Assert.Equal(new object[] { ContinuingDisclosureType.Annual, "U1", "F1", ContinuingDisclosureSubType.Audited, ContinuingDisclosurePeriodType.yearEnded, Kit.D(2023, 12, 31), "Audited" },
                new object[] { first.DisclosureType, first.TorrotoId, first.SubmissionFile.FileId, first.DisclosureData.DisclosureSubType, first.DisclosureData.PeriodType, first.DisclosureData.EndDate, first.DisclosureData.DisclosureSubTypeShortText });
            Assert.Equal(cdAudit ? Kit.D(2024, 3, 3) : Kit.D(2024, 4, 4), first.SubmissionFile.PostingDate);
            Assert.Equal(cdAudit ? Kit.D(2024, 4, 5) : (DateTime?)null, first.LastModifiedDate);
            // Rows with the same document id share one parent Document, which holds both files.
            Assert.Same(first.SubmissionFile.Parent, files[1].SubmissionFile.Parent);
            Assert.Equal(2, ((Document)first.SubmissionFile.Parent).SubmissionFiles.Count);
            var sent = db.SentTo("pkg_issue.sp_get_issue_cd_doc_categories")[0];
            // An issue id goes in p_issue_id, with DBNull for the hash.
            Assert.Equal(new object[] { "E1", DBNull.Value }, new[] { sent["p_issue_id"], sent["p_issue_hash"] });
        }

        [Fact]
        public void CdFilesByHashCusipAndNonCusipIssueUseTheirProcedures()
        {
            var db = Database.Instance;
            db.Reset();
            var row = Kit.Named(CdFileColumns, Kit.R("document_id", "D1", "file_id", "F1", "DISCLOSURE_CATEGORY", "BOND_CALL", "continuing_disclosure_type", "EVENT"));
            db.Answer("pkg_issue.sp_get_issue_cd_doc_categories", row);
            db.Answer("pkg_cusip.sp_get_cusip_cd_doc_categories", row);
            db.Answer("pkg_issue.sp_get_issue_cd_docs_nocusip", row);
            var dao = new SubmissionFileDAO();

            var files = dao.GetCDSubmissionFileDTOListByIssue(SecurityDaoTests.Hash).Concat(dao.GetCDSubmissionFileDTOsByCusip("037833100")).Concat(dao.GetCDSubmissionFileDTOsByNonCusipIssue("E1")).ToList();

            Assert.Equal(3, files.Count);
            // An EVENT disclosure type maps to Event on every path.
            Assert.All(files, f => Assert.Equal(ContinuingDisclosureType.Event, f.DisclosureType));
            // A hash argument to the by-issue read goes in p_issue_hash instead of p_issue_id.
            Assert.Equal(SecurityDaoTests.Hash, db.SentTo("pkg_issue.sp_get_issue_cd_doc_categories")[0]["p_issue_hash"]);
            Assert.Equal("037833100", db.SentTo("pkg_cusip.sp_get_cusip_cd_doc_categories")[0]["p_cusip"]);
            Assert.Equal("E1", db.SentTo("pkg_issue.sp_get_issue_cd_docs_nocusip")[0]["p_issue_id"]);
        }
    }
}
