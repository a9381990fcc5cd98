using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.TextMappers;
using NorroRen.BusinessModel.Model;
using Xunit;
using M = NorroRen.Business.DataAccess.TextMappers.ContinuingDisclosureTextMapper;

namespace NorroRen.Tests.DataAccess
{
    // The CD category catalogue and the text mapper between database codes, enums and display text.
    public class ContinuingDisclosureTextMapperTests
    {
        /// <summary>
        /// Both catalogue procedures get the same rows and must map them identically: "FINANCIAL"
        /// becomes Annual, "Y"/"N" become the Rule 15c2-12 flag, and decimal display orders become
        /// ints.
        /// </summary>
        [Fact]
        public void CategoryCatalogueMapsCodesTypesFlagsAndOrderFromBothProcedures()
        {
            var db = Database.Instance;
            db.Reset();
            var rows = Database.Table("disclosure_category_code, disclosure_category_text, disclosure_category_short, disclosure_type, rule_15c2_12_indicator, display_order",
                new object[] { "BOND_CALL", "Bond call", "Call", "EVENT", "Y", 3m },
                new object[] { "BUDGET", "Budget", "Budget", "FINANCIAL", "N", 7m });
            db.Answer("pkg_cd_submission.sp_all_disclosure_cats_v2", rows);
            db.Answer("pkg_cd_submission.sp_get_disclosure_categories", rows);

            foreach (var list in new[] { new ContinuingDisclosureSubmissionDAO().GetAllDisclosureCategories(), ContinuingDisclosureSubmissionDAO.GetAvailableDisclosureCategories() })
            {
                Assert.Equal(new List<ContinuingDisclosureSubType> { ContinuingDisclosureSubType.Bond_Call, ContinuingDisclosureSubType.Budget }, list.Select(c => c.DisclosureSubType));
                Assert.Equal(new List<ContinuingDisclosureType> { ContinuingDisclosureType.Event, ContinuingDisclosureType.Annual }, list.Select(c => c.Type));
                Assert.Equal(new[] { true, false }, list.Select(c => c.Rule15c212Flag));
                Assert.Equal(new[] { 3, 7 }, list.Select(c => c.DisplayOrder));
                Assert.Equal("Call", list[0].DisclosureSubTypeShortText);
            }
            // Only the instance method's v2 procedure is checked for its first parameter,
            // p_category_list.
            Assert.Equal("p_category_list", db.SentTo("pkg_cd_submission.sp_all_disclosure_cats_v2")[0].Parameters[0].Name);
        }

        /// <summary>
        /// Subtypes with no database code map to null and are skipped; every other code must read
        /// back to the same subtype. An unknown code reads as CategoryUnreported rather than
        /// throwing.
        /// </summary>
        [Fact]
        public void EverySubTypeWithADatabaseCodeReadsBackAsItself()
        {
            foreach (ContinuingDisclosureSubType subType in Enum.GetValues(typeof(ContinuingDisclosureSubType)))
            {
                var code = M.MapEnumValueToDatabaseString(subType);
                if (code != null)
                {
                    Assert.Equal(subType, M.MapDatabaseTextToDisclosureSubType(code));
                }
            }
            Assert.Equal(ContinuingDisclosureSubType.CategoryUnreported, M.MapDatabaseTextToDisclosureSubType("NO_SUCH"));
        }

        /// <summary>
        /// Null reads as Undisclosed, which writes back as "UNDISCLOSED", so null does not
        /// round-trip; hence the expected code falls back to "UNDISCLOSED".
        /// </summary>
        [Theory]
        [InlineData("FINANCIAL", ContinuingDisclosureType.Annual)]
        [InlineData("EVENT", ContinuingDisclosureType.Event)]
        [InlineData("ABS", ContinuingDisclosureType.ABS)]
        [InlineData("BANKLOAN", ContinuingDisclosureType.BANKLOAN)]
        [InlineData("UNDISCLOSED", ContinuingDisclosureType.Undisclosed)]
        [InlineData(null, ContinuingDisclosureType.Undisclosed)]
        public void DisclosureTypeCodesMapBothWays(string code, ContinuingDisclosureType type)
        {
            Assert.Equal(type, M.MapDatabaseTextToDisclosureType(code));
            Assert.Equal(code ?? "UNDISCLOSED", M.MapDisclosureTypeEnumToDatabaseTextCodeForEnum(type));
        }

