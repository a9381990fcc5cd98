using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using Xunit;

namespace NorroRen.Tests.Model
{
    [EnUs]
    public class NewIssueWindowTests
    {
        /// <summary>
        /// Settable clock, so the window is tested against a fixed moment.
        /// </summary>
        private class FixedClock : ISystemClock
        {
            public DateTime Now { get; set; }
            public DateTime Today => Now.Date;
        }

        // With the settings' 25 days after and 90 days before closing, both bounds inclusive.
        [Theory]
        [InlineData("2024-06-10", true)]
        [InlineData("2024-06-05", true)]
        [InlineData("2024-06-04", false)]
        [InlineData("2024-05-01", false)]
        [InlineData("2024-09-28", true)]
        [InlineData("2024-09-29", true)]
        [InlineData("2024-09-29T12:00", false)]
        [InlineData(null, false)]
        public void IsNewIssueClosingDate(string closing, bool isNew)
        {
            // Now is June 30 at noon. June 5 is the earliest closing still new (June 5 + 25 = June
            // 30), and June 4 is out. At the far edge, midnight starting September 29 is in but
            // noon that day is out, so the time of day counts there. A null closing date is never
            // new.
            Assert.Equal(isNew, Issue.IsNewIssueClosingDate(new FixedClock { Now = D.T("2024-06-30T12:00") }, D.N(closing)));
        }

        // The properties ask the system clock.
        [Fact]
        public void NewIssuesAgainstTheSystemClock()
        {
            // These run against the real clock, so the offsets stay well clear of the window's
            // edges.
            var now = DateTime.Now;

            Assert.True(new Issue { ExpectedClosingDate = now.AddDays(-3) }.IsNewIssue);
            Assert.False(new Issue { ExpectedClosingDate = now.AddDays(-40) }.IsNewIssue);
            Assert.False(new Issue().IsNewIssue);
            Assert.True(new IssuerDetailsIssue { SettleDate = now.AddDays(30) }.IsNewIssue);
            // A closing date, when present, outweighs a settle date that alone would count as new.
            Assert.False(new IssuerDetailsIssue { ClosingDate = now.AddYears(-1), SettleDate = now }.IsNewIssue);
            Assert.True(new SecuritySearchInformation { SettleDate = now }.IsNewIssue);

            // IsNotClosed holds on the closing day itself and is false with no closing date.
            Assert.True(new Issue { ExpectedClosingDate = now.Date }.IsNotClosed());
            Assert.False(new Issue { ExpectedClosingDate = now.Date.AddDays(-1) }.IsNotClosed());
            Assert.False(new Issue().IsNotClosed());
        }

        [Fact]
        public void DateWhenIssueBecomesOld()
        {
            // 2024-06-10 + 25 days = 2024-07-05.
            Assert.Equal(D.T("2024-07-05"), new Issue { ExpectedClosingDate = D.T("2024-06-10") }.GetDateWhenIssueBecomesOld);
            Assert.Null(new Issue().GetDateWhenIssueBecomesOld);
        }
    }

    [EnUs]
    public class IssueDisplayTests
    {
        [Fact]
        public void IssueNames()
        {
            var issue = new Issue { IssuerName = "City", IssueName = "GO Bonds", State = "NY", DatedDate = D.T("2020-05-01") };
            Assert.Equal("City GO Bonds (NY), dated May 1, 2020", issue.CombinedIssueDataWithDatedDate);
            Assert.Equal("City GO Bonds (NY)", issue.CombinedIssueData);
            Assert.Equal("City GO Bonds", issue.SecurityDescription);
            Assert.Equal("City - GO Bonds", issue.SecurityDescription529);

            // Legal names win over the plain names. The Display forms HTML-encode and the
            // WithoutHtmlEncode forms do not.
            issue.LegalIssuerName = "City of <X>";
            issue.LegalIssueDescription = "<GO>";
            Assert.Equal("&lt;GO&gt;", issue.DisplayIssueName);
            Assert.Equal("<GO>", issue.DisplayIssueNameWithoutHtmlEncode);
            Assert.Equal("City of &lt;X&gt;", issue.DisplayIssuerName);
            Assert.Equal("City of <X>", issue.LegalIssuerNameOrIssuerName);

            var empty = new Issue();
            // Missing names give bracketed placeholders, which are encoded in the Display forms.
            Assert.Equal("<no issue name>", empty.DisplayIssueNameWithoutHtmlEncode);
            Assert.Equal("&lt;no issuer name&gt;", empty.DisplayIssuerName);
            // Without an issue name the " - " separator is dropped.
            Assert.Equal("Plan", new Issue { IssuerName = "Plan" }.SecurityDescription529);
            // IssueNotFound overrides a present issue name.
            Assert.Equal("<issue not found>", new Issue { IssueName = "x", IssueNotFound = true }.DisplayIssueNameWithoutHtmlEncode);
        }

