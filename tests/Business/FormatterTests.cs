using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Emma.Config;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.Formatter;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.PreSale;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;
using Images = NorroRen.Tests.Business.SubmissionImageTests;

namespace NorroRen.Tests.Business
{
    // Formatting, links and messages (NorroRenUrl is http://127.0.0.1:18080 in the shipped settings).
    [EnUs]
    public class FormatterTests
    {
        private const string Portal = "http://127.0.0.1:18080/";

        [Fact]
        public void AnIssueWithAPreviewImageLinksItsOfficialStatementAndChecksTheImageOnce()
        {
            // The image lookup row has IMAGE_F set, so a preview image exists; db.Sent counts the
            // lookups.
            var db = Images.Files(R("file_id", "F1", "document_id", "D1", "IMAGE_F", 1m));
            var issue = new Issue { IssueId = "E1", PrimaryDocument = new Document { DocumentId = "D1", TransactionId = "T1" } };
            // The securities are added out of order; the series still reads AA3-AZ8, and the list
            // itself is not reordered.
            issue.SubmitterSecurities.Add(new SubmitterSecurity(new Security("123456AZ8")));
            issue.SubmitterSecurities.Add(new SubmitterSecurity(new Security("123456AA3")));
            var formatter = new IssueFormatter(issue);

            Assert.Equal("Preview", formatter.OSLinkText);
            // OS and Plan 529 links are app-relative ("~/"), while the Dp link is absolute on the
            // portal address.
            Assert.Equal("~/OSPreview/OSPreview.aspx?documentId=D1&transactionId=T1", formatter.OSLinkUrl);
            Assert.Equal(Portal + "OSPreview/OSPreview.aspx?documentId=D1&transactionId=T1", formatter.DpOSLinkUrl);
            Assert.Equal("~/OSPreview/OSPreview.aspx?documentId=D1&transactionId=T1", formatter.Plan529OSLinkUrl);
            // Several link properties were read, but the image was looked up only once.
            Assert.Single(db.Sent);
            Assert.Equal(new[] { "~/IssueView/Details/E1", "~/IssueView/IssueDetailsARD.aspx?id=E1", Portal + "IssueView/IssueDetailsARD.aspx?id=E1" },
                new[] { formatter.IssueUrl, formatter.IssueARUrl, formatter.DpIssueARUrl });
            Assert.Equal("123456 AA3-AZ8", formatter.CusipSeries);
            Assert.Equal("123456AZ8", issue.SubmitterSecurities[0].Security.Cusip9);
        }

        [Fact]
        public void WithoutAPrimaryDocumentOrItsImageAnIssueHasNoPreviewLink()
        {
            // This row has no IMAGE_F, so the document has no preview image.
            var db = Images.Files(R("file_id", "F1", "document_id", "D1"));
            var noDocument = new IssueFormatter(new Issue { IssueType = "OTHERMFS" });
            var noImage = new IssueFormatter(new Issue { PrimaryDocument = new Document { DocumentId = "D1", TransactionId = "T1" } });

            Assert.Equal(new[] { "", "", "", "" }, new[] { noDocument.OSLinkText, noDocument.OSLinkUrl, noDocument.Plan529OSLinkText, noDocument.CusipSeries });
            // Without a primary document, no image lookup is made at all.
            Assert.Empty(db.Sent);
            Assert.Equal(new[] { "", "", "" }, new[] { noImage.Plan529OSLinkText, noImage.OSLinkUrl, noImage.DpOSLinkUrl });
        }

        /// <summary>
        /// NEWISSUE and a null type use the Details page; 529, OTHERMFS and ABLE use
        /// Plan529OrMFSDetails with the type. Source 1 links by IssueId and other sources by
        /// IssueHashId.
        /// </summary>
        [Theory]
        [InlineData("NEWISSUE", 1, "~/IssueView/Details/E1")]
        [InlineData("529", 1, "~/IssueView/Plan529OrMFSDetails.aspx?id=E1&issueType=529")]
        [InlineData("OTHERMFS", 1, "~/IssueView/Plan529OrMFSDetails.aspx?id=E1&issueType=OTHERMFS")]
        [InlineData("ABLE", 3, "~/IssueView/Plan529OrMFSDetails.aspx?id=H1&issueType=ABLE")]
        [InlineData(null, 2, "~/IssueView/Details/H1")]
        public void TheIssueLinkFollowsTheIssueTypeAndUsesTheHashUnlessSubmitted(string issueType, int source, string expected)
        {
            var issue = new Issue { IssueId = "E1", IssueHashId = "H1", IssueType = issueType, Source = source };

            Assert.Equal(expected, new IssueFormatter(issue).IssueURLBasedOnIssueType);
        }

