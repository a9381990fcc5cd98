using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.BusinessModel.Validation;
using Xunit;

namespace NorroRen.Tests.Model
{
    [EnUs]
    public class CusipValidatorTests
    {
        // Normalised, checked and completed CUSIPs.
        [Theory]
        [InlineData("037833100", true, true, "037833100")]
        [InlineData("03783310", true, true, "037833100")]
        [InlineData("03783310", true, false, null)]
        [InlineData("037833105", true, true, null)]
        [InlineData("037833", true, true, "037833")]
        [InlineData("037833", false, true, null)]
        [InlineData("0378-33 10-0", true, true, "037833100")]
        [InlineData("38259p508", true, true, "38259P508")]
        [InlineData("92826C839", true, true, "92826C839")]
        [InlineData("A37833100", true, true, null)]
        [InlineData("0378331", true, true, null)]
        [InlineData("037833!00", true, true, null)]
        [InlineData("\u0660\u0663\u0667833", true, true, null)]
        [InlineData("\u0660\u0663\u066783310", true, true, null)]
        [InlineData(null, true, true, null)]
        public void GetValidCusip(string cusip, bool cusip6Valid, bool cusip8Valid, string expected)
        {
            // Eight characters gain a computed check digit only when cusip8Valid is true
            // ("03783310" becomes "037833100"). Nine characters must already carry the right
            // digit, so "037833105" is refused. Six characters pass only with cusip6Valid. Hyphens
            // and spaces are dropped and letters upper-cased before checking. Seven characters,
            // punctuation and non-ASCII digits all fail.
            var validator = new CusipValidator(cusip, cusip6Valid, cusip8Valid);

            Assert.Equal(expected, validator.GetValidCusip());
            // IsValid must agree with GetValidCusip returning non-null, so the two checks have to
            // change together.
            Assert.Equal(expected != null, validator.IsValid());
        }

        [Theory]
        [InlineData("03783310", '0')]
        [InlineData("59491810", '4')]
        [InlineData("38259P50", '8')]
        [InlineData("92826C83", '9')]
        [InlineData("45920010", '1')]
        public void CheckDigit(string cusip8, char digit)
        {
            // The expected digits follow the standard CUSIP sum, doubling every second character.
            // For "03783310" that gives 0+6+7+(1+6)+3+6+1+0 = 30, and (10 - 30 mod 10) mod 10 = 0.
            Assert.Equal(digit, new CusipValidator(cusip8).CheckDigit);
        }

        [Fact]
        public void PartsOfACusip()
        {
            // GetCusip6 takes the first six characters of any longer input and gives null below
            // six.
            Assert.Equal("037833", new CusipValidator("03783310").GetCusip6());
            Assert.Null(new CusipValidator("0378").GetCusip6());
            // The issue part is characters seven and eight, so a bare six-character CUSIP has
            // none.
            Assert.Equal("10", new CusipValidator("037833100").GetCusipIssue());
            Assert.Null(new CusipValidator("037833").GetCusipIssue());
            Assert.True(CusipValidator.IsValidCusip9("037833100"));
            // By default an eight-character input counts as a valid CUSIP-9 because its check
            // digit is filled in; passing false turns that off.
            Assert.True(CusipValidator.IsValidCusip9("03783310"));
            Assert.False(CusipValidator.IsValidCusip9("03783310", false));
            Assert.False(CusipValidator.IsValidCusip9("037833"));
        }
    }

    [EnUs]
    public class SearchFormTests
    {
        // Quoted phrases stay whole; punctuation and ampersands split words.
        [Theory]
        [InlineData("\"new york\" bonds & water-sewer 2020", "new york|bonds|water|sewer|2020")]
        [InlineData("\u201cnew york\u201d bonds", "new york|bonds")]
        [InlineData("gen.oblig a.b. c", "gen.oblig|a.b|c")]
        [InlineData("  ", "")]
        public void SearchTerms(string expression, string terms)
        {
            // Straight and curly quotes both keep a phrase whole. Hyphens and "&" split words.
            // Inner periods stay but a trailing one goes ("a.b." gives "a.b"). Blank input yields
            // no terms.
            Assert.Equal(terms, string.Join("|", SearchTermParser.ParseTerms(expression)));
        }

