using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.Model
{
    [EnUs]
    public class DocumentTests
    {
        // Appended files are numbered after those already there; a file already held is not added twice.
        [Fact]
        public void FilesAreNumberedAndKeptUnique()
        {
            // AddSubmissionFile with true numbers each file from the count already held and stamps
            // the document's id on it as its parent.
            var document = new Document { DocumentId = "D1" };
            var files = new[] { "F1", "F2", "F3" }.Select(id => new SubmissionFile().WithFileId(id)).ToList();

            files.ForEach(f => document.AddSubmissionFile(f, true));
            Assert.Equal(new[] { 1, 2, 3 }, document.SubmissionFiles.Select(f => f.FileOrder));
            Assert.All(files, f => Assert.Equal("D1", f.ParentDocumentId));

            // With false the file keeps its own order, so this one stays 7 instead of becoming 4.
            document.AddSubmissionFile(new SubmissionFile().WithFileOrder(7), false);
            Assert.Equal(7, document.SubmissionFiles.Last().FileOrder);

            // F2 is already held and is skipped; only the file id is compared, not the instance.
            document.AddUniqueSubmissionFile(new SubmissionFile().WithFileId("F2"), true);
            // F9 gets order 5, one more than the four files held, not 8 after the 7. Numbering
            // follows the count, not the highest order.
            document.AddUniqueSubmissionFile(new SubmissionFile().WithFileId("F9"), true);
            document.AddUniqueSubmissionFile(new SubmissionFile().WithTempFileName("upload.pdf"), true);
            // Files without an id match on temp file name, so this second upload.pdf is skipped
            // and the first got 6.
            document.AddUniqueSubmissionFile(new SubmissionFile().WithTempFileName("upload.pdf"), true);
            Assert.Equal(new[] { 1, 2, 3, 7, 5, 6 }, document.SubmissionFiles.Select(f => f.FileOrder));
        }

        [Fact]
        public void FileNames()
        {
            // With a file id, stored names are built from the id plus the extension of the given
            // name. The logical name joins transaction, document and id with hyphens.
            var file = new SubmissionFile().WithFileId("123").WithTransactionId("T1").WithDocumentID("D2").WithFileName("upload.pdf");

            Assert.Equal("123.pdf", file.FileName);
            Assert.Equal("123_T.gif", file.ThumbnailImageName);
            Assert.Equal("123_F.gif", file.FullImageName);
            Assert.Equal("T1-D2-123.pdf", file.LogicalFileName);
            Assert.False(file.IsNew);

            // With no file id the given name is kept, and the thumbnail takes its base name. A
            // bare file with neither name nor Uid is not new.
            var upload = new SubmissionFile { FileName = "upload.pdf", Uid = 4 };
            Assert.Equal("upload.pdf", upload.FileName);
            Assert.Equal("upload_T.gif", upload.ThumbnailImageName);
            Assert.True(upload.IsNew);
            Assert.False(new SubmissionFile().IsNew);
        }

        [Fact]
        public void FilePostingDatesAndParts()
        {
            var document = new Document { Status = "CURRENT", EnterDate = D.T("2024-01-02") };
            var first = new SubmissionFile().WithFileId("F1").WithStatus("CURRENT");
            var second = new SubmissionFile().WithFileId("F2").WithStatus("CURRENT").WithPostingDate(D.T("2024-02-03")).WithReceivedFromIssuerDate(D.T("2024-01-31"));
            document.AddSubmissionFile(first, true);
            document.AddSubmissionFile(second, true);

            Assert.Equal("posted 01/02/2024", first.FormattedPostingDate);   // the document's date, before PostingDate is read
            Assert.Equal(D.T("2024-01-02"), first.PostingDate);
            Assert.Equal("posted 02/03/2024", second.FormattedPostingDate);
            Assert.Equal("Received From Issuer 01/31/2024", second.FormattedReceivedFromIssuerDate);
            // The received-on text reuses the received-from-issuer date and is empty when there is
            // none.
            Assert.Equal("Received on 01/31/2024", second.FormattedReceivedOnDate);
            Assert.Equal("", first.FormattedReceivedOnDate);
            // Part labels have a leading space and follow the file's position among the document's
            // current files.
            Assert.Equal(" Document1", first.PartString);
            Assert.Equal(" Document2", second.PartString);

            // Once only one current file is left, no part label is shown at all.
            second.Status = "WITHDRAWN";
            Assert.Equal("", first.PartString);
        }

        [Theory]
        [InlineData("CURRENT", true)]
        [InlineData("NOTCURRENT", true)]
        [InlineData("", true)]
        [InlineData(null, true)]
        [InlineData("WITHDRAWN", false)]
        public void DocumentPostingDateByStatus(string status, bool shown)
        {
            // Only WITHDRAWN hides the posting date. Null and empty status still show it.
            var document = Document.New.WithStatus(status).WithPostingDate(D.T("2024-01-02"));

            Assert.Equal(shown ? D.T("2024-01-02") : (DateTime?)null, document.PostingDate);
        }

        [Fact]
        public void DisplayOrderSorting()
        {
            var files = new[] { 3, 1, 2 }.Select(o => new SubmissionFile().WithFileOrder(o)).ToList();
            var comparer = new DocumentFileDisplayOrderComparer<SubmissionFile>();

            files.Sort(comparer);
            Assert.Equal(new[] { 1, 2, 3 }, files.Select(f => f.FileOrder));

            // The comparer reads the sort method from the files it compares, so every file must
            // carry the same method for a consistent sort.
            files.ForEach(f => f.SortMethod = DocumentFileSortMethod.DisplayOrderDesc);
            files.Sort(comparer);
            Assert.Equal(new[] { 3, 2, 1 }, files.Select(f => f.FileOrder));

            // A null item sorts before any file.
            Assert.Equal(-1, comparer.Compare(null, files[0]));
            Assert.Equal(1, comparer.Compare(files[0], null));

            var documents = new[] { 2, 3, 1 }.Select(o => new Document { DisplayOrder = o, SortMethod = DocumentFileSortMethod.DisplayOrderAsc }).ToList();
            // Documents sort through their own comparison, using their own SortMethod.
            documents.Sort();
            Assert.Equal(new int?[] { 1, 2, 3 }, documents.Select(d => d.DisplayOrder));
            documents.ForEach(d => d.SortMethod = DocumentFileSortMethod.DisplayOrderDesc);
            documents.Sort();
            Assert.Equal(new int?[] { 3, 2, 1 }, documents.Select(d => d.DisplayOrder));
        }

        [Fact]
        public void RefundingAssociations()
        {
            // Each CUSIP list is checked on its own. A CUSIP held in one list is not found through
            // another list's check.
            var document = new Document
            {
                RefundingIssues = { new Issue { IssueId = "R1" } },
                OriginalCUSIP9OfRefundedSecurities = { "037833100" },
                NewCUSIP9OfRefundedSecurities = { "594918104" },
                NewCUSIP9OfUnrefundedSecurities = { "38259P508" }
            };

            // A different Issue instance with the same IssueId counts as contained.
            Assert.True(document.ContainsRefundingIssue(new Issue { IssueId = "R1" }));
            Assert.False(document.ContainsRefundingIssue(new Issue { IssueId = "R2" }));
            Assert.True(document.IsRefundingIssueAssociated("R1"));
            Assert.False(document.IsRefundingIssueAssociated("R2"));
            Assert.True(document.IsRefundedCusipAssociated("037833100"));
            Assert.False(document.IsRefundedCusipAssociated("594918104"));
            Assert.True(document.IsNewCUSIP9OfRefundedSecuritiesAssociated("594918104"));
            Assert.False(document.IsNewCUSIP9OfRefundedSecuritiesAssociated("38259P508"));
            Assert.True(document.IsNewCUSIP9OfUnrefundedSecuritiesAssociated("38259P508"));
            Assert.False(document.IsNewCUSIP9OfUnrefundedSecuritiesAssociated("037833100"));
        }

        [Fact]
        public void SubmissionDocumentTypes()
        {
            // Descriptions come back in input order, and the empty code maps to the "Select
            // Document Type" prompt.
            var types = SubmissionDocumentType.GetSubmissionDocumentType(new List<string> { "OS", "ARD", "NOTICE_OF_SALE", "" });

            Assert.Equal(new[] { "OS", "ARD", "NOTICE_OF_SALE", "" }, types.Select(t => t.Code));
            Assert.Equal(new[] { "Official Statement", "Advance Refunding Document", "Notice of Sale", "Select Document Type" }, types.Select(t => t.Description));
        }
    }
}
