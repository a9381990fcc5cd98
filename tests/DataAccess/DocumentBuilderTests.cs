using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;
using Xunit;
using S = NorroRen.Tests.DataAccess.SecurityDocumentDaoTests;

namespace NorroRen.Tests.DataAccess
{
    // Documents by CUSIP, issue and issue type (DocumentBuilder over DocumentDAO).
    public class DocumentBuilderTests
    {
        private const string Cusip = "037833100";

        /// <summary>
        /// One row for the document-file query; day sets the posting date so a test can make one
        /// copy newer than another.
        /// </summary>
        private static object[] File(string documentId, string fileId, string status = "CURRENT", int day = 1)
        {
            return Kit.R("document_id", documentId, "transaction_id", "T-" + documentId, "file_id", fileId, "file_status", status, "file_posting_date_time", Kit.D(2024, 1, day));
        }

        [Fact]
        public void ActiveCusip9DocumentsJoinOsArdCdAndShortDocuments()
        {
            var db = Database.Instance;
            db.Reset();
            // Rows sharing a document id merge into one document holding all their files; the
            // NOTICE row is left out of the result while the SOS row is kept.
            db.Answer("pkg_cusip.sp_get_cusip_docs", S.Docs(S.Doc("O1", "F1"), S.Doc("O1", "F2"), S.Doc("N1", "F3", "NOTICE"), S.Doc("S1", "F4", "SOS")));
            // The repeated R2 row collapses to a single file on that document.
            db.Answer("pkg_cusip.sp_get_cusip_ards", S.Docs(S.Doc("R1", "F5", "ARD", "cusip_type", "REFUNDED_NEW"), S.Doc("R2", "F6", "ARD", "cusip_type", "REFUNDING"), S.Doc("R2", "F6", "ARD", "cusip_type", "REFUNDING")));
            // The OS-typed row X is dropped from the CD result, and C1's two rows merge into one
            // document.
            db.Answer("pkg_cusip.sp_get_cusip_cd_docs", S.Docs(S.Doc("C1", "F7", "CDD"), S.Doc("X", "F8", "OS"), S.Doc("C1", "F9", "CDD")));
            // The single answer serves both the VRDO and the ARS call, so V1 shows up twice in the
            // list.
            db.Answer("pkg_short.sp_get_short_docs_by_cusip", S.Docs(S.Doc("V1", "F10", null, "short_document_type", "VRDO")));
            var builder = new DocumentBuilder();

            var documents = builder.GetAllActiveCusip9DocumentsByCusip(Cusip);

            Assert.Equal(new[] { "O1", "S1", "R1", "R2", "C1", "V1", "V1" }, documents.Select(d => d.DocumentId));
            Assert.Equal(new[] { "F1", "F2" }, documents[0].SubmissionFiles.Select(f => f.FileId));
            Assert.Single(documents[3].SubmissionFiles);
            Assert.Equal(new[] { "F7", "F9" }, documents[4].SubmissionFiles.Select(f => f.FileId));
            Assert.Equal(new object[] { "VRDO", "ARS" }, db.SentTo("pkg_short.sp_get_short_docs_by_cusip").Select(s => s["p_short_instrument_type"]));
            // Only the ARD whose cusip_type is REFUNDED_NEW counts as the refunded document.
            Assert.Equal("R1", builder.GetActiveARRefundedDocumentByCusip(Cusip).Single().DocumentId);
        }