        /// <summary>
        /// MFSDDS is named by its display order; NOTCURRENT adds "(Archived)" but REMOVED does not.
        /// The description names OS, while XYZ ignores it for DocType-DocNum.
        /// </summary>
        [Theory]
        [InlineData("MFSDDS", 2, "NOTCURRENT", null, "Supplement 2 (Archived)")]
        [InlineData("XYZ", 0, "CURRENT", "Mine", "XYZ-12")]
        [InlineData("OS", 0, "CURRENT", "Final OS", "Final OS")]
        [InlineData("POS", 0, "REMOVED", null, "Preliminary Official Statement")]
        public void ADocumentIsNamedByItsTypeOrDescriptionAndMarkedWhenArchived(string docType, int displayOrder, string status, string description, string expected)
        {
            var document = new Document { DocType = docType, DisplayOrder = displayOrder, Status = status, UserDefinedDescription = description, DocNum = "12" };

            Assert.Equal(expected, new DocumentFormatter(document).DisplayName);
        }

        [Fact]
        public void ShortDocumentLabelsComeFromTheCachedDisclosureLookUp()
        {
            // The cache entry is dropped before and after, so this test's look-up reaches the
            // database and later tests do not see its answer.
            MemoryCache.Default.Remove("AVTDocumentDisclosureTypes");
            var db = Fresh();
            db.Answer("pkg_avt_read.sp_all_avt_document_disclosure", Database.Table("doc_disclosure_option_key, doc_disclosure_option_text, doc_disclosure_option_label, doc_disclosure_type",
                R("VRDO-LOC", "Letter of credit text", "Letter of Credit", "VRDO"), R("VRDO-SPA", "Purchase", "Standby Purchase Agreement", "VRDO")));

            // ARS-DEFINE is not in the look-up, so it falls back to DocType-DocNum,
            // "ARS-DEFINE-7".
            var names = new[] { "VRDO-LOC", "VRDO-SPA", "ARS-DEFINE" }.Select(t => new DocumentFormatter(new Document { DocType = t, DocNum = "7" }).DisplayName).ToList();

            MemoryCache.Default.Remove("AVTDocumentDisclosureTypes");
            Assert.Equal(new[] { "Letter of Credit", "Standby Purchase Agreement", "ARS-DEFINE-7" }, names);
            // Three names are resolved with one database call, because the look-up is cached.
            Assert.Single(db.Sent);
        }

        private static SubmissionFile File(string type, string description, string status = "CURRENT", bool withParent = true)
        {
            // Under en-US the dates show as MM/dd/yyyy.
            var file = new SubmissionFile { FileOrder = 2, SubmissionType = type, UserDefinedDescription = description, Status = status, PostingDate = D.T("2024-01-02"), ReceiveDateFromIssuer = D.T("2024-01-01") };
            if (withParent)
            {
                file.Parent = new Document { DocType = "OS" };
            }
            return file;
        }

        /// <summary>
        /// PM labels the receive date "Received From Issuer", AV "Received on", and CD shows none.
        /// Without a parent no dates appear, and PS under an OS parent is called "Official
        /// Statement".
        /// </summary>
        [Theory]
        [InlineData("PM", null, "CURRENT", true, "File 2 posted 01/02/2024 Received From Issuer 01/01/2024")]
        [InlineData("AV", "Budget", "CURRENT", true, "Budget posted 01/02/2024 Received on 01/01/2024")]
        [InlineData("CD", null, "NOTCURRENT", true, "File 2 posted 01/02/2024 (Archived)")]
        [InlineData("CD", "Budget", "CURRENT", false, "Budget")]
        [InlineData("PS", null, "CURRENT", true, "Official Statement posted 01/02/2024")]
        [InlineData("AR", null, "CURRENT", false, "File 2")]
        public void AFileIsNamedByItsOrderOrDescriptionWithTheDatesItsSubmissionTypeShows(string type, string description, string status, bool withParent, string expected)
        {
            Assert.Equal(expected, new SubmissionFileFormatter(File(type, description, status, withParent)).DisplayName);
        }

