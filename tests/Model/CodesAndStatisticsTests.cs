using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Ratings;
using NorroRen.BusinessModel.Model.Search;
using Xunit;

namespace NorroRen.Tests.Model
{
    /// <summary>
    /// The expected texts ($1,234,567, month names, 12-hour times) assume en-US formatting.
    /// </summary>
    [EnUs]
    public class CodeLookupTests
    {
        /// <summary>
        /// Codes match ignoring case ("partuw", "uwonissue"). With the issuer-submitted flag set,
        /// UW reads "Underwritten/On Issue". A null code is read as UW, and an unknown code gives
        /// "".
        /// </summary>
        [Theory]
        [InlineData("partuw", false, "Partially Underwritten")]
        [InlineData("UW", false, "Underwritten")]
        [InlineData("UW", true, "Underwritten/On Issue")]
        [InlineData("uwonissue", false, "Underwritten/On Issue")]
        [InlineData("NOTONISSUE", true, "Not On Issue")]
        [InlineData("NOTUSED", false, "Not Used")]
        [InlineData("REMARKETED", false, "Remarketed")]
        [InlineData("NOTREMARKETED", false, "Not Remarketed")]
        [InlineData("NOTTUW", false, "Not Underwritten")]
        [InlineData(null, false, "Underwritten")]
        [InlineData("??", false, "")]
        public void CusipStatus(string code, bool issuerSubmitted, string text)
        {
            Assert.Equal(text, MiscellaneousCodes.CusipStatusCodes.ResolveCusipStatusFromCode(code, issuerSubmitted));
        }

        /// <summary>
        /// Only the listed numeric codes resolve. "7" and null both give "".
        /// </summary>
        [Theory]
        [InlineData("1", "OS Not Available at Closing")]
        [InlineData("3", "OS Not Produced - 15c212 Exempt Limited Offering")]
        [InlineData("6", "OS Not Produced - 15c212 Exempt Small Offering")]
        [InlineData("7", "")]
        [InlineData(null, "")]
        public void OsAvailability(string code, string text)
        {
            Assert.Equal(text, MiscellaneousCodes.ResolveOSAvailability(code));
        }

        [Fact]
        public void PosAvailabilitySpreadMonthsAndTypes()
        {
            Assert.Equal("No POS Prepared", MiscellaneousCodes.ResolvePOSAvailability("NOTPREPARED"));
            Assert.Equal("POS Submitted", MiscellaneousCodes.ResolvePOSAvailability("SUBMITTED"));
            Assert.Equal("", MiscellaneousCodes.ResolvePOSAvailability(""));
            // The drop-down list holds seven statuses.
            Assert.Equal(7, MiscellaneousCodes.OsAvailibilityStatuses.OsAvailibityDropDownList().Count);

            Assert.Equal("Disclosed in Official Statement", MiscellaneousCodes.ResolveUnderwritingSpreadDisclosureIndicator.UnderwritingSpreadDisclosureIndicator("DISCLOSED"));
            Assert.Equal("Not Disclosed - Competitive Sale", MiscellaneousCodes.ResolveUnderwritingSpreadDisclosureIndicator.UnderwritingSpreadDisclosureIndicator("NOTDISCLOSED"));
            Assert.Equal("", MiscellaneousCodes.ResolveUnderwritingSpreadDisclosureIndicator.UnderwritingSpreadDisclosureIndicator(null));

            var months = Month.GetMonthList();
            // Month codes are unpadded strings "1" to "12". GetMonthText is 1-based, so 13 is out
            // of range and throws.
            Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), months.Select(m => m.MonthCode));
            Assert.Equal("Jan,Feb,Mar,Apr,May,Jun,Jul,Aug,Sep,Oct,Nov,Dec", string.Join(",", months.Select(m => m.MonthText)));
            Assert.Throws<ArgumentOutOfRangeException>(() => Month.GetMonthText(13));