        [Fact]
        public void CdFormDerivesCusipsTermsAndRowWindow()
        {
            // The row window runs from 1 to the requested count plus one: 100 gives 1..101, and
            // the parameterless form gives 1..1000001.
            var form = new CDSearchCriteriaForm(100) { CUSIP = "03783310", IssuerName = "new york & water", IssueDescription = "&" };

            // An eight-character CUSIP fills CUSIP9 with its check digit and leaves CUSIP6 empty;
            // the two never both hold a value.
            Assert.Equal("037833100", form.CUSIP9);
            Assert.Equal("", form.CUSIP6);
            // Terms are upper-cased and the "&" is dropped rather than kept as a term.
            Assert.Equal("NEW|YORK|WATER", form.IssuerNameSearchTerm);
            // A description made only of separators gives null here, not an empty string.
            Assert.Null(form.IssueDescriptionSearchTerm);
            Assert.Equal(1, form.MinRowNum);
            Assert.Equal(101, form.MaxRowNum);

            // Both derived CUSIPs are recomputed whenever CUSIP is set again.
            form.CUSIP = "037833";
            Assert.Equal("037833", form.CUSIP6);
            Assert.Equal("", form.CUSIP9);
            Assert.Equal(1000001, new CDSearchCriteriaForm().MaxRowNum);
        }

        /// <summary>
        /// Dates are read month first: "01/02/2024" is 2 January.
        /// </summary>
        [Theory]
        [InlineData("01/02/2024", "03/31/2024", "2024-01-02", "2024-03-31")]
        [InlineData(null, "03/31/2024", "2024-03-31", "2024-03-31")]
        [InlineData("01/02/2024", "", "2024-01-02", "2024-01-02")]
        [InlineData("", null, null, null)]
        public void CdFormDatesFallBackOnEachOther(string begin, string end, string expectedBegin, string expectedEnd)
        {
            // A missing end of either range takes the other end's value, and null and "" count the
            // same. With both ends missing the dates stay null.
            var form = new CDSearchCriteriaForm
            {
                PeriodDateBeginString = begin, PeriodDateEndString = end,
                PostingDateBeginString = begin, PostingDateEndString = end
            };

            Assert.Equal(D.N(expectedBegin), form.PeriodDateBegin);
            Assert.Equal(D.N(expectedEnd), form.PeriodDateEnd);
            Assert.Equal(D.N(expectedBegin), form.PostingDateBegin);
            Assert.Equal(D.N(expectedEnd), form.PostingDateEnd);
        }

        [Fact]
        public void CdFormSummaries()
        {
            // These strings are compared character for character, including the double space
            // before "<br/>" after a period range. Values are HTML-encoded ("A&B" becomes
            // "A&amp;B") and security type codes are shown by their display text.
            Assert.Equal("<strong>Disclosure Type</strong>: Event Filing, <strong>Disclosure Category</strong>: Rating Change<br/>"
                + "<strong>CUSIP</strong>: 037833, <strong>State</strong>: NY<br/><strong>Issuer Name</strong>: A&amp;B<br/>"
                + "<strong>Posting Date</strong>: 01/02/2024<br/><strong>Security Type</strong>: Commercial Paper",
                new CDSearchCriteriaForm
                {
                    DisclosureTypeDisplayValue = "Event Filing", DisclosureType = "EVENT", DisclosureCategoryDisplayValue = "Rating Change",
                    CUSIP = "037833", State = "NY", IssuerName = "A&B", PostingDateBeginString = "01/02/2024", SecurityType = "CUSIP6"
                }.GetStringValues());

            Assert.Equal("<strong>Disclosure Type</strong>: Annual Financial<br/><strong>Issue Description</strong>: GO Bonds<br/>"
                + "<strong>Period Date Range</strong>: 01/01/2023 - 12/31/2023  <br/>"
                + "<strong>Posting Date Range</strong>: 01/02/2024 - 01/05/2024<br/><strong>Security Type</strong>: 529 Savings Plan",
                new CDSearchCriteriaForm
                {
                    DisclosureTypeDisplayValue = "Annual Financial", IssueDescription = "GO Bonds",
                    PeriodDateBeginString = "01/01/2023", PeriodDateEndString = "12/31/2023",
                    PostingDateBeginString = "01/02/2024", PostingDateEndString = "01/05/2024", SecurityType = "529"
                }.GetStringValues());

            // With only one end given, the label drops "Range" and a single date is shown.
            Assert.Equal("<strong>Disclosure Type</strong>: Any<br/><strong>State</strong>: NY<br/>"
                + "<strong>Issuer Name</strong>: City, <strong>Issue Description</strong>: Water<br/>"
                + "<strong>Period Date</strong>: 03/31/2024 <br/>",
                new CDSearchCriteriaForm
                {
                    DisclosureTypeDisplayValue = "Any", State = "NY", IssuerName = "City", IssueDescription = "Water",
                    PeriodDateEndString = "03/31/2024"
                }.GetStringValues());

            // A date that does not parse leaves its line out.
            Assert.Equal("<strong>Disclosure Type</strong>: <br/>", new CDSearchCriteriaForm { PeriodDateBeginString = "01/01/2023", PeriodDateEndString = "later" }.GetStringValues());
            // An unparseable begin date alone also drops the line, while the Disclosure Type label
            // is always written.
            Assert.Equal("<strong>Disclosure Type</strong>: <br/>", new CDSearchCriteriaForm { PostingDateBeginString = "soon" }.GetStringValues());
        }