        [Theory]
        [InlineData(null, null, "Unavailable")]
        [InlineData("2020-06-01", null, "06/01/2020")]
        [InlineData(null, "2035-06-01", "06/01/2035")]
        [InlineData("2020-06-01", "2020-06-01", "06/01/2020")]
        [InlineData("2020-06-01", "2035-06-01", "2020 to 2035")]
        public void MaturityDateRange(string first, string last, string expected)
        {
            // The same range rules hold for all three types. No dates gives "Unavailable", one
            // date or two equal dates give that date, and two different dates give only the years.
            Assert.Equal(expected, new EntityWithMaturityDateRange { InitialMaturityDate = D.N(first), FinalMaturityDate = D.N(last) }.MaturityDateRange);
            Assert.Equal(expected, new Issue { InitialMaturityDate = D.N(first), FinalMaturityDate = D.N(last) }.MaturityDateRange);
            Assert.Equal(expected, new IssuerDetailsIssue { FirstMaturityDate = D.N(first), LastMaturityDate = D.N(last) }.MaturityDateRange);
        }

        [Fact]
        public void PreSaleIssuesShowPosDatesAndNoMaturities()
        {
            // With Source 3 the range is blank even though a maturity date is set, and PosDate
            // replaces DatedDate.
            var posIssue = new Issue { Source = 3, DatedDate = D.T("2020-01-01"), PosDate = D.T("2019-12-01"), InitialMaturityDate = D.T("2021-01-01") };
            Assert.Equal("", posIssue.MaturityDateRange);
            Assert.Equal(D.T("2019-12-01"), posIssue.DatedDatePosDate);
            // Link text stays empty until a primary document with an id is attached.
            Assert.Equal("", posIssue.OsPosLinkText);
            posIssue.PrimaryDocument = new Document { DocumentId = "D1" };
            Assert.Equal("POS Available", posIssue.OsPosLinkText);

            var issue = new Issue { Source = 1, DatedDate = D.T("2020-01-01"), PrimaryDocument = new Document { DocumentId = "D1" } };
            Assert.Equal(D.T("2020-01-01"), issue.DatedDatePosDate);
            Assert.Equal("Available", issue.OsPosLinkText);
            // An issue counts as submitted with Source 1 or with an IssueId; Source 3 without an
            // id does not.
            Assert.True(issue.IsSubmitted);
            Assert.False(posIssue.IsSubmitted);
            Assert.True(new Issue { IssueId = "I1" }.IsSubmitted);
            Assert.False(new Issue().IsSubmitted);
        }

        [Fact]
        public void IssueIdentity()
        {
            // When IssueId is set it decides equality, even if the hashes differ. Otherwise
            // IssueHashId is compared.
            Assert.True(new Issue { IssueId = "I1" }.Equals(new Issue { IssueId = "I1", IssueHashId = "H2" }));
            Assert.False(new Issue { IssueId = "I1" }.Equals(new Issue { IssueId = "I2" }));
            Assert.True(new Issue { IssueHashId = "H1" }.Equals((object)new Issue { IssueHashId = "H1" }));
            // Two blank issues differ, but copying one's IssueGuid makes them equal.
            Assert.False(new Issue().Equals(new Issue()));
            var issue = new Issue();
            Assert.True(issue.Equals(new Issue { IssueGuid = issue.IssueGuid }));
            Assert.False(issue.Equals(null));
            // Equal issues hash alike, so Distinct keeps one.
            Assert.Single(new[] { new Issue { IssueId = "I1" }, new Issue { IssueId = "I1", IssueHashId = "H2" } }.Distinct());
            Assert.Single(new[] { new Issue { IssueHashId = "H1" }, new Issue { IssueHashId = "H1" } }.Distinct());

            // Only the NEWISSUE type is kept.
            var newIssues = Issue.GetNewIssueList(new List<Issue> { new Issue { IssueType = "NEWISSUE" }, new Issue { IssueType = "REMARKETING" } });
            Assert.Equal("NEWISSUE", newIssues.Single().IssueType);
        }

