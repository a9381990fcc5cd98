using System.Collections.Generic;
using NorroRen.Business.Domain.Search;
using NorroRen.Business.Validation;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.BusinessModel.Validation;
using Xunit;

namespace NorroRen.Tests.Business
{
    // Quick-search keywords, ARS/VRDO search validation, pre-sale and free-text search validation.
    [EnUs]
    public class SearchValidatorTests
    {
        /// <summary>
        /// An eight-character number such as 03783310 is typed as a CUSIP-9, the same as the full
        /// nine characters. Six characters are a CUSIP-6, and anything else is free text.
        /// </summary>
        [Theory]
        [InlineData("03783310", Keyword.Cusip9)]
        [InlineData("037833100", Keyword.Cusip9)]
        [InlineData("037833", Keyword.Cusip6)]
        [InlineData("muni", Keyword.Keyword)]
        public void A_keyword_is_a_cusip9_a_cusip6_or_free_text(string keyword, Keyword type)
        {
            Assert.Equal(type, KeywordType.GetKeywordType(keyword));
        }

        /// <summary>
        /// The messages come in a fixed order: length, then the character rule, then the banned
        /// term. "%%" breaks the first two, and "x; delete" breaks the last two. The field's own
        /// placeholder text is refused with itself as the message.
        /// </summary>
        [Theory]
        [InlineData("Ames water", new string[0])]
        [InlineData("Enter CUSIP or Name", new[] { "Enter CUSIP or Name" })]
        [InlineData("ab", new[] { "Keyword must have at least 3 characters." })]
        [InlineData("%%", new[] { "Keyword must have at least 3 characters.", "Only alphanumeric words and quoted phrases are permitted." })]
        [InlineData("x; delete", new[] { "Only alphanumeric words and quoted phrases are permitted.", "\"delete\" is an invalid search term." })]
        public void Quick_search_keywords_reject_the_placeholder_short_text_symbols_and_sql_words(string keyword, string[] messages)
        {
            var validator = new KeywordValidator();
            // This earlier call on the same instance fails, and its message must not show in the
            // asserts. So Validate clears the previous result.
            validator.Validate("<b>");

            validator.Validate(keyword);

            Assert.Equal(messages.Length == 0, validator.IsValid);
            Assert.Equal(messages, validator.ValidationMessages);
        }

        /// <summary>
        /// Validates the form and asserts IsValid, expecting invalid unless told otherwise. It
        /// returns the messages in the order they were raised.
        /// </summary>
        private static List<string> Ars(ArsVrdoSearchCriteriaForm form, bool valid = false)
        {
            var validator = new ArsVrdoSearchValidator();
            validator.Validate(form);
            Assert.Equal(valid, validator.IsValid);
            return validator.ValidationMessages;
        }

