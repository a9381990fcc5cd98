using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.FinancialReporting;
using NorroRen.BusinessModel.Model.G37;
using Xunit;

namespace NorroRen.Tests.Model
{
    [EnUs]
    public class G37Tests
    {
        [Fact]
        public void SearchCriteriaValidity()
        {
            // The basic search is valid only once a non-empty dealer id is chosen.
            Assert.False(new BasicG37SearchModel().Valid);
            Assert.False(new BasicG37SearchModel { SelectedDealerTorrotoId = "" }.Valid);
            Assert.True(new BasicG37SearchModel { SelectedDealerTorrotoId = "A1" }.Valid);
            Assert.False(new BasicG37SearchModel().HasDealerName);   // the "-1" no-dealer sentinel
            Assert.True(new BasicG37SearchModel { SelectedDealerTorrotoId = "A1" }.HasDealerName);

            // The advanced search is valid with any single criterion set. NoFormTypeSelected
            // counts as no criterion.
            Assert.False(new AdvancedG37SearchModel().Valid);
            Assert.False(new AdvancedG37SearchModel { FormType1 = G37SearchModel.NoFormTypeSelected }.Valid);
            Assert.True(new AdvancedG37SearchModel { FormType1 = "G-37" }.Valid);
            Assert.True(new AdvancedG37SearchModel { SelectedDealerTorrotoId = "A1" }.Valid);
            Assert.True(new AdvancedG37SearchModel { EnteredDealerTorrotoId = "A1" }.Valid);
            Assert.True(new AdvancedG37SearchModel { ReceivedEnd = D.T("2024-01-31") }.Valid);
            Assert.True(new AdvancedG37SearchModel { ReportingPeriodStart = new G37SearchModel.ReportingPeriod("1", "2020") }.Valid);
        }

        // Periods are year then quarter; the default end is the clock's current quarter.
        [Fact]
        public void ReportingPeriods()
        {
            var now = DateTime.Now;
            var search = new BasicG37SearchModel { ReportingPeriodEnd = new G37SearchModel.ReportingPeriod("2", "2023") };

            // Periods read year * 10 + quarter: the default start is 1994 Q1 (19941), and ("2",
            // "2023") is 2023 * 10 + 2 = 20232, so the constructor takes the quarter first.
            Assert.Equal(19941, search.QuarterFrom);
            Assert.Equal(20232, search.QuarterTo);
            // IsUserSelected is true only for a period set explicitly.
            Assert.True(search.ReportingPeriodEnd.IsUserSelected);
            Assert.False(search.ReportingPeriodStart.IsUserSelected);
            // For example, in May 2024: 2024 * 10 + (5 - 1) / 3 + 1 = 20242.
            Assert.Equal(now.Year * 10 + (now.Month - 1) / 3 + 1, new AdvancedG37SearchModel().QuarterTo);
        }

        /// <summary>
        /// A missing issuer drops the comma, an empty issue drops ", ", and a missing date drops
        /// the " selected on" part.
        /// </summary>
        [Theory]
        [InlineData("City", "Bonds", "2020-01-02", "City, Bonds selected on 01/02/2020")]
        [InlineData(null, "Bonds", null, "Bonds")]
        [InlineData("City", "", "2020-01-02", "City selected on 01/02/2020")]
        public void BallotApprovedOffering(string issuer, string issue, string selected, string expected)
        {
            var offering = new G37BallotOffering { FullIssuerName = issuer, FullIssueDesc = issue, SelectionDate = D.N(selected) };

            Assert.Equal(expected, offering.BallotApprovedOffering);
        }

        /// <summary>
        /// An empty alias shows the organization alone; otherwise the text is alias --&gt;
        /// organization.
        /// </summary>
        [Theory]
        [InlineData("Alias", "Org", "Alias --> Org")]
        [InlineData("", "Org", "Org")]
        public void IterativeSearchResultName(string alias, string org, string expected)
        {
            Assert.Equal(expected, new G37IterativeSearchResult { AliasName = alias, OrgName = org }.DisplayName);
        }
    }