        [Fact]
        public void MaturityDatesFromSecurities()
        {
            var issue = new Issue();
            // A security without a maturity date is skipped. The earliest and latest of the rest
            // become the range, whatever their order.
            foreach (var date in new DateTime?[] { D.T("2030-06-01"), null, D.T("2025-06-01"), D.T("2040-06-01") })
                issue.SubmitterSecurities.Add(new SubmitterSecurity(new Security { SnapshotValues = { MaturityDateKbs = date } }));

            issue.SetMaturityDatesFromSecurities();

            Assert.Equal(D.T("2025-06-01"), issue.InitialMaturityDate);
            Assert.Equal(D.T("2040-06-01"), issue.FinalMaturityDate);

            // With no securities, existing dates are cleared rather than kept.
            var none = new Issue { InitialMaturityDate = D.T("2025-06-01") };
            none.SetMaturityDatesFromSecurities();
            Assert.Null(none.InitialMaturityDate);
            Assert.Null(none.FinalMaturityDate);
        }

        [Fact]
        public void IssuerDetailsIssueNamesAndDates()
        {
            // Name order is legal, then Sm, then the plain description. An empty string counts as
            // missing.
            var issue = new IssuerDetailsIssue { IssueDescription = "Desc", SmIssueDescription = "Sm", LegalIssueDescription = "Legal" };
            Assert.Equal("Legal", issue.DisplayIssueName);
            issue.LegalIssueDescription = null;
            Assert.Equal("Sm", issue.DisplayIssueName);
            issue.SmIssueDescription = "";
            Assert.Equal("Desc", issue.DisplayIssueNameNoDefault);
            Assert.Equal("&lt;no issue name&gt;", new IssuerDetailsIssue().DisplayIssueName);

            var dated = new IssuerDetailsIssue { DatedDateUser = D.T("2021-01-01"), SmDatedDate = D.T("2020-01-01"), DatedDate = D.T("2019-01-01"), PosDate = D.T("2018-01-01") };
            // Normally the Sm dated date beats the user one.
            Assert.Equal(D.T("2020-01-01"), dated.CalcDatedDate());
            dated.SmDatedDate = null;
            Assert.Equal(D.T("2019-01-01"), dated.DatedDatePosDate);
            // For CUSIP6 and NONCUSIP types the user-entered dated date wins instead.
            dated.SecurityType = "CUSIP6";
            Assert.Equal(D.T("2021-01-01"), dated.CalcDatedDate());
            dated.SecurityType = "NONCUSIP";
            Assert.Equal(D.T("2021-01-01"), dated.DatedDatePosDate);
            // A primary-offering source makes it a POS issue, and PosDate then takes over.
            dated.Source = (int)SelectIssuesSource.PrimaryOffering;
            Assert.True(dated.IsPosIssue);
            Assert.Equal(D.T("2018-01-01"), dated.DatedDatePosDate);
            Assert.False(dated.DocumentAvailable);
        }