        [Fact]
        public void An_ars_search_needs_one_field_and_a_vrdo_search_a_reset_date()
        {
            // An ARS form with nothing filled in is refused. A VRDO form needs a reset date even
            // when another field, here State, is set. A single true checkbox counts as criteria
            // for ARS.
            Assert.Equal(new[] { "You must enter search criteria in at least one field." }, Ars(new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS }));
            Assert.Equal(new[] { "At least Reset Date \"from\" or Reset Date \"to\" is required." }, Ars(new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.VRDO, State = "IA" }));
            Assert.Empty(Ars(new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS, AuctionParticipantIssuer = true }, true));
        }

        /// <summary>
        /// 1 January to 31 January is accepted, but 1 January to 1 February is refused as too long.
        /// A reversed range or an impossible day such as 1/32 gives one message, naming the "to"
        /// end.
        /// </summary>
        [Theory]
        [InlineData("01/01/2024", "01/31/2024", null)]
        [InlineData("01/01/2024", "02/01/2024", "Reset Date range may not span more than 31 days.")]
        [InlineData("02/01/2024", "01/01/2024", "Reset Date \"to\" must be later than Reset Date \"from\".")]
        [InlineData("01/01/2024", "1/32/2024", "Reset Date \"to\" not a correct date format.")]
        public void A_vrdo_reset_range_is_ordered_and_under_31_days(string from, string to, string message)
        {
            // On a VRDO form the reset dates alone are enough criteria, so a good range leaves no
            // messages.
            var messages = Ars(new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.VRDO, AuctionDateBegin = from, AuctionDateEnd = to }, message == null);

            Assert.Equal(message == null ? new string[0] : new[] { message }, messages);
        }

        /// <summary>
        /// Only the short month-first pattern is accepted. A month of 13 and the ISO form are both
        /// refused. Each message names its own box as From or To.
        /// </summary>
        [Theory]
        [InlineData("MaturityDateBegin", "13/01/2024", "Maturity Date From not a correct date format.")]
        [InlineData("AuctionDateEnd", "2024-01-01", "Auction Date To not a correct date format.")]
        [InlineData("RateEffectiveDateBegin", "x", "Rate Effective Date From not a correct date format.")]
        [InlineData("RateEffectiveDateEnd", "x", "Rate Effective Date To not a correct date format.")]
        [InlineData("LiquidityFacilityExpirationDateBegin", "x", "Liquidity Facility Expiration Date From not a correct date format.")]
        [InlineData("LiquidityFacilityExpirationDateEnd", "x", "Liquidity Facility Expiration Date To not a correct date format.")]
        public void A_date_in_a_wrong_format_is_reported_under_its_own_box(string box, string value, string message)
        {
            var form = new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS };
            // The property is set by name, so renaming a form property breaks the test at run time
            // rather than at compile time.
            typeof(ArsVrdoSearchCriteriaForm).GetProperty(box).SetValue(form, value);

            Assert.Equal(new[] { message }, Ars(form));
        }

        /// <summary>
        /// Every ARS date range is checked separately. From one day after To is enough to raise
        /// that range's message.
        /// </summary>
        [Theory]
        [InlineData("MaturityDate", "Maturity Date To must be later than Maturity Date From.")]
        [InlineData("AuctionDate", "Auction Date To must be later than Auction Date From.")]
        [InlineData("RateEffectiveDate", "Rate Effective Date To must be later than Rate Effective Date From.")]
        [InlineData("LiquidityFacilityExpirationDate", "Liquidity Facility Expiration Date To must be later than Liquidity Facility Expiration Date From.")]
        public void Ars_date_ranges_run_forwards(string range, string message)
        {
            var form = new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS };
            typeof(ArsVrdoSearchCriteriaForm).GetProperty(range + "Begin").SetValue(form, "03/02/2024");
            typeof(ArsVrdoSearchCriteriaForm).GetProperty(range + "End").SetValue(form, "03/01/2024");

            Assert.Equal(new[] { message }, Ars(form));
        }

        /// <summary>
        /// Equal ends such as 2.5 and 2.5 are accepted. An empty From with a To is accepted. When
        /// From is empty, only the To end is checked for format.
        /// </summary>
        [Theory]
        [InlineData("InterestRate", "5", "3", "Interest Rate To must be greater than Interest Rate From.")]
        [InlineData("MinimumRate", "abc", "3", "Minimum Rate From must be a proper numeric format.")]
        [InlineData("MaximumRate", "", "x", "Maximum Rate To must be a proper numeric format.")]
        [InlineData("ResetPeriod", "", "7", null)]
        [InlineData("BidToCoverRatio", "2.5", "2.5", null)]
        public void Ars_numeric_ranges_are_numbers_in_order(string range, string from, string to, string message)
        {
            var form = new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS };
            typeof(ArsVrdoSearchCriteriaForm).GetProperty(range + "Begin").SetValue(form, from);
            typeof(ArsVrdoSearchCriteriaForm).GetProperty(range + "End").SetValue(form, to);

            Assert.Equal(message == null ? new string[0] : new[] { message }, Ars(form, message == null));
        }

        /// <summary>
        /// A valid eight-character CUSIP is written back to the form as its nine-character form. An
        /// invalid one is left on the form as entered.
        /// </summary>
        [Theory]
        [InlineData("03783310", "037833100", new string[0])]
        [InlineData("0378331X0", "0378331X0", new[] { "Please provide a valid CUSIP." })]
        public void The_ars_cusip_is_written_back_normalised_or_refused(string cusip, string formCusip, string[] messages)
        {
            var form = new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS, Cusip = cusip };

            Assert.Equal(messages, Ars(form, messages.Length == 0));
            Assert.Equal(formCusip, form.Cusip);
        }

        /// <summary>
        /// " ab " is refused as too short although it is four characters long, so the length is
        /// taken after trimming. Spaces between words are allowed.
        /// </summary>
        [Theory]
        [InlineData("Bank of X", new string[0])]
        [InlineData(" ab ", new[] { "Please enter Identity of Liquidity Provider that is at least 3 characters long." })]
        [InlineData("a%", new[] { "Please enter Identity of Liquidity Provider using alphanumeric characters only.", "Please enter Identity of Liquidity Provider that is at least 3 characters long." })]
        public void The_liquidity_provider_is_alphanumeric_and_at_least_3_characters(string provider, string[] messages)
        {
            Assert.Equal(messages, Ars(new ArsVrdoSearchCriteriaForm { SearchType = ArsVrdoSearchType.ARS, LiquidityFacilityProviderIdentity = provider }, messages.Length == 0));
        }

        /// <summary>
        /// State is set, so the form already has criteria and only the rule for the field under
        /// test can fire. POS, posting and dated dates refuse ISO and two-digit years but take days
        /// and months without leading zeros. A banned word is found inside a longer word:
        /// "Selections" holds "Select".
        /// </summary>
        [Theory]
        [InlineData("Cusip6", "037833", null)]
        [InlineData("Cusip6", "12345", "Invalid CUSIP-6.")]
        [InlineData("POSDateBeginString", "2024-01-05", "\"From\" POS Date is not valid.")]
        [InlineData("PostingDateEndString", "01/05/24", "\"To\" Posting Date is not valid.")]
        [InlineData("DatedDateBeginString", "3/7/2024", null)]
        [InlineData("IssuerName", "Ames Selections", "\"Select\" is an invalid search term.")]
        [InlineData("IssueDescription", "a", "Search Term must have at least 3 characters.")]
        public void Pre_sale_search_rules(string field, string value, string message)
        {
            var form = new PreSaleSearchCriteriaForm { State = "IA" };
            typeof(PreSaleSearchCriteriaForm).GetProperty(field).SetValue(form, value);
            var validator = new PreSaleSearchValidator();

            validator.Validate(form);

            Assert.Equal(message == null, validator.IsValid);
            Assert.Equal(message == null ? new string[0] : new[] { message }, validator.ValidationMessages);
        }

        /// <summary>
        /// The empty form and the reversed range each use their own validator instance. A range
        /// From one day after To is refused for each of the three dates.
        /// </summary>
        [Theory]
        [InlineData("POSDate")]
        [InlineData("PostingDate")]
        [InlineData("DatedDate")]
        public void Pre_sale_date_ranges_run_forwards_and_an_empty_form_is_refused(string range)
        {
            var form = new PreSaleSearchCriteriaForm();
            var empty = new PreSaleSearchValidator();
            var validator = new PreSaleSearchValidator();
            typeof(PreSaleSearchCriteriaForm).GetProperty(range + "BeginString").SetValue(form, "3/8/2024");
            typeof(PreSaleSearchCriteriaForm).GetProperty(range + "EndString").SetValue(form, "3/7/2024");

            empty.Validate(new PreSaleSearchCriteriaForm());
            validator.Validate(form);

            Assert.Equal(new[] { "You must enter search criteria in at least one field." }, empty.ValidationMessages);
            // The label in the message spells the date name with spaces.
            var label = range == "POSDate" ? "POS Date" : range == "PostingDate" ? "Posting Date" : "Dated Date";
            Assert.Equal(new[] { "\"To\" " + label + " must be later than \"From\" " + label + "." }, validator.ValidationMessages);
        }

        /// <summary>
        /// A quoted phrase is allowed. A banned word is found inside a longer word ("updated" holds
        /// "update"), and a banned symbol is quoted like a word.
        /// </summary>
        [Theory]
        [InlineData("\"water revenue\" 2024", new string[0])]
        [InlineData("updated", new[] { "\"update\" is an invalid search term." })]
        [InlineData("a<b", new[] { "Only alphanumeric words and quoted phrases are permitted.", "\"<\" is an invalid search term." })]
        [InlineData(" % ", new[] { "Only alphanumeric words and quoted phrases are permitted." })]
        public void Glossary_terms_are_three_plain_characters_or_more_without_sql_words(string term, string[] messages)
        {
            var validator = new GlossaryKeywordValidator();
            // This earlier call on the same instance must leave no trace in the asserts below.
            validator.Validate("ab");

            validator.Validate(term);

            Assert.Equal(messages.Length == 0, validator.IsValid);
            Assert.Equal(messages, validator.ValidationMessages);
        }

        /// <summary>
        /// The class runs under EnUs, so 3/7/2024 is read month first, as 7 March 2024. Dashes and
        /// dots work as separators. An empty, non-required date is valid.
        /// </summary>
        [Theory]
        [InlineData("3/7/2024", true)]
        [InlineData("03-07-2024", true)]
        [InlineData("3.7.2024", true)]
        [InlineData("", true)]
        [InlineData("2024-03-07", false)]
        public void Dates_take_the_short_pattern_or_dashes_and_dots(string date, bool valid)
        {
            var validator = new DateValidator();
            var messages = new List<SearchValidationMessage>();

            // The box id is mapped to the label "Maturity Date From" used in the message.
            validator.Validate(date, "maturityDateBeginTextBox");
            // ValidateDate returns null for empty or bad input. It adds one message to the list
            // only on failure.
            var parsed = validator.ValidateDate(date, "box", ref messages);

            Assert.Equal(valid, validator.IsValid);
            Assert.Equal(valid ? new string[0] : new[] { "Maturity Date From not a correct date format." }, validator.ValidationMessages);
            Assert.Equal(valid && date != "" ? D.T("2024-03-07") : (System.DateTime?)null, parsed);
            Assert.Equal(valid ? 0 : 1, messages.Count);
        }

        [Fact]
        public void A_required_date_must_be_given_and_ranges_need_both_ends_in_order()
        {
            var validator = new DateValidator();
            var messages = new List<SearchValidationMessage>();

            // A required date that is missing is refused. A box id with no label mapping gets the
            // generic message.
            validator.Validate(null, "unknownBox", true);

            Assert.Equal(new[] { "Date specified in incorrect format." }, validator.ValidationMessages);
            // Equal ends pass. A missing end fails, and so does From after To. The message is
            // filed under the given box and names the prefix twice.
            Assert.True(validator.ValidateDateRange(D.T("2024-03-07"), D.T("2024-03-07"), "box", "Trade", ref messages));
            Assert.False(validator.ValidateDateRange(D.T("2024-03-07"), null, "box", "Trade", ref messages));
            Assert.False(validator.ValidateDateRange(D.T("2024-03-08"), D.T("2024-03-07"), "box", "Trade", ref messages));
            Assert.Equal("box: 'Trade Date From' cannot be later than 'Trade Date To'", messages[0].ValidationField + ": " + messages[0].ValidationMessage);
        }

        [Fact]
        public void Free_text_is_alphanumeric_and_control_characters_are_stripped()
        {
            var strings = new SearchStringValidator();

            // Commas, full stops, ampersands and hyphens are allowed, but double quotes are not.
            Assert.True(strings.Validate("Bank of X, N.A. & Co-op"));
            Assert.False(strings.Validate("Bank \"X\""));
            // The line break becomes one space and the tab is dropped. The accented letter is
            // kept. Null is returned as null.
            Assert.Equal("a bc\u00e9", CharValidator.StripNonPrintable("a\r\nb\tc\u00e9"));
            Assert.Null(CharValidator.StripNonPrintable(null));
        }

        [Fact]
        public void A_float_is_reported_under_its_mapped_box()
        {
            var validator = new FloatValidator();

            // Unlike the keyword validators, messages build up across calls. "1.5" adds none,
            // "1,5x" gets the mapped label, and the unmapped box gets the generic text.
            validator.Validate("1.5", "couponRateBeginTextBox");
            validator.Validate("1,5x", "couponRateBeginTextBox");
            validator.Validate("x", "unmapped");

            Assert.Equal(new[] { "Coupon Rate Begin not a correct number format.", "Float specified in incorrect format." }, validator.ValidationMessages);
        }
    }
}