        [Theory]
        [InlineData("529", null, "pkg_529_plan.sp_get_primary_document")]
        [InlineData("NEWISSUE", "CUSIP9", "pkg_issue.sp_get_issue_docs")]
        [InlineData("NEWISSUE", "NONCUSIP", "pkg_issue.sp_get_issue_docs_nocusip")]
        public void ActiveOfferingDocumentsByIssueTypeDropOutdatedFiles(string issueType, string securityType, string procedure)
        {
            var db = Database.Instance;
            db.Reset();
            // Issue type and security type pick the procedure: 529 uses the plan primary document,
            // NEWISSUE with CUSIP9 the issue docs, and any other security type the non-CUSIP
            // variant.
            db.Answer(procedure, S.Docs(S.Doc("D1", "F1", "OS", "status", "PUBLISHED", "file_status", "CURRENT")));
            db.Answer("pkg_529_plan.sp_get_supplemental_documents", S.Docs());
            // F0 is NOTCURRENT and must be dropped from the active list, leaving only F1.
            db.Answer("pkg_submission.sp_get_document_files", Kit.Named(S.DocumentFileColumns, File("D1", "F1", day: 2), File("D1", "F0", "NOTCURRENT")));
            IDocumentBuilder builder = new DocumentBuilder();

            var document = builder.GetActiveOSDocumentsByIssueType(new Issue { IssueId = "E1", TransactionId = "TR1", IssueType = issueType, SecurityType = securityType }).Single();

            Assert.Equal(new[] { "F1" }, document.SubmissionFiles.Select(f => f.FileId));
            Assert.Equal("E1", db.SentTo(procedure)[0]["p_issue_id"]);
            // A null issue gives an empty list here, whereas the archived lookup below gives null.
            Assert.Empty(builder.GetActiveOSDocumentsByIssueType(null));
        }

        [Theory]
        [InlineData("ABLE", "CUSIP9", "1", new[] { "emma.pkg_mfs_plan.sp_get_archive_mfs_docs" })]
        [InlineData("NEWISSUE", "CUSIP9", "1", new[] { "pkg_issue.sp_get_issue_archive_docs", "pkg_issue.sp_get_issue_archive_ard_docs", "pkg_issue.sp_get_issue_archive_cd_docs" })]
        [InlineData("NEWISSUE", "CUSIP9", "2", new[] { "pkg_issue.sp_get_issue_archive_cd_docs" })]
        [InlineData("NEWISSUE", "CUSIP6", "1", new[] { "pkg_issue.sp_get_archive_noncusip_docs" })]
        public void ArchivedDocumentsByIssueTypeComeFromTheMatchingProcedures(string issueType, string securityType, string source, string[] procedures)
        {
            var db = Database.Instance;
            db.Reset();
            foreach (var procedure in procedures)
            {
                // Each procedure's document id is the last eight characters of its name, so every
                // result can be traced back to its source.
                db.Answer(procedure, S.Docs(S.Doc(procedure.Substring(procedure.Length - 8), "F1")));
            }
            // The REMOVED file is left out of every archived document.
            db.Answer("pkg_submission.sp_get_document_files", Kit.Named(S.DocumentFileColumns, File("D", "F1"), File("D", "F2", "REMOVED")));
            var issue = new Issue { IssueId = "E1", IssueHashId = SecurityDaoTests.Hash, TransactionId = "TR1", IssueType = issueType, SecurityType = securityType, Source = int.Parse(source) };

            var documents = new DocumentBuilder().GetAllArchivedDocumentsByIssueType(issue);

            Assert.Equal(procedures.Select(p => p.Substring(p.Length - 8)), documents.Select(d => d.DocumentId));
            Assert.All(documents, d => Assert.Equal(new[] { "F1" }, d.SubmissionFiles.Select(f => f.FileId)));
            Assert.Equal(procedures, db.Sent.Select(s => s.Text).Where(t => t != "pkg_submission.sp_get_document_files"));
            // An issue that is not submitted is looked up by its hash, with p_issue_id sent as
            // DBNull.
            if (procedures.Length == 1 && issue.IsSubmitted == false)
            {
                var sent = db.SentTo(procedures[0])[0];
                Assert.Equal(new object[] { SecurityDaoTests.Hash, DBNull.Value }, new[] { sent["p_issue_hash"], sent["p_issue_id"] });
            }
            Assert.Null(new DocumentBuilder().GetAllArchivedDocumentsByIssueType(null));
        }