        [Fact]
        public void SearchResultAndIssuerDisplay()
        {
            var info = new SecuritySearchInformation { IssuerName = "A&B" };
            Assert.Equal("A&amp;B", info.DisplayIssuerName);
            Assert.Equal("&lt;no issuer name&gt;", new SecuritySearchInformation().DisplayIssuerName);
            Assert.Equal("&lt;no issue name&gt;", info.IssueNameDisplay);
            info.IssueName = "GO";
            Assert.Equal("GO", info.IssueNameDisplay);

            // The hash serves as identifier only at full length. Here 32 characters are used and a
            // 5-character one is not, while IssueId outranks both.
            Assert.Equal("", info.IssueIdentifier);
            info.IssueHash = "short";
            Assert.Equal("", info.IssueIdentifier);
            info.IssueHash = new string('A', 32);
            Assert.Equal(info.IssueHash, info.IssueIdentifier);
            info.IssueId = "I1";
            Assert.Equal("I1", info.IssueIdentifier);
            Assert.False(info.IsSubmitted);
            info.Source = 1;
            Assert.True(info.IsSubmitted);

            // An issuer with no name or state and no securities shows placeholders, with "-" for
            // state.
            var withSecurities = new IssuerWithSecurities { Issuer = new Issuer() };
            Assert.Equal("&lt;no securities&gt;", withSecurities.DisplaySubmitterSecuritiesCount);
            Assert.Equal("&lt;no issuer found&gt;", withSecurities.DisplayIssuerName);
            Assert.Equal("-", withSecurities.DisplayState);
            withSecurities.Issuer = new Issuer { IssuerName = "City", State = "NY" };
            withSecurities.SubmitterSecurities.Add(new SubmitterSecurity());
            Assert.Equal("1", withSecurities.DisplaySubmitterSecuritiesCount);
            Assert.Equal("City", withSecurities.DisplayIssuerName);
            Assert.Equal("NY", withSecurities.DisplayState);
        }

        [Fact]
        public void IssuerNames()
        {
            var issuer = new Issuer { Cusip6 = "037833", IssuerName = "Long Name" };

            // A name longer than the limit is cut to that many characters plus "...". A name
            // exactly at the limit is left whole.
            Assert.Equal("Long...", issuer.GetShortName(4));
            Assert.Equal("Long Name", issuer.GetShortName(9));
            Assert.Equal("Long Name", issuer.LegalIssuerNameOrIssuerName);
            issuer.LatestLegalIssuerName = "Legal Name";
            Assert.Equal("Legal Name", issuer.LegalIssuerNameOrIssuerName);
            // Issuers are equal on Cusip6 alone, regardless of names.
            Assert.Equal(issuer, new Issuer { Cusip6 = "037833" });
            Assert.NotEqual(issuer, new Issuer { Cusip6 = "594918" });
        }
    }

    [EnUs]
    public class SecurityListTests
    {
        private static SubmitterSecurity Sec(string cusip, string status, decimal? principal = null, decimal? parUnderwritten = null)
        {
            return new SubmitterSecurity(status, true, new Security(cusip) { MaturityPrincipalAmount = principal, ParValueUnderwritten = parUnderwritten });
        }

        [Fact]
        public void UnderwrittenParAndCusips()
        {
            // UW adds its full principal (1,000,000). PARTUW adds its par underwritten (250,000),
            // not its principal. NOTUSED adds nothing. Total 1,250,000.
            var issue = new Issue
            {
                SubmitterSecurities = { Sec("037833100", "UW", 1000000m), Sec("594918104", "PARTUW", 900000m, 250000m), Sec("38259P508", "NOTUSED", 5m, 5m) }
            };

            Assert.Equal(1250000m, issue.CalculatedParValueUnderwritten);
            // The CUSIP string lists every security, NOTUSED included, joined by "|".
            Assert.Equal("037833100|594918104|38259P508", issue.GetIssueStringOfCusips());
            // The lookup ignores letter case.
            Assert.True(issue.ContainsCusip("38259p508"));
            Assert.False(issue.ContainsCusip("459200101"));
        }

        [Fact]
        public void InitialOfferingPricesKeptOnlyWhenOneIsSubmitted()
        {
            // Only the in-submission security has no price, so the flag is false. Every price is
            // then cleared, the other security's 99.5 included.
            var issue = new Issue { Securities = { new Security { InitialOfferingPrice = 99.5 }, new Security { InSubmission = true } } };
            issue.CalcIncludeInitialOfferingPriceYield();
            Assert.False(issue.IncludeInitialOfferingPriceYield);
            Assert.All(issue.Securities, s => Assert.Null(s.InitialOfferingPrice));

            issue.Securities[1].InitialOfferingPrice = 100.0;
            // Restored because the previous call cleared it.
            issue.Securities[0].InitialOfferingPrice = 99.5;
            issue.CalcIncludeInitialOfferingPriceYield();
            Assert.True(issue.IncludeInitialOfferingPriceYield);
            Assert.Equal(99.5, issue.Securities[0].InitialOfferingPrice);
        }