    [EnUs]
    public class ContinuingDisclosureTests
    {
        /// <summary>
        /// In these cases each subtype falls into exactly one of the three classes.
        /// </summary>
        [Theory]
        [InlineData(ContinuingDisclosureSubType.Budget, true, false, false)]
        [InlineData(ContinuingDisclosureSubType.BankLoan, true, false, false)]
        [InlineData(ContinuingDisclosureSubType.Annual, false, true, false)]
        [InlineData(ContinuingDisclosureSubType.Bankruptcy, false, true, false)]
        [InlineData(ContinuingDisclosureSubType.Rating_Change, false, true, false)]
        [InlineData(ContinuingDisclosureSubType.InitialAbs, false, false, true)]
        [InlineData(ContinuingDisclosureSubType.QuarterlyAbs, false, false, true)]
        [InlineData(ContinuingDisclosureSubType.AnnualAbs, false, false, true)]
        [InlineData(ContinuingDisclosureSubType.OtherAbs, false, false, true)]
        public void SubTypeClassification(ContinuingDisclosureSubType subType, bool voluntary, bool rule15c212, bool rule15Ga1)
        {
            Assert.Equal(voluntary, ContinuingDisclosureData.IsVoluntaryDisclosureSubType(subType));
            Assert.Equal(rule15c212, ContinuingDisclosureData.Is15c212DisclosureSubType(subType));
            Assert.Equal(rule15Ga1, ContinuingDisclosureData.Is15Ga1DisclosureSubType(subType));
        }

        [Fact]
        public void SubmissionSplitsItsDisclosures()
        {
            var budget = new ContinuingDisclosureData { DisclosureSubType = ContinuingDisclosureSubType.Budget, DisclosureSubTypeShortText = "Budget" };
            var bankruptcy = new ContinuingDisclosureData { DisclosureSubType = ContinuingDisclosureSubType.Bankruptcy, DisclosureSubTypeShortText = "Bankruptcy" };
            var abs = new ContinuingDisclosureData { DisclosureSubType = ContinuingDisclosureSubType.AnnualAbs, DisclosureSubTypeShortText = "ABS" };
            var submission = new ContinuingDisclosureSubmission { DisclosureOptions = { budget, bankruptcy, abs } };

            // Each list keeps only the entries of its class, in submission order.
            Assert.Equal(new[] { budget }, submission.GetVoluntaryDisclosures());
            Assert.Equal(new[] { bankruptcy }, submission.GetMandated15c212Disclosures());
            Assert.Equal(new[] { abs }, submission.GetMandated15Ga1Disclosures());
            // Short texts are joined with ", " in list order.
            Assert.Equal("Budget, Bankruptcy, ABS", submission.DisclosureCategoriesWithShortText);
            // This check reads VoluntaryDisclosureFlag, not the subtype: the Budget entry does not
            // count until a flag is set.
            Assert.False(submission.AreAnyDisclosuresVoluntary());
            bankruptcy.VoluntaryDisclosureFlag = true;
            Assert.True(submission.AreAnyDisclosuresVoluntary());

            // The clone is a separate submission whose disclosure list compares equal to the
            // original's.
            var clone = (ContinuingDisclosureSubmission)submission.Clone();
            Assert.NotSame(submission, clone);
            Assert.Equal(submission.DisclosureOptions, clone.DisclosureOptions);
        }

        [Fact]
        public void SubmissionSecurityType()
        {
            // An empty submission has no security type (null).
            Assert.Null(new ContinuingDisclosureSubmission().DetermineSecurityType());
            // An issue type of 529 wins over the CUSIP6 security type.
            Assert.Equal("529", Cd(issue: new Issue { IssueType = "529", SecurityType = "CUSIP6" }).DetermineSecurityType());
            Assert.Equal("ABLE", Cd(issue: new Issue { IssueType = "ABLE" }).DetermineSecurityType());
            Assert.Equal("CUSIP6", Cd(issue: new Issue { SecurityType = SecurityTypes.CUSIP6 }).DetermineSecurityType());
            Assert.Equal("NONCUSIP", Cd(issue: new Issue { SecurityType = SecurityTypes.NonCusip }).DetermineSecurityType());

            // A nine-character CUSIP under an issuer, or one added by the user, makes the
            // submission CUSIP9.
            var issuer = new Issuer { IssueList = { new Issue { SubmitterSecurities = { new SubmitterSecurity(new Security("037833100")) } } } };
            Assert.Equal("CUSIP9", new ContinuingDisclosureSubmission { Issuers = { issuer } }.DetermineSecurityType());

            var userAdded = new ContinuingDisclosureSubmission();
            userAdded.UserAddedSubmitterSecurities.Add(new SubmitterSecurity(new Security("594918104")));
            Assert.Equal("CUSIP9", userAdded.DetermineSecurityType());
        }