        [Fact]
        public void TheFileNameVariantsForThePortalAndItsLinks()
        {
            var file = File("PM", "Part B");
            var cdd = File("CD", null);
            // A CDD parent supplies its own description instead of a document type name.
            cdd.Parent = new Document { DocType = "CDD", UserDefinedDescription = "Annual report" };

            Assert.Equal(new[] { "Official Statement posted 01/02/2024", "Official Statement - Part B", "Official Statement - Part B posted 01/02/2024", "Part B", "Official Statement" },
                new[] { new SubmissionFileFormatter(file).DisplayNamePortal, new SubmissionFileFormatter(file).DisplayNamePortalElf, new SubmissionFileFormatter(file).GetMVCDocumentDisplayName,
                    new SubmissionFileFormatter(file).DisplayNamePortalForArchive, new SubmissionFileFormatter(file).DisplayNamePortalWithoutPostingDate });
            Assert.Equal(new[] { "Annual report posted 01/02/2024", "Annual report", "Annual report" },
                new[] { new SubmissionFileFormatter(cdd).DisplayNamePortal, new SubmissionFileFormatter(cdd).DisplayNamePortalElf, new SubmissionFileFormatter(cdd).DisplayNamePortalForArchive });
            var stored = new SubmissionFile { TransactionId = "T1", DocumentId = "D1", FileId = "F1" };
            // FileUrl is "/TransactionId-DocumentId-FileId.pdf", and the Dp variant is the same
            // path.
            Assert.Equal(new[] { "/T1-D1-F1.pdf", "/T1-D1-F1.pdf" }, new[] { new SubmissionFileFormatter(stored).FileUrl, new SubmissionFileFormatter(stored).DpFileUrl });
            // A pending upload links the FileHandler with only the temp file's name, not its
            // folder.
            Assert.Equal(Portal.TrimEnd('/') + "/FileHandler.ashx?temp=u.tmp", new SubmissionFileFormatter(new SubmissionFile { TempFileName = "/tmp/up/u.tmp" }).DpFileUrl);
        }

        /// <summary>
        /// CD links to the MarketActivity details page and FR to the financial reporting page; the
        /// file link uses file number 1.
        /// </summary>
        [Theory]
        [InlineData("CD", "View", "/T1-D1-1.pdf", "~/MarketActivity/ContinuingDisclosureDetails/S1")]
        [InlineData("FR", "View", "/T1-D1-1.pdf", "~/FinancialReportingView/FinancialReportingDetail.aspx?submissionId=S1")]
        public void ARecentDisclosureLinksItsFirstFileAndItsDetailsPage(string marketType, string text, string fileUrl, string detailsUrl)
        {
            var formatter = new RecentCDInformationFormatter(new RecentCDInformation { DocumentId = "D1", TransactionId = "T1", SubmissionId = "S1", SecondaryMarketType = marketType });
            // Without a DocumentId, all three links are empty strings.
            var empty = new RecentCDInformationFormatter(new RecentCDInformation { TransactionId = "T1" });

            Assert.Equal(new[] { text, fileUrl, detailsUrl }, new[] { formatter.CDDLinkText, formatter.CDDLinkUrl, formatter.CDDetailsLinkUrl });
            Assert.Equal(new[] { "", "", "" }, new[] { empty.CDDLinkText, empty.CDDLinkUrl, empty.CDDetailsLinkUrl });
        }

        [Fact]
        public void APreSaleCatalogEntryLinksItsPreviewOnceItsImageIsFound()
        {
            var db = Images.Files(R("file_id", "F1", "document_id", "D1", "IMAGE_F", 1m));
            var formatter = new PreSaleCatalogFormatter(new PreSaleCatalog { DocumentId = "D1", TransactionId = "T1", SubmissionId = "S1" });
            var noDocument = new PreSaleCatalogFormatter(new PreSaleCatalog { SubmissionId = "S2" });

            Assert.Equal(new[] { "Preview", "~/PreSalePreview/PreSalePreview.aspx?documentId=D1&transactionId=T1", "~/PreSaleView/PreSaleSubmissionDetails.aspx?id=S1" },
                new[] { formatter.PSLinkText, formatter.PSLinkUrl, formatter.PreSaleIssueUrl });
            Assert.Equal(new[] { "", "" }, new[] { noDocument.PSLinkText, noDocument.PSLinkUrl });
            Assert.Single(db.Sent);
        }