        [Theory]
        [InlineData("CUSIP6", "Commercial Paper")]
        [InlineData("CUSIP9", "CUSIP-9")]
        [InlineData("NO_ASSOCIATED_SECURITY", "No Associated Securities")]
        [InlineData("NONCUSIP", "Ineligible for CUSIP Number Assignment")]
        [InlineData("529", "529 Savings Plan")]
        [InlineData("OTHERMFS", "Other Municipal Fund Security")]
        [InlineData("XYZ", null)]
        public void CdSecurityTypeDisplay(string code, string text)
        {
            // An unknown code gives null rather than echoing the code.
            Assert.Equal(text, CDSearchCriteriaForm.CDSearchSecurityTypeDisplayValue(code));
        }

        [Fact]
        public void PreSaleFormCriteriaAndTerms()
        {
            Assert.False(new PreSaleSearchCriteriaForm().CriteriaSpecified());
            // Any single field counts as a criterion, even just the end of a date range.
            Assert.True(new PreSaleSearchCriteriaForm { DatedDateEndString = "06/01/2024" }.CriteriaSpecified());
            Assert.True(new PreSaleSearchCriteriaForm { Cusip6 = "037833" }.CriteriaSpecified());

            var form = new PreSaleSearchCriteriaForm { IssuerName = "ny city", POSDateEndString = "05/15/2024" };
            Assert.Equal(new[] { "NY", "CITY" }, form.IssuerNameSearchTerms);
            // This form gives an empty list where the CD form gives null, so callers must handle
            // each differently.
            Assert.Empty(form.IssueDescSearchTerms);
            // A lone end date fills the begin date too, while untouched ranges stay null.
            Assert.Equal(D.T("2024-05-15"), form.POSDateBegin);
            Assert.Equal(D.T("2024-05-15"), form.POSDateEnd);
            Assert.Null(form.PostingDateBegin);
            Assert.Equal(1, form.MinRowNum);
            // This form's default window is 1..10000, unlike the CD form's.
            Assert.Equal(10000, form.MaxRowNum);
        }