        private static ContinuingDisclosureSubmission Cd(Issue issue)
        {
            return new ContinuingDisclosureSubmission { Issues = { issue } };
        }

        [Fact]
        public void SubmissionSelectionAndIssuerLookup()
        {
            var selected = new Issuer { Cusip6 = "037833", IssueList = { new Issue { SubmitterSecurities = { new SubmitterSecurity { SelectedForContinuingDisclosure = true } } } } };
            var unselected = new Issuer { Cusip6 = "594918", IssueList = { new Issue { SubmitterSecurities = { new SubmitterSecurity() } } } };

            Assert.False(new ContinuingDisclosureSubmission { Issuers = { unselected } }.AreAnySecuritiesSelectedForContinuingDisclosure());
            Assert.True(new ContinuingDisclosureSubmission { Issuers = { unselected, selected } }.AreAnySecuritiesSelectedForContinuingDisclosure());
            Assert.True(new ContinuingDisclosureSubmission { SecurityGroupings = { new SecurityGrouping { Issuers = { selected } } } }.AreAnySecuritiesSelectedForContinuingDisclosure());
            Assert.True(new ContinuingDisclosureSubmission { AssociatedIssuers = { selected } }.AreAnySecuritiesSelectedForContinuingDisclosure());
            // A user-added security counts as selected even though its flag is not set.
            Assert.True(new ContinuingDisclosureSubmission { UserAddedSubmitterSecurities = { new SubmitterSecurity() } }.AreAnySecuritiesSelectedForContinuingDisclosure());
            Assert.False(new ContinuingDisclosureSubmission().AreAnyIssuesSelectedForContinuingDisclosure());

            var submission = new ContinuingDisclosureSubmission { Issuers = { unselected, selected } };
            // FindIssuer matches on Cusip6, returns the same instance, and gives null when no
            // issuer matches.
            Assert.Same(selected, submission.FindIssuer("037833"));
            Assert.Same(unselected, submission.FindIssuer("594918"));
            Assert.Null(submission.FindIssuer("111111"));
        }

        /// <summary>
        /// The disclaimer appears only for Rating_Change when the category's active-to date is
        /// before the reference date (2024-01-01). A later date, a null date or another subtype
        /// gives "".
        /// </summary>
        [Theory]
        [InlineData(ContinuingDisclosureSubType.Rating_Change, "2019-02-27", "(on 02/27/2019 category changed pursuant to Rule 15c2-12)")]
        [InlineData(ContinuingDisclosureSubType.Rating_Change, "2024-06-01", "")]
        [InlineData(ContinuingDisclosureSubType.Rating_Change, null, "")]
        [InlineData(ContinuingDisclosureSubType.BankLoanPre, "2019-02-27", "")]
        public void CategoryRuleChangeDisclaimer(ContinuingDisclosureSubType subType, string activeTo, string expected)
        {
            var data = new ContinuingDisclosureData { DisclosureSubType = subType, CategoryActiveToDate = D.N(activeTo) };

            Assert.Equal(expected, data.CategoryRuleChangeDisclaimer(D.T("2024-01-01")));
        }
    }

    [EnUs]
    public class FinancialReportingTests
    {
        [Fact]
        public void SubmissionSummary()
        {
            var submission = new FinancialReportingSubmission
            {
                Description = "Annual report", SubmissionId = "S1", FiscalYearEndMonth = 3, FiscalYearEndDay = 31,
                GAAPType = "GASB", OrganizationUrl = "http://127.0.0.1/", AssociatedSecurityType = "CUSIP6",
                GAAPAdditionalInformation = "note"
            };

            // Month 3 and day 31 render as "March 31".
            Assert.Equal("March 31", submission.FiscalYearEndMonthDay);
            Assert.Equal("Annual report (S1)", submission.SubmissionTitle);
            Assert.Equal("GASB", submission.FinancialStatementStandard);
            // OrganizationURLMissing is "" once a URL is set, and "No URL provided" when it is
            // not.
            Assert.Equal("", submission.OrganizationURLMissing);
            // CUSIP6 is shown as commercial paper.
            Assert.Equal("Commercial Paper (CUSIP-6 Based)", submission.AssociatedSecurityTypeDisplay);
            Assert.Equal("(note)", submission.GAAPAdditionalInformationDisplay);
            // Schedule information becomes visible only once DaysAfterFiscalYearEnd is set.
            Assert.False(submission.ScheduleInformationDisplayVisible);
            submission.DaysAfterFiscalYearEnd = 120;
            Assert.True(submission.ScheduleInformationDisplayVisible);

            var empty = new FinancialReportingSubmission();
            Assert.Equal("None", empty.FinancialStatementStandard);
            Assert.Equal("No URL provided", empty.OrganizationURLMissing);
        }