        [Fact]
        public void ArchivesByCusipRefundingDocumentsByIssueAndPlanDocumentsWithArchivedFiles()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_cusip.sp_get_cusip_archived_docs", S.Docs(S.Doc("A1", "F1"), S.Doc("A1", "F2")));
            db.Answer("pkg_cusip.sp_get_cusip_archived_ards", S.Docs(S.Doc("A2", "F3", "ARD", "cusip_type", "REFUNDED_NEW")));
            db.Answer("pkg_issue.sp_get_issue_ard_docs", S.Docs(S.Doc("R1", null, "ARD")));
            db.Answer("pkg_529_plan.sp_get_archive_529_mfs_docs", S.Docs(S.Doc("M1", null, "MFSDD")));
            db.Answer("pkg_529_plan.sp_get_primary_document", S.Docs(S.Doc("P1", null, "MFSDD")));
            db.Answer("pkg_529_plan.sp_get_supplemental_documents", S.Docs(S.Doc("P2", null, "SUPP"), S.Doc("P2", null, "SUPP")));
            db.Answer("pkg_submission.sp_get_document_files", Kit.Named(S.DocumentFileColumns, File("X", "F8"), File("X", "F9", "NOTCURRENT")));
            var dao = new DocumentDAO();

            Assert.Equal(new[] { "F1", "F2" }, dao.GetArchivedOSDocumentsByCusip(Cusip).Single().SubmissionFiles.Select(f => f.FileId));
            // An archived REFUNDED_NEW ARD carries an empty NewCUSIP9OfRefundedSecurities list.
            Assert.Empty(dao.GetArchivedARDDocumentsByCusip(Cusip).Single().NewCUSIP9OfRefundedSecurities);
            // Unlike the active lists, the ARD list by issue and transaction keeps the NOTCURRENT
            // file F9.
            Assert.Equal(new[] { "F8", "F9" }, new DocumentBuilder().GetARDDocumentListByIssueIDAndTransactionID("E1", "TR1").Single().SubmissionFiles.Select(f => f.FileId));
            Assert.Equal("M1", dao.GetArchived529MSFDocumentsByIssueId("E1").Single().DocumentId);
            var plan = new DocumentBuilder().GetActiveOSDocumentsByIssueTypeWithArchivedFiles(new Issue { IssueId = "E1", IssueType = "OTHERMFS" });
            // The duplicated supplemental row P2 collapses to one document, and both plan
            // documents keep their NOTCURRENT file.
            Assert.Equal(new[] { "P1", "P2" }, plan.Select(d => d.DocumentId));
            Assert.All(plan, d => Assert.Equal(2, d.SubmissionFiles.Count));
            // A NEWISSUE issue gets nothing from this plan-document path.
            Assert.Empty(new DocumentBuilder().GetActiveOSDocumentsByIssueTypeWithArchivedFiles(new Issue { IssueType = "NEWISSUE" }));
        }

        [Fact]
        public void FileListsSkipRemovedFilesOptionallyArchivedOnesAndKeepTheLatestCopy()
        {
            var older = new SubmissionFile(Kit.D(2024, 1, 1)) { FileId = "F1" };
            var newer = new SubmissionFile(Kit.D(2024, 2, 1)) { FileId = "F1" };
            var archived = new SubmissionFile(Kit.D(2024, 1, 1)) { FileId = "F2", Status = "NOTCURRENT" };
            var removed = new SubmissionFile { FileId = "F3", Status = "REMOVED" };
            var doc = new Document { SubmissionFiles = new List<SubmissionFile> { older, archived, removed } };
            var other = new Document { SubmissionFiles = new List<SubmissionFile> { newer } };
            var gone = new Document { Status = "REMOVED", SubmissionFiles = new List<SubmissionFile> { new SubmissionFile { FileId = "F4" } } };
            var builder = new DocumentBuilder();

            // Removed documents and removed files are always skipped. With the flag true,
            // NOTCURRENT files are dropped too, and of the two F1 copies only the later-posted one
            // is kept.
            Assert.Equal(new[] { newer }, builder.BuildSubmissionFileListFromDocumentList(new List<Document> { doc, other, gone }, true));
            Assert.Equal(new[] { archived, newer }, builder.BuildSubmissionFileListFromDocumentList(new List<Document> { doc, other }, false));
            // With the last flag false, both F1 copies are kept, in document order.
            Assert.Equal(new[] { older, archived, newer }, builder.BuildSubmissionFileListFromDocumentList(new List<Document> { doc, other }, false, false));
            Assert.Same(other, newer.Parent);
        }