            Assert.Equal("Auction Rate Security", new ShortSubmission { InstrumentType = "ARS" }.InstrumentTypeString);
            Assert.Equal("Variable Rate Demand Obligation", new ShortSubmission { InstrumentType = "VRDO" }.InstrumentTypeString);
            Assert.Equal("", new ShortSubmission().InstrumentTypeString);
        }

        /// <summary>
        /// Fund-security types match ignoring case. NEWISSUE is not one of them, and a null type
        /// gives false rather than throwing.
        /// </summary>
        [Theory]
        [InlineData("529", true)]
        [InlineData("othermfs", true)]
        [InlineData("able", true)]
        [InlineData("NEWISSUE", false)]
        [InlineData(null, false)]
        public void MunicipalFundSecurityTypes(string issueType, bool valid)
        {
            Assert.Equal(valid, IssueTypes.IsValidMFSType(issueType));
        }
    }

    [EnUs]
    public class StatisticsTests
    {
        /// <summary>
        /// Builds the description XML with an optional SORT ORDER column placed before the DESC
        /// column.
        /// </summary>
        private static Statistic Stat(string subCategory, double value, string sortOrder = null)
        {
            return new Statistic
            {
                SubCategory = subCategory, StatsValue = value,
                SubCategoryDescription = "<ROW>" + (sortOrder == null ? "" : "<COLUMN NAME=\"SORT ORDER\">" + sortOrder + "</COLUMN>") + "<COLUMN NAME=\"DESC\">" + subCategory + "</COLUMN></ROW>"
            };
        }

        [Fact]
        public void DescriptionItemsAndSortOrder()
        {
            // The description mixes a bare & with escaped &lt; and &gt;. Both kinds read back
            // decoded, and items keep their document order.
            var statistic = new Statistic { SubCategoryDescription = "<ROW><COLUMN NAME=\"SORT ORDER\">2.5</COLUMN><COLUMN NAME=\"DESC\">A & B &lt;1y&gt;</COLUMN></ROW>" };

            var items = statistic.GetSubCategoryDescriptionItems();

            Assert.Equal(new[] { "SORT ORDER=2.5", "DESC=A & B <1y>" }, items.Select(i => i.Name + "=" + i.Value));
            Assert.Equal(2.5, statistic.SortOrder);
            Assert.Equal("A & B <1y>", Statistic.FindByName(items, Statistic.SubCategoryDescriptionItem.DESCRIPTION).Value);
            Assert.Null(Statistic.FindByName(items, "OTHER"));
            // A missing SORT ORDER column and a non-numeric one ("n/a") both give 0 instead of
            // throwing.
            Assert.Equal(0, Stat("A", 1).SortOrder);
            Assert.Equal(0, Stat("A", 1, "n/a").SortOrder);
            Assert.Equal("A &amp; B", Statistic.NormalizeXML("A & B"));
        }

        [Fact]
        public void Rankings()
        {
            // Ranking is descending by value, except that the OTHER subcategory always goes last,
            // even though 20 is the largest value here.
            var byValue = new List<Statistic> { Stat("A", 5), Stat(Statistic.OTHER_SUBCAT, 20), Stat("B", 9) };
            byValue.Sort(new Statistic.StatsValueComparer());
            Assert.Equal(new[] { "B", "A", "OTHER" }, byValue.Select(s => s.SubCategory));

            // Sort order is compared as a number, ascending: 2.5 lands between 1 and 3.
            var bySortOrder = new List<Statistic> { Stat("A", 0, "3"), Stat("B", 0, "1"), Stat("C", 0, "2.5") };
            bySortOrder.Sort(new Statistic.SortOrderComparer());
            Assert.Equal(new[] { "B", "C", "A" }, bySortOrder.Select(s => s.SubCategory));

            // MostActiveTrade sorts descending by Value, while TradeSummary below sorts ascending
            // by SortOrder.
            var trades = new[] { 1.0, 3.0, 2.0 }.Select(v => new MostActiveTrade { Value = v }).ToList();
            trades.Sort();
            Assert.Equal(new[] { 3.0, 2.0, 1.0 }, trades.Select(t => t.Value));

            var summaries = new[] { 2.0, 3.0, 1.0 }.Select(o => new TradeSummary { SortOrder = o }).ToList();
            summaries.Sort();
            Assert.Equal(new[] { 1.0, 2.0, 3.0 }, summaries.Select(s => s.SortOrder));
        }
    }

    [EnUs]
    public class TradeDisplayTests
    {
        [Fact]
        public void TradeRowTexts()
        {
            var trade = new SearchResultTrade
            {
                RTRSCtrlNum = "1", TradeType = "S", TradeAmount = 1234567, Price = 99.5, Yield = 3.125,
                TradeDateTime = D.T("2024-06-12T14:05:09"), CalcDate = D.T("2030-01-01"), CalcPrice = 100.5m
            };

            Assert.Equal("Customer bought", trade.TradeTypeText);
            // The amount is shown as whole dollars with thousands separators.
            Assert.Equal("$1,234,567", trade.TradeAmountText);
            Assert.Equal("99.5%", trade.PriceText);
            Assert.Equal("3.125%", trade.YieldText);
            Assert.Equal("06/12/2024 02:05:09 PM", trade.TradeDateTimeText);
            // Date and price are joined by an HTML line break and "@".
            Assert.Equal("01/01/2030 <BR/>@ 100.5", trade.CalcDatePrice);

            // JSON uses the short names TT and TA, and the raw RTRSCtrlNum and CalcDate fields are
            // not serialized.
            var json = JObject.FromObject(trade);
            Assert.Equal("Customer bought", (string)json["TT"]);
            Assert.Equal("$1,234,567", (string)json["TA"]);
            Assert.Null(json["RTRSCtrlNum"]);
            Assert.Null(json["CalcDate"]);
        }

        /// <summary>
        /// A negative amount (here -1) shows "MM+", a null amount shows "", and zero shows "$0".
        /// The unknown type "X" gives an empty type text.
        /// </summary>
        [Theory]
        [InlineData("D", -1.0, "Inter-dealer trade", "MM+")]
        [InlineData("P", null, "Customer sold", "")]
        [InlineData("X", 0.0, "", "$0")]
        public void TradeTypeAndAmount(string type, double? amount, string typeText, string amountText)
        {
            var trade = new SearchResultTrade { TradeType = type, TradeAmount = amount };

            Assert.Equal(typeText, trade.TradeTypeText);
            Assert.Equal(amountText, trade.TradeAmountText);
            // An unset price or trade time renders as "", not as a default value.
            Assert.Equal("", trade.PriceText);
            Assert.Equal("", trade.TradeDateTimeText);
        }

        [Fact]
        public void CalcDateOrPriceAlone()
        {
            // Either half alone renders without the "<BR/>@" separator.
            Assert.Equal("01/01/2030", new SearchResultTrade { CalcDate = D.T("2030-01-01") }.CalcDatePrice);
            Assert.Equal("100.5", new SearchResultTrade { CalcPrice = 100.5m }.CalcDatePrice);
            Assert.Equal("", new SearchResultTrade().CalcDatePrice);
        }

        [Fact]
        public void TradesAreDistinctByControlNumber()
        {
            var trades = new[] { "1", "1", "2", null, null }.Select(n => new SearchResultTrade { RTRSCtrlNum = n }).ToList();
            var comparer = new SearchResultTradeComparer();

            // Distinct keeps the first of each control number, and the two nulls count as one.
            Assert.Equal(new[] { "1", "2", null }, trades.Distinct(comparer).Select(t => t.RTRSCtrlNum));
            Assert.False(comparer.Equals(trades[0], null));
            Assert.True(comparer.Equals(null, null));
        }
    }

    [EnUs]
    public class TextComposerTests
    {
        [Fact]
        public void PhoneNumbers()
        {
            // Ten digits split 3-3-4.
            var phone = new Phone("6665553333");
            Assert.Equal(new[] { "666", "555", "3333" }, new[] { phone.PhoneAreaCode, phone.PhonePrefix, phone.PhoneSuffix });
            Assert.Equal("6665553333", phone.ToString());

            // Only digits-only input is split. With dashes the parts stay null and ToString gives
            // "".
            var dashed = new Phone("666-555-3333");
            Assert.Null(dashed.PhoneAreaCode);
            Assert.Equal("", dashed.ToString());
            // The fourth constructor argument does not appear in ToString.
            Assert.Equal("2125550100", new Phone("212", "555", "0100", "12").ToString());
        }

        [Fact]
        public void NamesAndAddresses()
        {
            // CompleteAddress joins only the two street lines, with a comma and no space.
            Assert.Equal("1 Main St,Suite 2", new Address("1 Main St", "Suite 2", "City", "NY", "US", "10001").CompleteAddress);
            Assert.Equal("Jane Doe", new SubmissionContact { FirstName = "Jane", LastName = "Doe" }.CompleteName);
            // IdValue uses TransactionId with "|T" when it is set, and otherwise ContactId with
            // "|C".
            Assert.Equal("42|T", new SubmissionContact { TransactionId = "42", ContactId = "7" }.IdValue);
            Assert.Equal("7|C", new SubmissionContact { ContactId = "7" }.IdValue);
            Assert.Equal("037833100 City GO 2030", new AlertDetails { CusipName = "037833100", SecurityDescription = "City GO 2030" }.FormatIndividualSecurity);
            Assert.Equal("Budget, Rating Change", new RecentCDInformation { DisclosureSubTypes = { "Budget", "Rating Change" } }.DisclosureCategories);
            Assert.Equal("", new RecentCDInformation().DisclosureCategories);
            // IssuerName is upper-cased on read, and a null name stays null.
            Assert.Equal("CITY OF X", new QuickSearchResultItem { IssuerName = "City of X" }.IssuerName);
            Assert.Null(new QuickSearchResultItem().IssuerName);
        }

        [Fact]
        public void FitchAlertTexts()
        {
            // The "ALT" prefix is stripped from the alert codes.
            var rating = new FitchSecurityRatingData { ShortTermIssueRatingAlertCD = "ALTWatch", LongTermIssueRatingAlertCD = "ALTEvolving" };

            Assert.Equal("Watch", rating.ShortTermAlertText);
            Assert.Equal("Evolving", rating.LongTermAlertText);
        }

        [Fact]
        public void SubmissionCusipsSortByCusip()
        {
            // Sorting compares the CUSIP text character by character; the status argument does not
            // affect order.
            var cusips = new List<SubmissionCUSIP> { new SubmissionCUSIP("594918104"), new SubmissionCUSIP("037833100", "PUBLISHED"), new SubmissionCUSIP("38259P508") };

            cusips.Sort();

            Assert.Equal(new[] { "037833100", "38259P508", "594918104" }, cusips.Select(c => c.ValidCUSIP9));
        }
    }
}