        [Fact]
        public void NiidsUpdates()
        {
            var issue = new Issue { Securities = { new Security() } };
            Assert.False(issue.AnyNiidsFieldUpdated());
            issue.Securities[0].MaturityDateUpdated = true;
            Assert.True(issue.AnyNiidsFieldUpdated());
            // A flag on the issue itself counts as well as one on any security.
            Assert.True(new Issue { StateUpdated = true }.AnyNiidsFieldUpdated());
        }

        [Fact]
        public void SubmitterSecurityLists()
        {
            var list = new List<SubmitterSecurity> { Sec("037833100", "UW"), Sec("594918104", "NOTUSED"), Sec("38259P508", null), Sec("459200101", "REMARKETED"), Sec("92826C839", "UWONISSUE") };

            // UW, REMARKETED and a null status count as underwritten, while NOTUSED and UWONISSUE
            // are dropped.
            Assert.Equal(new[] { "037833100", "38259P508", "459200101" }, SubmitterSecurity.GetUnderwrittenSubmitterSecurities(list).Select(s => s.Security.Cusip9));
            // The membership check ignores status.
            Assert.True(SubmitterSecurity.IsSecurityInList("594918104", list));
            Assert.False(SubmitterSecurity.IsSecurityInList("594918105", list));

            var securities = SubmitterSecurity.GetSecurities(list);
            Assert.Equal(list.Select(s => s.Security), securities);
            // A null list gives an empty result, not null.
            Assert.Empty(SubmitterSecurity.GetSecurities(null));
            Assert.Equal(securities, SubmitterSecurity.GetSubmitterSecurities(securities).Select(s => s.Security));
            // Submitter securities are equal on CUSIP alone, whatever their status.
            Assert.True(Sec("037833100", "UW").Equals(Sec("037833100", "NOTUSED")));
            Assert.False(Sec("037833100", "UW").Equals(Sec("594918104", "UW")));
        }

        [Fact]
        public void SecurityFromText()
        {
            var issue = new Issue();
            // An eight-character CUSIP gets its check digit appended, and amounts with comma
            // separators are parsed.
            var submitterSecurity = new SubmitterSecurity("03783310", "06/01/2030", "5.25", "1,000,000", "99.5", "UW", "2030 serial", issue, true);

            var security = submitterSecurity.Security;
            Assert.Equal("UW", submitterSecurity.CusipStatus);
            Assert.True(submitterSecurity.IsSubmitterAddedSecurity);
            Assert.Equal("037833100", security.Cusip9);
            Assert.Equal(D.T("2030-06-01"), security.MaturityDate);
            Assert.Equal(5.25, security.InterestRate);
            Assert.Equal(1000000m, security.MaturityPrincipalAmount);
            Assert.Equal(99.5, security.InitialOfferingPrice);
            Assert.Equal("2030 serial", security.MaturityDescription);
            Assert.Same(issue, security.Issue);
            // A short CUSIP with an empty date leaves MaturityDate null.
            Assert.Null(new Security("038", "", "", "", "", "", null).MaturityDate);
            // The setter stores a short CUSIP as given.
            Assert.Equal("03783", new Security { Cusip9 = "03783" }.Cusip9);
        }

        [Fact]
        public void SecurityIdentity()
        {
            var security = new Security("037833100") { MaturityDate = D.T("2030-06-01") };

            // Equality needs both CUSIP and maturity date, but the hash code follows the CUSIP
            // only. Unequal securities can therefore share a hash.
            Assert.Equal(new Security("037833100") { MaturityDate = D.T("2030-06-01") }, security);
            Assert.NotEqual(new Security("037833100"), security);
            Assert.Equal(new Security("037833100").GetHashCode(), security.GetHashCode());
            Assert.False(security.ExistsInSecurityMaster);
            Assert.True(new Security { Cusip6 = "037833", CusipIssueCode = "10" }.ExistsInSecurityMaster);
            Assert.True(security.IsOriginalCusip);
            // Recording a refunded original makes the security no longer original.
            security.OriginalCusip9OfRefundedSecurity = "594918104";
            Assert.False(security.IsOriginalCusip);
        }