        [Theory]
        [InlineData("CUSIP9", "CUSIP-9 Based")]
        [InlineData("NONCUSIP", "Ineligible for CUSIP Number Assignment")]
        [InlineData("529", "529 Savings Plan")]
        [InlineData("ABLE", "ABLE Program")]
        [InlineData("OTHERMFS", "Other Municipal Fund Security")]
        public void AssociatedSecurityTypeDisplay(string code, string display)
        {
            Assert.Equal(display, new FinancialReportingSubmission { AssociatedSecurityType = code }.AssociatedSecurityTypeDisplay);
        }

        [Fact]
        public void UnknownAssociatedSecurityTypeThrows()
        {
            // An unknown code throws ArgumentException instead of returning an empty text.
            Assert.Throws<ArgumentException>(() => new FinancialReportingSubmission { AssociatedSecurityType = "XYZ" }.AssociatedSecurityTypeDisplay);
        }

        [Fact]
        public void SecurityTypeAndBindingContext()
        {
            // The list holds 037833100 twice.
            var cusips = new FinancialReportingSubmission { CUSIPList = { new SubmissionCUSIP("037833100"), new SubmissionCUSIP("594918104"), new SubmissionCUSIP("037833100") } };
            Assert.Equal("CUSIP9", cusips.DetermineSecurityType());
            Assert.Equal(SubmissionTypeContext.Cusip9Based, new FinancialReportingSubmissionDetailsBindingContext(cusips).SubmissionTypeContext);
            Assert.True(cusips.AreAnySecuritiesSelected());

            // Every copy of the CUSIP is removed, so only 594918104 is left.
            cusips.RemoveCUSIP9FromList("037833100");
            Assert.Equal(new[] { "594918104" }, cusips.CUSIPList.Select(c => c.ValidCUSIP9));

            var issues = new FinancialReportingSubmission { Issues = { new Issue { SecurityType = "NONCUSIP" }, new Issue { UserAdded = true } } };
            Assert.Equal("NONCUSIP", issues.DetermineSecurityType());
            Assert.Equal(SubmissionTypeContext.NonCusip9Based, new FinancialReportingSubmissionDetailsBindingContext(issues).SubmissionTypeContext);
            // UserAddedIssues returns the same Issue instance, filtered by its UserAdded flag.
            Assert.Same(issues.Issues[1], issues.UserAddedIssues.Single());
            Assert.Equal("OTHERMFS", new FinancialReportingSubmission { Issues = { new Issue { IssueType = "OTHERMFS" } } }.DetermineSecurityType());

            var none = new FinancialReportingSubmission();
            Assert.Null(none.DetermineSecurityType());
            Assert.False(none.AreAnyIssuesSelected());
            none.WithdrawnIssues.Add(new Issue());
            // Withdrawn issues also count as selected.
            Assert.True(none.AreAnyIssuesSelected());
        }

        /// <summary>
        /// Both kinds give BOTH and one kind gives its own name. With neither, a false declaration
        /// gives NO_G32_INFORMATION and a null one gives NONE.
        /// </summary>
        [Theory]
        [InlineData(true, true, null, "BOTH")]
        [InlineData(false, true, null, "FINANCIAL_REPORTING")]
        [InlineData(true, false, null, "G32_DISCLOSURE")]
        [InlineData(false, false, false, "NO_G32_INFORMATION")]
        [InlineData(false, false, null, "NONE")]
        public void G32AndFinancialReportingReportType(bool g32, bool fr, bool? declaration, string reportType)
        {
            var detail = new G32AndFinancialReportingSecurityDetail { G32DeclarationFlag = declaration };
            if (g32) detail.G32SecurityDetail = new G32SecurityDetail();
            if (fr) detail.FinancialReportingSecurityDetail.Add(new FinancialReportingSecurityDetail());

            Assert.Equal(reportType, detail.ReportType);
            Assert.Equal(g32, detail.HasG32);
            Assert.Equal(fr, detail.HasFR);
        }
    }
}
