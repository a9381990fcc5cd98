using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model.Search;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Pre-sale submissions and documents (pkg_presale).
    public class PreSaleSubmissionDaoTests
    {
        /// <summary>
        /// Internal so other test classes can share FileRow.
        /// </summary>
        internal const string FileColumns = "transaction_id, file_id, document_id, file_name, file_path, file_order, file_type, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, effective_date, update_user, file_desc, file_status, file_posting_date_time, source_file";
        private const string DocumentColumns = "document_type, document_status, submission_id, posting_date_time, document_id, transaction_id, document_order, document_desc";
        private const string CatalogColumns = "transaction_id, submission_id, security_type, cusip_issuer, dated_date, state, issuer_name, issue_desc, update_date_time, document_id";

        internal static object[] FileRow(string fileId, string documentId)
        {
            // transaction_id is always T7 and file_name is the file id plus ".pdf", e.g. "F1.pdf".
            return R("T7", fileId, documentId, fileId + ".pdf", "/p", 1m, "PDF", 100m, 0m, 1m, null, null, "u", null, "CURRENT", new DateTime(2024, 5, 1), null);
        }

        [Fact]
        public void Submission_ReadsItsThreeCursors_KeepingTheIssuesFilledInCusips()
        {
            var db = Fresh();
            // The procedure returns three cursors in this order: submission, issue, CUSIPs.
            var cusipColumns = "transaction_id, issue_id, cusip_id, cusip, maturity_date, maturity_amount, interest_rate, update_date_time, update_user";
            db.Answer("pkg_presale.sp_get_presale_by_submission",
                Database.Table("submission_id, transaction_id, submission_type, submission_status, principal_torroto_id, update_date_time, update_user",
                    R("PS1", "T7", "PRESALE", "PUBLISHED", "P1", new DateTime(2024, 5, 1, 9, 30, 0), "u1")),
                Database.Table("issue_id, issuer_name, issue_desc, security_type, state, cusip_issuer, dated_date, effective_date, POS_date, closing_date, Pos_Amount",
                    R("I1", "Ames", "Series A", "CUSIP9", "IA", "030370", new DateTime(2024, 6, 1), null, new DateTime(2024, 5, 20), null, 2500000m)),
                Database.Table(cusipColumns,
                    R("T7", "I1", "C1", "030370AB1", new DateTime(2030, 1, 1), 1000m, 5m, null, "u1"),
                    R("T7", "I1", "C2", null, null, 500m, null, null, "u1"),
                    R("T7", "I1", "C3", null, null, null, null, null, "u1"),
                    R("T7", "I9", "C4", "999999AA1", null, null, null, null, "u1")));

            var s = PreSaleSubmissionDAO.GetPreSaleSubmission("PS1");

            Assert.Equal(new[] { "PS1", "T7", "PRESALE", "PUBLISHED", "P1", "u1" }, new[] { s.SubmissionId, s.TransactionId, s.Type, s.Status, s.SubmittingPrincipalTorrotoId, s.UpdateUser });
            Assert.Equal(new DateTime(2024, 5, 1, 9, 30, 0), s.UpdateDate);
            Assert.Equal(new[] { "I1", "Ames", "Series A", "030370" }, new[] { s.Issue.IssueId, s.Issue.IssuerName, s.Issue.IssueDescription, s.Issue.CusipIssuer });
            Assert.Equal(new DateTime(2024, 5, 20), s.Issue.DocumentDate);
            // Pos_Amount and interest_rate arrive as decimals and are expected as doubles, e.g. 5m
            // gives 5.0.
            Assert.Equal(2500000.0, s.Issue.PosAmount);
            Assert.Equal(new[] { "C1", "C2" }, s.Issue.Cusips.Select(c => c.CusipId));
            Assert.Equal(5.0, s.Issue.Cusips[0].InterestRate);
            Assert.Equal("PS1", Sent("pkg_presale.sp_get_presale_by_submission")["p_submission_id"]);
        }

        [Fact]
        public void Submission_IsNullWithoutASubmissionRow()
        {
            var db = Fresh();
            // With no cursors at all the submission is null.
            db.Answer("pkg_presale.sp_get_presale_by_submission");

            Assert.Null(PreSaleSubmissionDAO.GetPreSaleSubmission("PS1"));
        }

        [Fact]
        public void DocumentsByCusip_GetTheirFilesMarkedIssuerSubmitted()
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_get_presale_docs_by_cusip", Database.Table(DocumentColumns,
                R("PS", "ACTIVE", "PS1", new DateTime(2024, 5, 1), "D1", "T1", 1m, "Preliminary"),
                R("PS", "ACTIVE", "PS2", new DateTime(2024, 5, 2), "D2", "T2", null, null)));
            // One file lookup runs per document, answered in order; the second document gets an
            // empty file list.
            db.Answer("pkg_submission.sp_get_document_files", Database.Table(FileColumns, FileRow("F1", "D1")));
            db.Answer("pkg_submission.sp_get_document_files", Database.Table(FileColumns));

            var docs = new PreSaleSubmissionDAO().GetPreSaleDocumentsByCusip("030370AB1");

            Assert.Equal(new[] { "D1/T1/PS1/Preliminary", "D2/T2/PS2/" }, docs.Select(d => d.DocumentId + "/" + d.TransactionId + "/" + d.SubmissionId + "/" + d.UserDefinedDescription));
            // document_order 1m gives DisplayOrder 1.
            Assert.Equal(1, docs[0].DisplayOrder);
            var file = docs[0].SubmissionFiles.Single();
            Assert.True(file.IsIssuerSubmitted);
            Assert.Equal("F1.pdf", file.FileName);
            Assert.Empty(docs[1].SubmissionFiles);
            // Each lookup uses that document's own document id and transaction id.
            Assert.Equal(new[] { "D1/T1", "D2/T2" }, db.SentTo("pkg_submission.sp_get_document_files").Select(c => c["p_document_id"] + "/" + c["p_transaction_id"]));
            Assert.Equal("030370AB1", Sent("pkg_presale.sp_get_presale_docs_by_cusip")["p_cusip"]);
        }

        [Fact]
        public void DocumentsByCusip_SharingADocumentId_EachGetTheFilesOfTheirOwnTransaction()
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_get_presale_docs_by_cusip", Database.Table(DocumentColumns,
                R("PS", "ACTIVE", "PS1", new DateTime(2024, 5, 1), "D1", "T1", 1m, null),
                R("PS", "ACTIVE", "PS2", new DateTime(2024, 5, 2), "D1", "T2", 1m, null)));
            db.Answer("pkg_submission.sp_get_document_files", Database.Table(FileColumns, FileRow("F1", "D1")));
            // Both documents share D1, so files must be fetched per transaction and not reused by
            // document id.
            db.Answer("pkg_submission.sp_get_document_files", Database.Table(FileColumns, FileRow("F2", "D1")));

            var docs = new PreSaleSubmissionDAO().GetPreSaleDocumentsByCusip("030370AB1");

            Assert.Equal(new[] { "T1:F1.pdf", "T2:F2.pdf" }, docs.Select(d => d.TransactionId + ":" + string.Join("+", d.SubmissionFiles.Select(f => f.FileName))));
        }

        [Fact]
        public void Flow_PagesThePostingDateRange()
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_get_presale_flow", Database.Table(CatalogColumns + ", approx_total",
                R("T7", "PS1", "CUSIP9", "030370", new DateTime(2024, 6, 1), "IA", "Ames", "Series A", new DateTime(2024, 5, 1), "D1", 12m)));
            // PageNum 2 fixes the row bounds sent with the posting date range.
            var criteria = new SearchCriteriaFormBase { BeginDate = new DateTime(2024, 5, 1), EndDate = new DateTime(2024, 5, 31), PageNum = 2 };

            var c = PreSaleSubmissionDAO.GetPreSaleFlow(criteria).Single();

            Assert.Equal(new[] { "T7", "PS1", "CUSIP9", "030370", "IA", "Ames", "Series A", "D1" }, new[] { c.TransactionId, c.SubmissionId, c.SecurityType, c.CusipIssuer, c.State, c.IssuerName, c.IssueDesc, c.DocumentId });
            Assert.Equal(new DateTime?[] { new DateTime(2024, 6, 1), new DateTime(2024, 5, 1) }, new[] { c.DatedDate, c.PostingDateTime });
            // approx_total 12m becomes TotalRecordsCount 12.
            Assert.Equal(12, c.TotalRecordsCount);
            var sent = Sent("pkg_presale.sp_get_presale_flow");
            Assert.Equal(new object[] { new DateTime(2024, 5, 1), new DateTime(2024, 5, 31), criteria.MinRowNum, criteria.MaxRowNum },
                new[] { sent["p_posting_from_date"], sent["p_posting_to_date"], sent["p_row_min"], sent["p_row_max"] });
        }

        /// <summary>
        /// Search text is upper-cased and its words joined with "|", e.g. "county water" gives
        /// "COUNTY|WATER". A null term is sent as null.
        /// </summary>
        [Theory]
        [InlineData("county water", "COUNTY|WATER", null, null)]
        [InlineData(null, null, "school bonds", "SCHOOL|BONDS")]
        public void FlowMvcAndSearch_SendTheSearchTermsPipeJoined(string issuer, string issuerTerms, string description, string descriptionTerms)
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_get_presale_subm", Database.Table(CatalogColumns + ", SUBMISSION_SOURCE, ISSUE_ID",
                R("T7", "PS1", "CUSIP9", "030370", null, "IA", "Ames", "Series A", null, "D1", "UPLOAD", "I1")));
            db.Answer("pkg_presale.sp_presale_search_v2", Database.Table(CatalogColumns + ", approx_total",
                R("T7", "PS1", "CUSIP9", "030370", null, "IA", "Ames", "Series A", null, "D1", 3m))).WithOutput("p_db_result", 0m);
            // Only an end date string is given, so the search sends it as both the from and to
            // dates.
            var criteria = new PreSaleSearchCriteriaForm { IssuerName = issuer, IssueDescription = description, State = "IA", POSDateEndString = "05/31/2024" };

            var mvc = PreSaleSubmissionDAO.GetPreSaleFlowMVC(criteria).Single();
            var search = new PreSaleSubmissionDAO().GetPreSaleSearch(criteria).Single();

            Assert.Equal("UPLOAD/I1", mvc.SubmissionSource + "/" + mvc.IssueId);
            Assert.Equal(3, search.TotalRecordsCount);
            foreach (var sent in new[] { Sent("pkg_presale.sp_get_presale_subm"), Sent("pkg_presale.sp_presale_search_v2") })
            {
                Assert.Equal(issuerTerms, sent["p_issuer_name"] as string);
                Assert.Equal(descriptionTerms, sent["p_issue_desc"] as string);
                Assert.Equal("IA", sent["p_state"]);
            }
            var searchSent = Sent("pkg_presale.sp_presale_search_v2");
            Assert.Equal(new DateTime(2024, 5, 31), searchSent["p_POS_from_date"]);
            Assert.Equal(new DateTime(2024, 5, 31), searchSent["p_POS_to_date"]);
        }

        [Fact]
        public void Search_TurnsResultMinus20000IntoNoParameters()
        {
            var db = Fresh();
            // A p_db_result of -20000 must surface as a DAOException with this exact message.
            db.Answer("pkg_presale.sp_presale_search_v2").WithOutput("p_db_result", -20000m);

            var ex = Assert.Throws<DAOException>(() => new PreSaleSubmissionDAO().GetPreSaleSearch(new PreSaleSearchCriteriaForm()));

            Assert.Equal("No parameters specified.", ex.Message);
        }

        [Fact]
        public void VerifySubmissionExists_GivesTheStatusOrNull()
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_occurs_presale_subm_torroto", Database.Table("submission_status", R("PUBLISHED")));
            // The second check gets an empty cursor, so it returns null instead of a submission.
            db.Answer("pkg_presale.sp_occurs_presale_subm_torroto", Database.Table("submission_status"));

            Assert.Equal("PUBLISHED", PreSaleSubmissionDAO.VerifySubmissionExistsBySubmissionIdPrincipalId("PS1", "P1").Status);
            Assert.Null(PreSaleSubmissionDAO.VerifySubmissionExistsBySubmissionIdPrincipalId("PS1", "P2"));
            Assert.Equal(new[] { "P1", "P2" }, db.SentTo("pkg_presale.sp_occurs_presale_subm_torroto").Select(c => (string)c["p_principal_torroto_id"]));
        }

        [Fact]
        public void SubscriptionReads_ByTransactionId()
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_subscr_presale_submission", Database.Table("transaction_id, submission_id, submission_type, submission_status, torroto_id, principal_torroto_id, update_date_time, update_user",
                R("T7", "PS1", "PRESALE", "PUBLISHED", "U1", "P1", new DateTime(2024, 5, 1), "u1")));
            db.Answer("pkg_presale.sp_subscr_presale_issue", Database.Table("issue_id, security_type, cusip_issuer, issuer_name, issue_desc, dated_date, closing_date, effective_date, POS_date, Pos_Amount, state",
                R("I1", "CUSIP9", "030370", "Ames", "Series A", null, new DateTime(2024, 7, 1), null, null, null, "IA")));
            db.Answer("pkg_presale.sp_subscr_presale_cusip", Database.Table("cusip_id, issue_id, cusip, maturity_date, maturity_amount, interest_rate, update_date_time, update_user",
                R("C1", "I1", "030370AB1", new DateTime(2030, 1, 1), 1000m, 4.5m, null, "u1")));
            db.Answer("pkg_presale.sp_subscr_presale_document", Database.Table("transaction_id, document_id, submission_id, document_type, document_status, document_order, document_desc, posting_date_time",
                R("T1", "D1", "PS1", "PS", "ACTIVE", 1m, null, new DateTime(2024, 5, 1))));
            // The document row holds T1, but files are looked up with the requested transaction
            // T7.
            db.Answer("pkg_submission.sp_get_document_files", Database.Table(FileColumns, FileRow("F1", "D1")));

            var submission = PreSaleSubmissionDAO.GetPreSaleSubmissionByTransactionID("T7");
            var issue = PreSaleSubmissionDAO.GetPreSaleIssueByTransactionID("T7");
            var cusip = PreSaleSubmissionDAO.GetPreSaleCusipByTransactionID("T7").Single();
            var document = PreSaleSubmissionDAO.GetPreSaleDocumentsForSubscriptionByTransactionId("T7").Single();

            Assert.Equal("U1", submission.EmmaTORROTOUserData.TorrotoId);
            Assert.Equal("PS1/P1", submission.SubmissionId + "/" + submission.SubmittingPrincipalTorrotoId);
            Assert.Equal(new DateTime(2024, 7, 1), issue.ClosingDate);
            Assert.Null(issue.PosAmount);
            Assert.Equal("030370AB1/4.5", cusip.Cusip9 + "/" + cusip.InterestRate);
            Assert.True(document.SubmissionFiles.Single().IsIssuerSubmitted);
            Assert.Equal("D1/T7", Sent("pkg_submission.sp_get_document_files")["p_document_id"] + "/" + Sent("pkg_submission.sp_get_document_files")["p_transaction_id"]);
        }

        [Fact]
        public void DocumentsByTransactionId_LookUpFilesWithTheGivenTransaction()
        {
            var db = Fresh();
            db.Answer("pkg_presale.sp_get_presale_documents", Database.Table(DocumentColumns, R("PS", "ACTIVE", "PS1", null, "D1", "T1", null, null)));
            db.Answer("pkg_submission.sp_get_document_files", Database.Table(FileColumns, FileRow("F1", "D1"), FileRow("F2", "D1")));

            var document = PreSaleSubmissionDAO.GetPreSaleDocumentsByTransactionId("T7").Single();

            Assert.Equal(new[] { "F1", "F2" }, document.SubmissionFiles.Select(f => f.FileId));
            Assert.All(document.SubmissionFiles, f => Assert.True(f.IsIssuerSubmitted));
            // File lookups use the given transaction id, not the one on the document row (T1).
            Assert.Equal("T7", Sent("pkg_submission.sp_get_document_files")["p_transaction_id"]);
            Assert.Equal("T7", Sent("pkg_presale.sp_get_presale_documents")["p_transaction_id"]);
        }
    }
}