        [Theory]
        [InlineData("OS,OS:issuer,SOS,POS", "OS")]
        [InlineData("OS:issuer,SOS,POS", "OS:issuer")]
        [InlineData("POS,SOS", "SOS")]
        [InlineData("POS,NOTICE", "POS")]
        [InlineData("NOTICE,ARD", null)]
        public void ThePreviewFileIsTheEarliestPlainOsThenIssuerOsThenSosThenPos(string kinds, string expected)
        {
            // Posting day is 10 minus the index, so later kinds in the list were posted earlier;
            // for example, the fourth kind posts on day 7.
            var files = kinds.Split(',').Select((k, i) =>
            {
                var file = new SubmissionFile(Kit.D(2024, 1, 10 - i)) { FileId = k, IsIssuerSubmitted = k.EndsWith(":issuer") };
                // Each file is attached to a document whose DocType is the kind before the colon,
                // and the ":issuer" suffix marks it as issuer-submitted.
                new Document { DocType = k.Split(':')[0] }.AddSubmissionFile(file);
                return file;
            }).ToList();

            var preview = new DocumentBuilder().GetOsFileToPreview(files);

            Assert.Equal(expected, preview == null ? null : preview.FileId);
        }

        [Fact]
        public void Plan529ListsShareOneFileQueryAndOnlyTheActiveListDropsOutdatedFiles()
        {
            var db = Database.Instance;
            db.Reset();
            // One file query by issue feeds both lists: P gets F1 and F0, and A gets F9.
            db.Answer("pkg_submission.sp_get_doc_files_by_issue", Kit.Named(S.DocumentFileColumns, File("P", "F1", day: 3), File("P", "F0", "NOTCURRENT"), File("A", "F9")));
            // The two P rows yield a single active document carrying status PUBLISHED.
            db.Answer("pkg_529_plan.sp_get_primary_document", S.Docs(S.Doc("P", null, "MFSDD", "status", "PUBLISHED"), S.Doc("P", null, "MFSDD")));
            db.Answer("pkg_529_plan.sp_get_supplemental_documents", S.Docs());
            db.Answer("emma.pkg_mfs_plan.sp_get_archive_mfs_docs", S.Docs(S.Doc("P", null), S.Doc("A", null)));

            var lists = new DocumentBuilder().Get529DocLists(new Issue { IssueId = "M1" });

            Assert.Equal("PUBLISHED", lists.ActiveDocs.Single().Status);
            Assert.Equal(new[] { "F1" }, lists.ActiveDocs.Single().SubmissionFiles.Select(f => f.FileId));
            // The archive list keeps F0, which the active list drops as NOTCURRENT.
            Assert.Equal(new[] { "F1", "F0" }, lists.ArchiveDocs[0].SubmissionFiles.Select(f => f.FileId));
            Assert.Equal(new[] { "F9" }, lists.ArchiveDocs[1].SubmissionFiles.Select(f => f.FileId));
            Assert.Single(db.SentTo("pkg_submission.sp_get_doc_files_by_issue"));
            Assert.Empty(new DocumentBuilder().Get529DocLists(null).ActiveDocs);
        }