        [Fact]
        public void NewSecurityForARefundedCusip()
        {
            var issue = new Issue();
            var original = new SubmitterSecurity(new Security("037833100") { Issue = issue }) { TransactionId = "T1", IssueGuid = "G1" };

            // With no security given, one is built from the new CUSIP, split into six-character
            // base, two-character issue code and check digit. Transaction, guid and issue come
            // from the original.
            var created = SubmitterSecurity.CreateBasedOnNewCusip(original, null, "594918104");

            Assert.Equal("T1", created.TransactionId);
            Assert.Equal("G1", created.IssueGuid);
            Assert.Equal("594918104", created.Security.Cusip9);
            Assert.Equal("594918", created.Security.Cusip6);
            Assert.Equal("4", created.Security.CusipCheckDigit);
            Assert.Equal("10", created.Security.CusipIssueCode);
            Assert.Same(issue, created.Security.Issue);
            Assert.Equal("037833100", created.Security.OriginalCusip9OfRefundedSecurity);

            var given = new Security("38259P508") { NewCusip9OfRefundedSecurity = "X", NewCusip9OfUnrefundedBalance = "Y" };
            // A given security is used as is and the CUSIP argument is ignored. Its new-CUSIP
            // fields are cleared, and the original CUSIP is recorded.
            created = SubmitterSecurity.CreateBasedOnNewCusip(original, given, "ignored");
            Assert.Same(given, created.Security);
            Assert.Equal("38259P508", given.Cusip9);
            Assert.Null(given.NewCusip9OfRefundedSecurity);
            Assert.Null(given.NewCusip9OfUnrefundedBalance);
            Assert.Equal("037833100", given.OriginalCusip9OfRefundedSecurity);
        }
    }

    [EnUs]
    public class SelectionTreeTests
    {
        private static Issue IssueWith(params SubmitterSecurity[] securities)
        {
            return new Issue { IssueName = "GO", SubmitterSecurities = securities.ToList() };
        }

        // Select-all pushes down; the getter re-reads the leaves.
        [Fact]
        public void SelectAllForContinuingDisclosure()
        {
            // With nothing selected, every level reports false and the first selected name is
            // empty.
            var issuer = new Issuer { IssueList = { IssueWith(new SubmitterSecurity(), new SubmitterSecurity()), IssueWith(new SubmitterSecurity(), new SubmitterSecurity()) } };
            var grouping = new SecurityGrouping { Issuers = { issuer } };

            Assert.False(grouping.AllSelectedForContinuingDisclosure);
            Assert.False(issuer.AreAnyIssuesSelectedForContinuingDisclosure());
            Assert.Equal("", issuer.GetFirstNonNullIssueNameSelectedForCD());

            grouping.AllSelectedForContinuingDisclosure = true;
            Assert.All(issuer.IssueList.SelectMany(i => i.SubmitterSecurities), s => Assert.True(s.SelectedForContinuingDisclosure));
            Assert.True(issuer.AllSelectedForContinuingDisclosure);
            Assert.True(grouping.AllSelectedForContinuingDisclosure);
            Assert.Equal("GO", issuer.GetFirstNonNullIssueNameSelectedForCD());

            // Clearing one leaf turns off all-selected on its issue and issuer.
            issuer.IssueList[1].SubmitterSecurities[0].SelectedForContinuingDisclosure = false;
            Assert.False(issuer.AllSelectedForContinuingDisclosure);
            Assert.False(issuer.IssueList[1].AllSelectedForContinuingDisclosure);
            Assert.True(issuer.IssueList[1].AreAnySecuritiesSelectedForContinuingDisclosure);
            Assert.Single(issuer.IssueList[1].GetSubmitterSecuritiesSelectedForContinuingDisclosure());
            // Any issue with at least one selected security is counted.
            Assert.Equal(2, issuer.GetIssuesSelectedForContinuingDisclosure().Count);
            Assert.True(issuer.AreAnyIssuesSelectedForContinuingDisclosure());

            // Empty containers report not all selected.
            Assert.False(new Issuer().AllSelectedForContinuingDisclosure);
            Assert.False(new SecurityGrouping().AllSelectedForContinuingDisclosure);
            Assert.False(new Issue().AllSelectedForContinuingDisclosure);
        }