        [Fact]
        public void PreSaleFormSummaries()
        {
            Assert.Equal("<strong>CUSIP</strong>: 037833, <strong>State</strong>: NY<br/><strong>Issuer Name</strong>: City<br/>"
                + "<strong>Posting Date Range</strong>: 01/02/2024 - 01/05/2024 <br/>",
                new PreSaleSearchCriteriaForm
                {
                    Cusip6 = "037833", State = "NY", IssuerName = "City",
                    PostingDateBeginString = "01/02/2024", PostingDateEndString = "01/05/2024"
                }.GetStringValues());

            Assert.Equal("<strong>Issue Description</strong>: A&amp;B<br/><strong>Dated Date</strong>: 06/01/2024 <br/>"
                + "<strong>Preliminary Official Statement Date Range</strong>: 05/01/2024 - 05/15/2024  <br/>",
                new PreSaleSearchCriteriaForm
                {
                    IssueDescription = "A&B", DatedDateBeginString = "06/01/2024",
                    POSDateBeginString = "05/01/2024", POSDateEndString = "05/15/2024"
                }.GetStringValues());

            // ToString puts the colon inside <strong> and separates with commas, while
            // GetStringValues puts it outside and separates with <br/>. Keep the two formats
            // apart.
            Assert.Equal("<strong>Issuer Name:</strong> A&amp;B, <strong>State:</strong> NY, <strong>CUSIP-6:</strong> 037833, "
                + "<br/><strong>Posting Date:</strong> 01/02/2024 - 01/05/2024",
                new PreSaleSearchCriteriaForm
                {
                    IssuerName = "A&B", State = "NY", Cusip6 = "037833",
                    PostingDateBeginString = "01/02/2024", PostingDateEndString = "01/05/2024"
                }.ToString());

            // A lone end date is shown as a single date without "Range".
            Assert.Equal("<strong>Dated Date:</strong> 06/01/2024", new PreSaleSearchCriteriaForm { DatedDateEndString = "06/01/2024" }.ToString());
            // One unparseable end hides the whole range, leaving an empty summary.
            Assert.Equal("", new PreSaleSearchCriteriaForm { DatedDateBeginString = "06/01/2024", DatedDateEndString = "later" }.GetStringValues());
        }

        [Fact]
        public void ArsVrdoFormSummaries()
        {
            // A negative rate is shown in parentheses without its sign ("-1.5" becomes "(1.5)").
            // For VRDO the date label is "Reset Date"; for ARS it is "Auction Date".
            Assert.Equal("<strong>CUSIP:</strong> 037833100, <strong>State:</strong> NY, <strong>Rate Type:</strong> Set by Agent, Maximum Rate, "
                + "<br/><strong>Auction Participants:</strong> Program Dealer, <strong>Reset Date:</strong> 01/01/2024 - 01/31/2024, "
                + "<strong>Interest Rate:</strong> (1.5)",
                new ArsVrdoSearchCriteriaForm
                {
                    SearchType = ArsVrdoSearchType.VRDO, Cusip = "037833100", State = "NY",
                    SetByAgentRateType = "R", MaximumRateRateType = "M",
                    AuctionDateBegin = "01/01/2024", AuctionDateEnd = "01/31/2024", InterestRateBegin = "-1.5",
                    AuctionParticipantDealer = true
                }.ToString());

            // Equal begin and end rates collapse to a single value, and a begin date alone shows
            // one date.
            Assert.Equal("<strong>Auction Participants:</strong> Issuer/Conduit Borrower, Investor, "
                + "<strong>Liquidity Facility Type:</strong> Letter of Credit, Self Liquidity, "
                + "<strong>Identity of Liquidity Provider:</strong> Bank, <br/><strong>Auction Date:</strong> 01/01/2024, "
                + "<strong>Minimum Rate:</strong> 1",
                new ArsVrdoSearchCriteriaForm
                {
                    SearchType = ArsVrdoSearchType.ARS, AuctionParticipantIssuer = true, AuctionParticipantCustomer = true,
                    LiquidityFacilityLetterOfCredit = true, LiquidityFacilitySelfLiquidity = true,
                    LiquidityFacilityProviderIdentity = "Bank", AuctionDateBegin = "01/01/2024",
                    MinimumRateBegin = "1", MinimumRateEnd = "1"
                }.ToString());

            // An empty form writes nothing at all, not even labels.
            Assert.Equal("", new ArsVrdoSearchCriteriaForm().ToString());
            Assert.Equal("<strong>State:</strong> A&amp;B", new ArsVrdoSearchCriteriaForm { State = "A&B" }.ToString());
        }
    }