        [Fact]
        public void TheFlatListLinksChildrenAndNumbersLiveFiles()
        {
            // The REMOVED file gets no Uid, and the live files are numbered 0 and 1 across parent
            // and child.
            var parent = new Document { DocumentId = "P", SubmissionFiles = new List<SubmissionFile> { new SubmissionFile(), new SubmissionFile { Status = "REMOVED" } } };
            var child = new Document { DocumentId = "C", ParentDocumentId = "P", DisplayOrder = 0, SubmissionFiles = new List<SubmissionFile> { new SubmissionFile() } };
            // The removed child stays in parent.ChildDocuments but is left out of the flat list.
            var removed = new Document { DocumentId = "R", ParentDocumentId = "P", Status = "REMOVED" };

            var flat = DocumentBuilder.BuildFlatIDocumentListFromSubmissionDocuments(new List<Document> { parent, child, removed });

            Assert.Equal(new IDocumentFileManager[] { parent, child }, flat);
            Assert.Equal(new[] { child, removed }, parent.ChildDocuments);
            Assert.Same(parent, child.Parent);
            Assert.Equal(1, child.DisplayOrder);
            Assert.Equal(new int?[] { 0, null, 1 }, parent.SubmissionFiles.Concat(child.SubmissionFiles).Select(f => f.Uid));
            Assert.Equal(5, DocumentBuilder.NextUid(flat));
        }

        [Fact]
        public void TheMostRecentCdFilesAreThoseOfTheFirstFilesDayDedupedByFileId()
        {
            Func<string, ContinuingDisclosureType, DateTime, ContinuingDisclosureSubmissionFileDTO> dto = (id, type, posted) =>
                new ContinuingDisclosureSubmissionFileDTO { DisclosureType = type, SubmissionFile = new SubmissionFile(posted) { FileId = id } };
            // Only Annual files from the newest day count: A at 15:00 and B on March 5. The 08:00
            // repeat of A is dropped by FileId, C is a day older, and E is excluded by its type
            // even though it is newer.
            var files = new List<ContinuingDisclosureSubmissionFileDTO>
            {
                dto("E", ContinuingDisclosureType.Event, Kit.D(2024, 3, 9)),
                dto("A", ContinuingDisclosureType.Annual, new DateTime(2024, 3, 5, 15, 0, 0)),
                dto("B", ContinuingDisclosureType.Annual, new DateTime(2024, 3, 5, 9, 0, 0)),
                dto("A", ContinuingDisclosureType.Annual, new DateTime(2024, 3, 5, 8, 0, 0)),
                dto("C", ContinuingDisclosureType.Annual, Kit.D(2024, 3, 4))
            };

            var recent = new DocumentBuilder().GetMostRecentCDFileListByDisclosureType(files, ContinuingDisclosureType.Annual);

            Assert.Equal(new[] { files[1], files[2] }, recent);
            Assert.Empty(new DocumentBuilder().GetMostRecentCDFileListByDisclosureType(files, ContinuingDisclosureType.ABS));
        }

        [Fact]
        public void DocumentsOfATransactionAndTheLatestOfficialStatementOfAnIssue()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_submission.sp_get_submission_docs", S.Docs(S.Doc("D1", null), S.Doc("D2", null)));
            // Answers are consumed in order. The first call picks O1, the earliest OS row past the
            // POS; the second has no OS and returns a document whose DocumentId is null, not a
            // null document.
            db.Answer("pkg_issue.sp_get_issue_latest_os", S.Docs(S.Doc("P1", null, "POS"), S.Doc("O1", null, "OS"), S.Doc("O2", null, "OS")));
            db.Answer("pkg_issue.sp_get_issue_latest_os", S.Docs(S.Doc("N1", null, "NOTICE")));
            db.Answer("pkg_submission.sp_get_document_files", Kit.Named(S.DocumentFileColumns, File("D1", "F1")));

            var documents = DocumentBuilder.GetDocumentsByTransactionId("TR9");

            Assert.Equal(new[] { "D1", "D2" }, documents.Select(d => d.DocumentId));
            Assert.All(db.SentTo("pkg_submission.sp_get_document_files").Take(2), s => Assert.Equal("TR9", s["p_transaction_id"]));
            Assert.Equal("O1", DocumentDAO.GetLatestOSByIssueId("E1").DocumentId);
            Assert.Null(DocumentDAO.GetLatestOSByIssueId("E2").DocumentId);
        }
    }
}