        /// <summary>
        /// MapDatabaseTextToPeriodType turns an unknown code such as "WEEKLY" into
        /// otherPeriodBeginning, while MapDatabaseValueToPeriodEnumValue returns null for it. Only
        /// known codes are checked in reverse.
        /// </summary>
        [Theory]
        [InlineData("YEAR_END", ContinuingDisclosurePeriodType.yearEnded, true)]
        [InlineData("MONTH_BEGIN", ContinuingDisclosurePeriodType.monthBeginning, true)]
        [InlineData("AS_OF", ContinuingDisclosurePeriodType.asOf, true)]
        [InlineData("WEEKLY", ContinuingDisclosurePeriodType.otherPeriodBeginning, false)]
        public void PeriodCodesFallBackToOtherPeriodOnlyInTheLenientMapper(string code, ContinuingDisclosurePeriodType type, bool known)
        {
            Assert.Equal(type, M.MapDatabaseTextToPeriodType(code));
            Assert.Equal(known ? type : (ContinuingDisclosurePeriodType?)null, M.MapDatabaseValueToPeriodEnumValue(code));
            if (known)
            {
                Assert.Equal(code, M.MapPeriodEnumValueToDatabaseValue(type));
            }
        }

        /// <summary>
        /// Every phrase starts with a space so it can follow the category text directly. Year and
        /// quarter use EndDate, month uses BeginDate, other periods use both, and a null period
        /// falls to AsOfDate.
        /// </summary>
        [Theory]
        [InlineData(ContinuingDisclosurePeriodType.yearEnded, " for the year ended 06/30/2020")]
        [InlineData(ContinuingDisclosurePeriodType.quarterly, " for the quarter ended 06/30/2020")]
        [InlineData(ContinuingDisclosurePeriodType.monthBeginning, " for the month beginning 01/01/2020")]
        [InlineData(ContinuingDisclosurePeriodType.otherPeriodBeginning, " for the period from 01/01/2020 to 06/30/2020")]
        [InlineData(ContinuingDisclosurePeriodType.asOf, " as of 03/15/2020")]
        [InlineData(null, " as of 03/15/2020")]
        public void DatePhraseFollowsThePeriodType(ContinuingDisclosurePeriodType? period, string phrase)
        {
            Kit.EnUs();
            var data = new ContinuingDisclosureData { PeriodType = period, BeginDate = Kit.D(2020, 1, 1), EndDate = Kit.D(2020, 6, 30), AsOfDate = Kit.D(2020, 3, 15) };

            Assert.Equal(phrase, M.MapDateStringFromDisclosureDataToStringValue(data));
        }

        /// <summary>
        /// With no period type or dates the phrase uses DatedDate; with nothing set it is the empty
        /// string.
        /// </summary>
        [Fact]
        public void DatePhraseFallsBackToTheDatedDateThenToNothing()
        {
            Kit.EnUs();
            Assert.Equal(" dated 02/01/2021", M.MapDateStringFromDisclosureDataToStringValue(new ContinuingDisclosureData { DatedDate = Kit.D(2021, 2, 1) }));
            Assert.Equal("", M.MapDateStringFromDisclosureDataToStringValue(new ContinuingDisclosureData()));
            Assert.Equal(Kit.D(2021, 2, 1), M.MapDisclosureDataToPeriodDate(new ContinuingDisclosureData { DatedDate = Kit.D(2021, 2, 1) }));
        }