    [EnUs]
    public class ArsVrdoDisplayTests
    {
        [Theory]
        [InlineData("A", "Set by Auction", "A.png")]
        [InlineData("h", "All Hold Rate", "h.png")]
        [InlineData("M", "Maximum Rate", "M.png")]
        [InlineData("f", "Set by Formula", "f.png")]
        [InlineData("R", "Set by Agent", "R.png")]
        [InlineData("X", null, "")]
        public void RateTypeTexts(string code, string description, string image)
        {
            // An unknown code gives a null description but an empty alt text and image name.
            Assert.Equal(description, RateResetMarketActivity.GetRateTypeDescription(code));
            Assert.Equal(description ?? "", ARSVRDOTradeTypeImageHelper.GetImageAlt(code));
            // The image name is the code plus ".png" with the code's case kept, so "h" and "M" map
            // to different files.
            Assert.Equal(image, ARSVRDOTradeTypeImageHelper.GetImageUrl(code));

            var activity = new RateResetMarketActivity { RateType = code };
            Assert.Equal(description, activity.RateTypeDescription);
            Assert.Equal(image, activity.RateTypeImageUrl);
            Assert.Equal(image, ARSVRDOTradeTypeImageHelper.GetImageUrl(new RateReset { RateType = code }));
        }

        [Fact]
        public void RateTypeHelpDependsOnInstrument()
        {
            Assert.StartsWith("(M) Maximum Rate", ARSVRDOTradeTypeImageHelper.GetImageHelp("M", "ARS"));
            // Help lookup ignores the case of the code, and its text is HTML-encoded.
            Assert.Contains("&quot;failed&quot; auction", ARSVRDOTradeTypeImageHelper.GetImageHelp("m", "ARS"));
            // The same code has different help text for ARS and VRDO.
            Assert.Contains("for the VRDO", ARSVRDOTradeTypeImageHelper.GetImageHelp("M", "VRDO"));
            // The market activity object takes its help text from the VRDO variant.
            Assert.Equal(ARSVRDOTradeTypeImageHelper.GetImageHelp("F", "VRDO"), new RateResetMarketActivity { RateType = "f" }.RateTypeImageHelp);
            Assert.Equal("", ARSVRDOTradeTypeImageHelper.GetImageHelp(new RateReset(), "ARS"));
            Assert.Equal("", ARSVRDOTradeTypeImageHelper.GetImageAlt(new RateResetMarketActivity()));
        }

        [Fact]
        public void MarketActivityDisplay()
        {
            var activity = new RateResetMarketActivity
            {
                IssuerName = "City", MaturityDescription = "2030",
                DatedDateCsb = D.T("2019-01-01"), DatedDateKbs = D.T("2020-06-01"),
                MaturityDateCsb = D.T("2030-06-01"), BidToCoverRatio = 1.5f
            };

            // The KBS dated date is preferred over the CSB one. The parenthesised date is left out
            // only when both are null.
            Assert.Equal("City-2030 (06/01/2020)", activity.SecurityDescription);
            Assert.Equal(D.T("2030-06-01"), activity.DisplayMaturityDate);
            Assert.Equal("1.5", activity.BidToCoverRatioFormatted);

            activity.DatedDateKbs = null;
            Assert.Equal(D.T("2019-01-01"), activity.DisplayDatedDate);
            activity.DatedDateCsb = null;
            Assert.Equal("City-2030", activity.SecurityDescription);

            // -999.99 is read as "no value" and formats as empty, like null.
            activity.BidToCoverRatio = -999.99f;
            Assert.Equal("", activity.BidToCoverRatioFormatted);
            activity.BidToCoverRatio = null;
            Assert.Equal("", activity.BidToCoverRatioFormatted);
        }

        [Theory]
        [InlineData("B", "I", "Buy", "Investor")]
        [InlineData("S", "P", "Sell", "Program Dealer")]
        [InlineData("O", "C", "Hold", "Issuer/Conduit Borrower")]
        public void OrderTypeAndEntity(string type, string entity, string typeText, string entityText)
        {
            var order = new ArsOrderInformation { OrderType = type, OrderEntity = entity };

            Assert.Equal(typeText, order.OrderTypeFormatted);
            Assert.Equal(entityText, order.OrderEntityFormatted);
        }

        [Theory]
        [InlineData("p", "SBPA")]
        [InlineData("S", "Self")]
        [InlineData("L", "LOC")]
        public void LiquidityFacilityCode(string code, string display)
        {
            // The code is matched regardless of case ("p" gives SBPA).
            Assert.Equal(display, new LiquidityFacility { LiquidityFacilityCode = code }.LiquidityFacilityDisplayCode);
        }
    }
}
