using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.SecurityDetails;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.Business
{
    // Grid sorting through comparison methods looked up by field name.
    public class SorterTests
    {
        /// <summary>
        /// A has a legal description and an issue name, and it sorts by the legal description
        /// "Bonds A", not "Z". N has no name, maturity or document, and B has no dated or POS date.
        /// </summary>
        private static List<Issue> Issues()
        {
            return new List<Issue>
            {
                new Issue { IssueId = "B", IssueName = "Bonds B", InitialMaturityDate = D.T("2030-01-01"), PrimaryDocument = new Document { DocumentId = "D1" } },
                new Issue { IssueId = "N", PosDate = D.T("2020-01-01"), Source = 3 },
                new Issue { IssueId = "A", LegalIssueDescription = "Bonds A", IssueName = "Z", InitialMaturityDate = D.T("2029-01-01"), DatedDate = D.T("2021-01-01") }
            };
        }

        /// <summary>
        /// A direction that is neither ascending nor descending leaves the list in its original
        /// order, B N A. For dated/POS date, N's POS date of 2020 sorts before A's dated date of
        /// 2021. For the link text, B, the only issue with a document, is first ascending and last
        /// descending.
        /// </summary>
        [Theory]
        [InlineData("IssueName", SortDirection.Ascending, "ABN")]
        [InlineData("IssueName", SortDirection.Descending, "BAN")]
        [InlineData("MaturityDates", SortDirection.Ascending, "ABN")]
        [InlineData("MaturityDates", SortDirection.Descending, "BAN")]
        [InlineData("DatedDatePosDate", SortDirection.Ascending, "NAB")]
        [InlineData("DatedDatePosDate", SortDirection.Descending, "ANB")]
        [InlineData("OsPosLinkText", SortDirection.Ascending, "B")]
        [InlineData("OsPosLinkText", SortDirection.Descending, "B", 2)]
        [InlineData("IssueName", (SortDirection)7, "BNA")]
        public void IssuesSortByTheMappedFieldWithBlanksAtTheBottomEitherWay(string field, SortDirection direction, string expected, int at = 0)
        {
            var issues = Issues();

            IssueSorter.SortIssues(issues, field, direction);

            Assert.Equal(expected, string.Concat(issues.Select(i => i.IssueId)).Substring(at, expected.Length));
        }

        [Theory]
        [InlineData("IssueName", SortDirection.Descending, "BAN")]
        [InlineData("DatedDatePosDate", SortDirection.Ascending, "NAB")]
        [InlineData("MaturityDates", SortDirection.Descending, "BAN")]
        [InlineData("OsPosLinkText", SortDirection.Ascending, "A")]
        public void IssuerPageIssuesSortTheSameWay(string field, SortDirection direction, string expected)
        {
            var issues = new List<IssuerDetailsIssue>
            {
                new IssuerDetailsIssue { IssueId = "B", SmIssueDescription = "Bonds B", FirstMaturityDate = D.T("2030-01-01"), DatedDate = D.T("2022-01-01") },
                new IssuerDetailsIssue { IssueId = "N", Source = 3, PosDate = D.T("2020-01-01") },
                new IssuerDetailsIssue { IssueId = "A", LegalIssueDescription = "Bonds A", FirstMaturityDate = D.T("2029-01-01"), DatedDate = D.T("2021-01-01"), FileId = "F1" }
            };

            IssuerDetailsIssueSorter.SortIssues(issues, field, direction);

            Assert.Equal(expected, string.Concat(issues.Select(i => i.IssueId)).Substring(0, expected.Length));
        }

        [Fact]
        public void EveryMappedFieldSortsBothWaysAndAnUnknownFieldThrows()
        {
            var securities = new List<Security> { new Security("594918104"), new Security("037833100") };
            var recent = new List<RecentCDInformation> { new RecentCDInformation(), new RecentCDInformation() };

            // Every mapped field must sort both ways without throwing, even on issues with all
            // fields empty.
            foreach (var field in IssueComparer.issueFieldCompareMethodMap.Keys)
            {
                IssueSorter.SortIssuesDesc(Issues(), field);
            }
            foreach (var field in IssuerDetailsIssueComparer.issueFieldCompareMethodMap.Keys)
            {
                IssuerDetailsIssueSorter.SortIssuesDesc(new List<IssuerDetailsIssue> { new IssuerDetailsIssue(), new IssuerDetailsIssue() }, field);
            }
            foreach (var field in SecurityComparer.securityFieldCompareMethodMap.Keys)
            {
                SecuritySorter.SortSecurities(securities, field);
                SecuritySorter.SortSecuritiesDesc(securities, field);
            }
            // The map values are method names. Each must have a matching static method with a
            // "Desc" suffix, or CreateDelegate throws.
            foreach (var method in RecentCDInformationComparer.RecentCDInformationFieldCompareMethodMap.Values)
            {
                recent.Sort((Comparison<RecentCDInformation>)Delegate.CreateDelegate(typeof(Comparison<RecentCDInformation>), typeof(RecentCDInformationComparer), method + "Desc"));
            }
            // An unmapped field name throws rather than being ignored.
            Assert.Throws<KeyNotFoundException>(() => IssueSorter.SortIssues(Issues(), "Nope"));
            Assert.Throws<KeyNotFoundException>(() => SecuritySorter.SortSecurities(securities, "Nope", SortDirection.Ascending));
        }

        [Fact]
        public void SecuritiesSortByCouponAndOriginalsAreFollowedByTheirRefundedCusips()
        {
            var securities = new List<Security>
            {
                new Security("037833209") { CouponKbs = 5, OriginalCusip9OfRefundedSecurity = "037833100" },
                new Security("594918104") { CouponKbs = 4 },
                new Security("037833100") { OriginalCusip9OfRefundedSecurity = "037833100" },
                new Security("111111AA8") { OriginalCusip9OfRefundedSecurity = "999999999" }
            };

            SecuritySorter.SortSecurities(securities, "CouponKbs", SortDirection.Descending);
            // An original (here its own refunded-from CUSIP) is followed by the securities
            // refunded from it, then by the unrefunded ones. A security whose original is not in
            // the list is left out.
            var grouped = SecuritySorter.OriginalWithRefundedAndUnrefunded(securities);

            // Descending by coupon puts 5 before 4.
            Assert.Equal(new[] { "037833209", "594918104" }, securities.Take(2).Select(s => s.Cusip9));
            Assert.Equal(new[] { "037833100", "037833209", "594918104" }, grouped.Select(s => s.Cusip9));
        }

        /// <summary>
        /// Posting dates are file 1 in March, file 3 in February and file 2 in January. The default
        /// descending order runs by display order, 3 2 1.
        /// </summary>
        [Theory]
        [InlineData(DocumentFileSortMethod.PostingDateDesc, "132")]
        [InlineData(DocumentFileSortMethod.PostingDateAsc, "231")]
        [InlineData(DocumentFileSortMethod.DisplayOrderAsc, "123")]
        [InlineData(DocumentFileSortMethod.DefaultDescending, "321")]
        public void FilesSortByPostingDateOrDisplayOrderInPlaceAndKeepTheMethod(DocumentFileSortMethod method, string expected)
        {
            var files = new List<SubmissionFile>
            {
                new SubmissionFile { FileId = "2", FileOrder = 2, PostingDate = D.T("2024-01-01") },
                new SubmissionFile { FileId = "1", FileOrder = 1, PostingDate = D.T("2024-03-01") },
                new SubmissionFile { FileId = "3", FileOrder = 3, PostingDate = D.T("2024-02-01") }
            };
            var dtos = files.Select(f => new ContinuingDisclosureSubmissionFileDTO { SubmissionFile = f }).ToList();

            ListSorter.SortSubmissionFiles(files, method);
            ListSorter.SortSubmissionFiles(dtos, method);

            Assert.Equal(expected, string.Concat(files.Select(f => f.FileId)));
            // Each file records the method it was sorted by. The Original method is refused with
            // InvalidOperationException.
            Assert.All(files, f => Assert.Equal(method, f.SortMethod));
            Assert.Equal(expected, string.Concat(dtos.Select(d => d.SubmissionFile.FileId)));
            Assert.Throws<InvalidOperationException>(() => ListSorter.SortSubmissionFiles(files, DocumentFileSortMethod.Original));
        }
    }
}