        [Fact]
        public void SelectAllForFinancialReport()
        {
            var issuer = new Issuer { IssueList = { IssueWith(new SubmitterSecurity()), IssueWith(new SubmitterSecurity()) } };

            issuer.AllSelectedForFinancialReport = true;
            Assert.True(issuer.AllSelectedForFinancialReport);
            // Financial-report and continuing-disclosure selections are kept apart.
            Assert.False(issuer.AllSelectedForContinuingDisclosure);

            // Setting an issue pushes the value to its own securities only.
            issuer.IssueList[0].AllSelectedForFinancialReport = false;
            Assert.False(issuer.IssueList[0].SubmitterSecurities[0].SelectedForFinancialReport);
            Assert.False(issuer.AllSelectedForFinancialReport);
            Assert.True(issuer.IssueList[1].AllSelectedForFinancialReport);

            issuer.AllSelectedForFinancialReport = false;
            Assert.False(issuer.IssueList[1].SubmitterSecurities[0].SelectedForFinancialReport);
        }
    }

    [EnUs]
    public class SubmissionTests
    {
        [Fact]
        public void CusipLookups()
        {
            // A security with an empty CUSIP is left out of the CUSIP lists.
            var first = new Issue { IssueId = "I1", SubmitterSecurities = { new SubmitterSecurity(new Security("037833100")), new SubmitterSecurity(new Security("")) } };
            var second = new Issue { IssueId = "I2", SubmitterSecurities = { new SubmitterSecurity(new Security("594918104")) { IsSubmitterAddedSecurity = true } } };
            var submission = Submission.New.WithIssue(first).WithIssue(second).WithSubmissionId("S1").WithType("PM").WithStatus("DRAFT");

            Assert.Equal("037833100|594918104", submission.GetCusip9ListAsString);
            Assert.Equal(new[] { "037833100", "594918104" }, submission.GetCusip9List);
            Assert.Same(second.SubmitterSecurities[0], submission.FindCusipByCusip9("594918104"));
            Assert.Null(submission.FindCusipByCusip9("38259P508"));
            Assert.Same(first, submission.GetIssueByCusip("037833100"));
            Assert.Same(second, submission.GetIssueByIssueId("I2"));
            Assert.Null(submission.GetIssueByIssueId("I3"));
            Assert.Equal(new[] { "S1", "PM", "DRAFT" }, new[] { submission.SubmissionId, submission.Type, submission.Status });

            // Submitter-added securities become UW and go off the rollup, while the others are put
            // on it.
            submission.SetOnIssueOnRollupForAddedCusips();
            Assert.Equal("UW", second.SubmitterSecurities[0].CusipStatus);
            Assert.False(second.SubmitterSecurities[0].OnRollup);
            Assert.True(first.SubmitterSecurities[0].OnRollup);
        }

        [Fact]
        public void DocumentsAndRefundingIssues()
        {
            var refunding = new Issue { IssueId = "R1" };
            var document = new Document { DocumentId = "D1", RefundingIssues = { refunding } };
            // WithDocuments(null) leaves the documents already set in place.
            var submission = new Submission { RefundingIssues = { refunding, new Issue { IssueId = "R2" } } }
                .WithDocuments(new[] { document, new Document { DocumentId = "D2" } }).WithDocuments(null);

            Assert.Same(document, submission.GetDocumentByDocumentId("D1"));
            Assert.Null(submission.GetDocumentByDocumentId("D3"));
            Assert.True(submission.ContainsRefundingIssue("R1"));

            // Removal also reaches the document that held the same refunding issue.
            submission.RemoveRefundingIssue("R1");
            Assert.False(submission.ContainsRefundingIssue("R1"));
            Assert.Empty(document.RefundingIssues);
            Assert.Same(submission.RefundingIssues.Single(), submission.GetRefundingIssueByIssueId("R2"));
        }

        [Fact]
        public void UnderwriterSpread()
        {
            // The spread 0.75 shows as a percent and 125,000 as dollars. No spread gives null.
            Assert.Equal("0.75 %", new Submission { UnderwriterSpread = 0.75m }.UnderwriterSpreadBasisPoint);
            Assert.Equal("$125,000.00", new Submission { UnderwriterSpread = 125000m }.UnderwriterSpreadBasisPoint);
            Assert.Null(new Submission().UnderwriterSpreadBasisPoint);
        }
    }
}
