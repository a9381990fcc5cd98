using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.Domain.SearchDomain;
using NorroRen.Business.Validation;
using NorroRen.BusinessModel.Model.Search;
using NorroRen.Tests.DataAccess;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // The CD advanced search (CDAdvancedSearchFacade over RecentCDDAO, the category catalogue and the gateway) and its validators.
    [EnUs]
    public class CdAdvancedSearchTests
    {
        private const string CdColumns = "continuing_disclosure_type, posting_date_time, document_id, submission_id, transaction_id, issuer_name, disclosure_categories, user_torroto_id, approx_total, cusip6";
        private const string FrColumns = "posting_date_time, submission_id, transaction_id, issuer_name, disclosure_categories, approx_total, cusip6";

        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();
        private readonly Database _db = Kit.Fresh();

        /// <summary>
        /// Both catalogue procedures get the same two categories, so the category codes map to the
        /// same short text whichever procedure the facade reads.
        /// </summary>
        public CdAdvancedSearchTests()
        {
            var categories = Database.Table("disclosure_category_code, disclosure_category_text, disclosure_category_short, disclosure_type, rule_15c2_12_indicator, display_order",
                new object[] { "BOND_CALL", "Bond call", "Call", "EVENT", "Y", 3m }, new object[] { "DEFEASANCE", "Defeasance", "Defeased", "EVENT", "Y", 4m });
            _db.Answer("pkg_cd_submission.sp_all_disclosure_cats_v2", categories);
            _db.Answer("pkg_cd_submission.sp_get_disclosure_categories", categories);
        }

        private void Rows(string procedure, string columns, params object[][] rows)
        {
            // Every answered search procedure also returns p_db_result 0 next to its rows.
            _db.Answer(procedure, Database.Table(columns, rows)).WithOutput("p_db_result", 0m);
        }

        [Fact]
        public void A_search_by_state_merges_confirmations_maps_category_codes_and_counts_from_the_first_row()
        {
            // RecordCount is taken from approx_total (42), not from the two rows returned.
            Rows("pkg_cd_submission.sp_cd_search_advanced_nm", CdColumns, new object[] { "EVENT", D.T("2024-03-05"), "D1", "S1", "T1", "Ames", "BOND_CALL,DEFEASANCE", "U1", 42m, "030370" },
                new object[] { "EVENT", D.T("2024-03-04"), "D2", "S2", "T2", "Bly", "BOND_CALL", "U2", 42m, "099999" });
            // Only U1 gets a status. U2, which has no answer, is expected to show false.
            _gateway.Answer("GetMultipleOrgConfirmationStatuses", new[] { new OrgConfirmationStatus { TorrotoId = "U1", ConfirmationStatus = true } });
            var facade = new CDAdvancedSearchFacade();

            var result = facade.ExecuteCDSearch(new CDSearchCriteriaForm { DisclosureType = "EVENT", State = "IA", PostingDateBeginString = "03/01/2024", PostingDateEndString = "03/10/2024" }, true);

            Assert.True(facade.IsCDValid);
            Assert.Equal(42, result.RecordCount);
            // Codes map through the catalogue to their short text in their stored order: BOND_CALL
            // gives Call and DEFEASANCE gives Defeased.
            Assert.Equal(new[] { "Call,Defeased", "Call" }, result.SearchResults.Select(r => string.Join(",", r.DisclosureSubTypes)));
            Assert.Equal(new[] { true, false }, result.SearchResults.Select(r => r.ConfirmationFlag));
            Assert.Equal("IA", Kit.Sent("pkg_cd_submission.sp_cd_search_advanced_nm")["p_state"]);
            // All user ids go to the gateway in one call.
            Assert.Equal(new[] { "U1", "U2" }, (string[])_gateway.SentTo("GetMultipleOrgConfirmationStatuses").Single().Args[0]);
        }

        /// <summary>
        /// An issuer name outranks a CUSIP, so EVENT with both uses sp_cd_search_issuer_v3. A CUSIP
        /// alone uses sp_cd_search_advanced_nm, and no criterion uses the dates-only procedure. FR
        /// has its own two procedures and makes no confirmation call.
        /// </summary>
        [Theory]
        [InlineData("FR", "Ames", null, "pkg_financial_report.sp_fnclrpt_search_issuer_v2", false)]
        [InlineData("FR", null, null, "pkg_financial_report.sp_fnclrpt_search", false)]
        [InlineData("EVENT", "Ames", "030370", "pkg_cd_submission.sp_cd_search_issuer_v3", true)]
        [InlineData("EVENT", null, "030370", "pkg_cd_submission.sp_cd_search_advanced_nm", true)]
        [InlineData("", null, null, "pkg_cd_submission.sp_cd_search_dates_nm", true)]
        public void The_query_follows_the_most_specific_criterion_and_financial_reports_get_no_confirmation(string type, string issuer, string cusip, string procedure, bool confirmed)
        {
            var fr = type == "FR";
            // FR rows use the shorter FrColumns layout, which has no type, document or user-id
            // column.
            Rows(procedure, fr ? FrColumns : CdColumns, fr ? new object[] { D.T("2024-03-06"), "S2", "T2", "Boone", "Budget", 1m, "099999" } : new object[] { "EVENT", D.T("2024-03-05"), "D1", "S1", "T1", "Ames", "BOND_CALL", "U1", 1m, "030370" });
            // An empty status answer still lets the confirmation call be recorded for the non-FR
            // cases.
            _gateway.Answer("GetMultipleOrgConfirmationStatuses", new OrgConfirmationStatus[0]);

            var result = new CDAdvancedSearchFacade().ExecuteCDSearch(new CDSearchCriteriaForm { DisclosureType = type, IssuerName = issuer, CUSIP = cusip, PostingDateBeginString = "03/01/2024" }, true);

            Assert.Single(result.SearchResults);
            Assert.Single(_db.SentTo(procedure));
            Assert.Equal(confirmed, _gateway.SentTo("GetMultipleOrgConfirmationStatuses").Any());
        }

        [Fact]
        public void An_invalid_search_queries_nothing_and_does_not_spoil_the_next_search_on_the_same_facade()
        {
            Rows("pkg_cd_submission.sp_cd_search_dates_nm", CdColumns, new object[] { "EVENT", D.T("2024-01-05"), "D1", "S1", "T1", "Ames", "BOND_CALL", "", 1m, "030370" });
            var facade = new CDAdvancedSearchFacade();

            // 01/01 to 02/15 is well over 31 days, so nothing is queried; the single recorded call
            // below belongs to the valid search.
            var invalid = facade.ExecuteCDSearch(new CDSearchCriteriaForm { PostingDateBeginString = "01/01/2024", PostingDateEndString = "02/15/2024" }, true);
            var messages = facade.ValidationMessages.ToList();
            // The messages are copied before the second search, and that search is expected to
            // leave IsCDValid true and ValidationMessages empty on the same facade.
            var valid = facade.ExecuteCDSearch(new CDSearchCriteriaForm { PostingDateBeginString = "01/01/2024", PostingDateEndString = "01/31/2024" }, true);

            Assert.Equal(new object[] { 0, 0 }, new object[] { invalid.SearchResults.Count, invalid.RecordCount });
            Assert.Equal(new[] { "Posted date range may not span more than 31 days." }, messages);
            Assert.True(facade.IsCDValid);
            Assert.Empty(facade.ValidationMessages);
            Assert.Equal("Ames", valid.SearchResults.Single().IssuerName);
            Assert.Single(_db.SentTo("pkg_cd_submission.sp_cd_search_dates_nm"));
        }

        /// <summary>
        /// 03/01 to 03/31 covers 31 days counting both ends and passes, while 03/01 to 04/01 covers
        /// 32 and fails. One posted date is enough. Each failing row gives exactly one message.
        /// </summary>
        [Theory]
        [InlineData("03/01/2024", "03/31/2024", null, null, null, null)]
        [InlineData("03/01/2024", "04/01/2024", null, null, null, "Posted date range may not span more than 31 days.")]
        [InlineData(null, null, null, null, null, "At least Posted 'from' date or Posted 'to' date is required.")]
        [InlineData("03/10/2024", "03/01/2024", null, null, null, "Posting 'from' date must be equal to or before 'to' date.")]
        [InlineData("03/01/2024", null, "12/31/2023", "01/01/2023", null, "Disclosure period 'from' date must be equal to or before 'to' date.")]
        [InlineData("03/01/2024", null, "13/45/2023", null, null, "Disclosure Period 'from' date is not in the correct date format.")]
        [InlineData("03/01/2024", null, null, null, "03783310X", "Please provide a valid CUSIP.")]
        public void Cd_search_rules(string postedFrom, string postedTo, string periodFrom, string periodTo, string cusip, string message)
        {
            var validator = new CDSearchValidator();

            var valid = validator.ValidateCD(new CDSearchCriteriaForm { PostingDateBeginString = postedFrom, PostingDateEndString = postedTo, PeriodDateBeginString = periodFrom, PeriodDateEndString = periodTo, CUSIP = cusip });

            Assert.Equal(message == null, valid);
            Assert.Equal(message == null ? new string[0] : new[] { message }, validator.ValidationMessages);
        }

        [Fact]
        public void Issuer_and_issue_description_go_through_the_glossary_keyword_rules()
        {
            var validator = new CDSearchValidator();

            // "Ames; DROP" breaks two rules and gives one message for each. "ok bonds" in the
            // issue description adds none.
            validator.ValidateCD(new CDSearchCriteriaForm { PostingDateBeginString = "03/01/2024", IssuerName = "Ames; DROP", IssueDescription = "ok bonds" });

            Assert.False(validator.IsValid);
            Assert.Equal(new[] { "Only alphanumeric words and quoted phrases are permitted.", "\"DROP\" is an invalid search term." }, validator.ValidationMessages);
        }

        /// <summary>
        /// In these rows an order error is filed on the 'to' field, and a format error on the field
        /// that has the bad value.
        /// </summary>
        [Theory]
        [InlineData("01/01/2024", "01/31/2024", "02/01/2024", "02/01/2024", null, null)]
        [InlineData("02/01/2024", "01/31/2024", null, null, "#cdPeriodDateTo", "Period 'from' date must be equal to or before 'to' date.")]
        [InlineData(null, null, "02/02/2024", "02/01/2024", "#cdPostedDateTo", "Posted 'from' date must be equal to or before 'to' date.")]
        [InlineData(null, null, "2/30/2024", "02/01/2024", "#cdPostedDateFrom", "Posted 'from' date is not in the correct date format.")]
        public void Cd_documents_tab_rules_name_the_field_in_error(string periodFrom, string periodTo, string postedFrom, string postedTo, string field, string message)
        {
            var validator = new CdDocumentSearchValidator();

            validator.Validate(periodFrom, periodTo, postedFrom, postedTo);

            Assert.Equal(field == null, validator.IsValid);
            Assert.Equal(field == null ? new string[0] : new[] { field + " " + message }, validator.ValidationMessages.Select(m => m.Field + " " + m.Message));
        }

        [Fact]
        public void The_form_lists_start_with_their_show_all_entry()
        {
            var facade = new CDAdvancedSearchFacade();

            // An empty type gives only the show-all entry. EVENT gives the show-all entry (value
            // "") and then its two categories. FR gives three entries even though the catalogue
            // here holds only EVENT categories.
            Assert.Equal(new[] { "Show All Categories" }, facade.GetSearchCategoriesList("").Select(i => i.Text));
            Assert.Equal(new[] { "", "BOND_CALL", "DEFEASANCE" }, facade.GetSearchCategoriesList("EVENT").Select(i => i.Value));
            Assert.Equal(3, facade.GetSearchCategoriesList("FR").Count);
            Assert.Equal(new[] { "", "CUSIP9", "CUSIP6", "NO_ASSOCIATED_SECURITY", "NONCUSIP", "529", "OTHERMFS" }, facade.GetSecurityTypeList().Select(i => i.Value));
            Assert.Equal("Show All Document Filings", facade.GetSearchTypeList()[0].Text);
        }
    }
}