        [Fact]
        public void DisclosureOptionsTextShowsTheFirstOptionAllOptionsOrTheUnindexedNotice()
        {
            Kit.EnUs();
            var options = new List<ContinuingDisclosureData>
            {
                new ContinuingDisclosureData { DisclosureSubTypeText = "Annual report", PeriodType = ContinuingDisclosurePeriodType.yearEnded, EndDate = Kit.D(2020, 6, 30) },
                new ContinuingDisclosureData { DisclosureSubTypeText = "Other", OtherText = "Note" }
            };

            // Collapsed form: the first option's text, "...", a space, then the date phrase with
            // its own leading space, making two spaces. The second option is left out.
            Assert.Equal("Annual report...  for the year ended 06/30/2020", M.MapDisclosureOptionsToStringValue(ContinuingDisclosureType.Annual, options, false));
            // Expanded form: one line per option, each ending in Environment.NewLine. An option
            // with OtherText shows it after a colon, and one without a period gets no phrase.
            Assert.Equal("Annual report for the year ended 06/30/2020" + Environment.NewLine + "Other: Note" + Environment.NewLine,
                M.MapDisclosureOptionsToStringValue(ContinuingDisclosureType.Annual, options, true));
            // Undisclosed ignores the options and returns the long non-indexed message.
            Assert.Equal(M.NON_INDEXED_LONG_MESSAGE, M.MapDisclosureOptionsToStringValue(ContinuingDisclosureType.Undisclosed, options, false));
            // Joins database codes, not display text, with commas and no spaces.
            Assert.Equal("ANNUAL,OTHER_ABS", M.CommaDelimittedDisclosureDataSubTypeString(new List<ContinuingDisclosureData>
            {
                new ContinuingDisclosureData { DisclosureSubType = ContinuingDisclosureSubType.Annual },
                new ContinuingDisclosureData { DisclosureSubType = ContinuingDisclosureSubType.OtherAbs }
            }));
        }

        [Fact]
        public void DocumentNamesAndShortStrings()
        {
            Kit.EnUs();
            var eventOption = new ContinuingDisclosureData { AsOfDate = Kit.D(2022, 5, 4) };
            var submission = new ContinuingDisclosureSubmission { DisclosureType = ContinuingDisclosureType.Event, DisclosureOptions = new List<ContinuingDisclosureData> { eventOption } };
            // An event submission is named "Event Filing" plus its option's date phrase; with no
            // options it takes the short non-indexed message.
            Assert.Equal("Event Filing as of 05/04/2022", M.MapCDDocumentName(submission));
            submission.DisclosureOptions.Clear();
            Assert.Equal(M.NON_INDEXED_SHORT_MESSAGE, M.MapCDDocumentName(submission));

            var map = new Dictionary<string, SortedList<string, string>> { { "EVENT", new SortedList<string, string> { { "Bond Call", "BOND_CALL" } } } };
            var recent = new RecentCDInformation { DisclosureSubTypeCodes = new List<string> { "BOND_CALL", "GONE" } };
            // Fills recent.DisclosureSubTypes in place: each code is found among the map's values
            // and replaced by its key.
            M.MapDisclosureCategoryCodeToShortString(recent, map);
            Assert.Equal(new[] { "Bond Call", "&lt;Disclosure category not reported&gt" }, recent.DisclosureSubTypes);
        }

        [Fact]
        public void FinancialObligationTextListsItsSubcategories()
        {
            var data = new ContinuingDisclosureData
            {
                DisclosureSubType = ContinuingDisclosureSubType.FinObligIncurrence,
                DisclosureSubTypeShortText = "Incurrence",
                OtherText = "Loan",
                CdSubcategories = new List<CdSubcategory> { new CdSubcategory { SubcategoryTypeDesc = "Type", SubcategoryDesc = "A" }, new CdSubcategory { SubcategoryDesc = "B" } }
            };

            // For a financial-obligation incurrence, the subcategory type and description texts
            // follow OtherText, all comma-separated. FormatFinOblig instead joins a subcategory's
            // type and description with a space.
            Assert.Equal("Incurrence: Loan, Type, A, B", M.MapDisclosureDataToShortStringAndPeriod(data));
            data.CdSubcategories.RemoveAt(1);
            Assert.Equal("Incurrence: Loan, Type A", M.FormatFinOblig(data));
            // A bank loan uses its own wording with OtherText and drops the short text and the
            // subcategories.
            data.DisclosureSubType = ContinuingDisclosureSubType.BankLoan;
            Assert.Equal("Bank Loan Disclosure for Loan", M.MapDisclosureDataToShortStringAndPeriod(data));
        }
    }
}