        [Fact]
        public void NavigationTemplatesTakeTheRootPathFromTheConfiguredPortalAddress()
        {
            // The root path is "/" by default and "/dataport/" when asked for the dataport.
            Assert.Equal("/", NavigationPathMap.GetVirtualRootPath());
            Assert.Equal("/dataport/", NavigationPathMap.GetVirtualRootPath(true));
            Assert.Equal("/ImageHandler.ashx?fileId=F1&imageType=_T", string.Format(NavigationPathMap.FileImageByFileId, "F1", "_T"));
            Assert.Equal(Portal + "FileHandler.ashx?fileId=F1", string.Format(NavigationPathMap.DpFileUrlByFileId, "F1"));
            // This template expects the root with its trailing slash; the issue search template
            // below expects it without.
            Assert.Equal("/portal/IssuerHomePage/MultiHomepages?id=5", string.Format(NavigationPathMap.IssuerNavigationPage, "/portal/", 5));
            Assert.Equal("/portal/IssueView/Details/7", string.Format(NavigationPathMap.IssuePageSearch, "/portal", 7));
            Assert.Equal("~/Security/Details/{0}?tab=tabTradeActivity", NavigationPathMap.SecurityTradeActivityTab);
        }

        [Theory]
        [InlineData("123456AA3", "123456AA3", "123456 AA3")]
        [InlineData("123456AA3", "123456AZ8", "123456 AA3-AZ8")]
        public void ACusipSeriesShowsTheIssuerOnceAndTheRangeOfIssues(string min, string max, string expected)
        {
            Assert.Equal(expected, SecurityFormatter.GetFormattedCusipSeriesString(min, max));
        }

        [Fact]
        public void ASeriesFromAListSortsItAndAMissingCusipGivesNoSeries()
        {
            var securities = new List<Security> { new Security("123456AZ8"), new Security("123456AA3") };
            var withMissing = new List<Security> { new Security("123456AA3"), new Security() };
            var parts = new Security();
            var bad = new Security { Cusip6 = "x" };

            // Lower-case input is upper-cased into the parts.
            SecurityFormatter.MapCusip9ToConstituentParts(parts, "123456aa3", true);
            // A 5-character value clears all three parts, including the Cusip6 that was already
            // set.
            SecurityFormatter.MapCusip9ToConstituentParts(bad, "12345", false);

            Assert.Equal("123456 AA3-AZ8", SecurityFormatter.GetFormattedCusipSeriesStringFromList(securities));
            // One security without a CUSIP blanks the whole series.
            Assert.Equal("", SecurityFormatter.GetFormattedCusipSeriesStringFromList(withMissing));
            Assert.Equal("", SecurityFormatter.GetFormattedCusipSeriesStringFromList(new List<Security>()));
            Assert.Equal(new[] { "123456", "AA", "3" }, new[] { parts.Cusip6, parts.CusipIssueCode, parts.CusipCheckDigit });
            Assert.Equal(new string[] { null, null, null }, new[] { bad.Cusip6, bad.CusipIssueCode, bad.CusipCheckDigit });
        }

        /// <summary>
        /// 1572864 is 1.5 × 1048576, so "1.5 MB". 1048576 is the first value shown in megabytes,
        /// and 1048575 is 1023.999 KB, rounded to 1024. 1536 is 1.5 KB, rounded to 2, and 500
        /// rounds down to 0.
        /// </summary>
        [Theory]
        [InlineData(1572864, "1.5 MB")]
        [InlineData(1048576, "1 MB")]
        [InlineData(1048575, "1024 KB")]
        [InlineData(1536, "2 KB")]
        [InlineData(500, "0 KB")]
        public void FileSizesBelowAMegabyteShowInWholeKilobytesAndAboveInMegabytes(int bytes, string expected)
        {
            Assert.Equal(expected, FileSizeFormatter.FormatFileSize(bytes));
        }

        [Fact]
        public void TheSystemErrorMessageGivesTheConfiguredSupportLine()
        {
            Assert.Equal("A system error occurred and your request was not completed. Please call the TORROTO support line at 202-555-0100 if this error persists.", GlobalMessages.SystemErrorMessage);
        }
    }
}
