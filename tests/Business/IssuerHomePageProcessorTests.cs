using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.Domain;
using NorroRen.Business.Utility;
using NorroRen.Tests.DataAccess;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // The issuer home page, through IssuerHomePageProcessor over the stand-in database and gateway.
    public class IssuerHomePageProcessorTests
    {
        private const string Package = "pkg_issuer_home_page.";
        private const string ContactColumns = "torroto_id, issuer_state, issuer_type, issuer_homepage_name, point_of_contact, contact_address, contact_city, contact_state, contact_zip_code, contact_phone_number, contact_phone_ext, contact_email_address, show_presale_flag, auto_assign_flag, addl_info_contact1, addl_info_contact1_url, addl_info_contact2, addl_info_contact2_url, addl_info_contact3, addl_info_contact3_url, paying_agent, paying_agent_url";
        private const string TradeColumns = "issue_desc, security_id, trade_date_time, maturity_date, interest_rate, price, yield, trade_amount, trade_type, when_issued_ind, brokers_broker_ind, weighted_price_ind, lopt_ind, ats_ind, ntbc_ind, calc_type, calc_date_param, calc_price_param, unable_to_validate_flag";
        private const string CdColumns = "file_id, file_posting_date, submission_id, doc_categories, last_submission_date, orig_posting_date";

        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();
        private readonly Database _db = Kit.Fresh();

        private void Contact(string showPresale)
        {
            // One contact row for T1. Only the presale flag varies, which GetPS reads.
            _db.Answer(Package + "sp_get_issuer_contact", Kit.Named(ContactColumns, Kit.R("torroto_id", "T1", "issuer_homepage_name", "City of Ames", "show_presale_flag", showPresale)));
        }

        [Fact]
        public void State_issuers_get_missing_M_names_from_the_gateway_and_all_names_upper_cased()
        {
            // I1 is an M issuer with no name, so it is looked up. I2 is a G issuer and I3 already
            // has a name, so neither is sent.
            _db.Answer(Package + "sp_get_state_issuers_nc", Database.Table("id, torroto_id, id_type, issuer_type, issuer_name",
                new object[] { "I1", "T1", "M", "CITY", null }, new object[] { "I2", "T2", "G", "CITY", "Town of Bly" }, new object[] { "I3", "T3", "M", "CITY", "Ames Water" }));
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "T1", OrganizationName = "City of Ames" } });

            var issuers = new IssuerHomePageProcessor().GetStateIssuers("IA");

            // Names are upper-cased whether they came from the gateway or the database.
            Assert.Equal(new[] { "CITY OF AMES", "TOWN OF BLY", "AMES WATER" }, issuers.Select(i => i.IssuerName));
            Assert.Equal(new[] { "T1" }, (string[])_gateway.SentTo("GetMultipleOrgNames").Single().Args[0]);
        }

        [Fact]
        public void Trades_without_dates_take_the_configured_window_ending_on_the_last_trade_with_encrypted_cusips()
        {
            // The last trade on record, 2024-03-15, ends the window when no end date is given.
            // With the configuration used here, it starts on 2024-02-15 and the given 2024-01-01
            // start is dropped.
            _db.Answer(Package + "sp_get_last_trade_date", Database.Table("last_trade_date", new object[] { D.T("2024-03-15") }));
            _db.Answer(Package + "sp_get_trades_v1", Kit.Named(TradeColumns, Kit.R("security_id", "037833100", "trade_type", "S")));

            var trades = new IssuerHomePageProcessor().GetTrades("I1", "M", D.T("2024-01-01"), null);

            Assert.Equal(new[] { D.T("2024-02-15"), D.T("2024-03-15") }, new[] { trades.FromDate.Value, trades.ToDate.Value });
            // SecurityIdText is returned encrypted and decrypts back to the CUSIP.
            Assert.NotEqual("037833100", trades.TradeData.Single().SecurityIdText);
            Assert.Equal("037833100", trades.TradeData.Single().SecurityIdText.DecryptCusip());
            var sent = Kit.Sent(Package + "sp_get_trades_v1");
            Assert.Equal(new object[] { D.T("2024-02-15"), D.T("2024-03-15") }, new[] { sent["p_from_date"], sent["p_to_date"] });
        }

        [Fact]
        public void Trades_with_no_trade_on_record_are_empty_and_given_dates_are_used_as_they_are()
        {
            // No last trade on record, so with no dates given there is no window and no trades.
            _db.Answer(Package + "sp_get_last_trade_date", Database.Table("last_trade_date"));
            _db.Answer(Package + "sp_get_trades_v1", Kit.Named(TradeColumns));
            var processor = new IssuerHomePageProcessor();

            var none = processor.GetTrades("I1", "M", null, null);
            var given = processor.GetTrades("I1", "M", D.T("2024-01-01"), D.T("2024-01-31"));

            Assert.Equal(new object[] { null, null, 0 }, new object[] { none.FromDate, none.ToDate, none.TradeData.Count });
            Assert.Equal(D.T("2024-01-01"), given.FromDate);
            // When both dates are given, the last trade date is not asked for; only the first call
            // asked.
            Assert.Single(_db.SentTo(Package + "sp_get_last_trade_date"));
        }

        [Fact]
        public void Contacts_of_G_issuers_come_from_the_home_page_issuer_and_others_get_the_managing_organisation()
        {
            Contact("N");
            _db.Answer(Package + "sp_get_issuer_by_ihome_id", Database.Table("issuer_name, issuer_state", new object[] { "Bly Schools", "OR" }));
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "T1", OrganizationName = "Ames Finance" } });
            var processor = new IssuerHomePageProcessor();

            // A G issuer's contact comes from the home-page issuer record (state "OR"). An M
            // issuer is managed by the gateway organisation of the contact's TORROTO id.
            Assert.Equal("OR", processor.GetIssuerContact("G1", "G").IssuerState);
            Assert.Equal("Ames Finance", processor.GetIssuerContact("H1", "M").ManagedBy);
            Assert.True(processor.IssuerContactExists("H1"));
        }

        [Fact]
        public void An_unknown_contact_is_an_empty_one_and_only_M_issuers_have_urls()
        {
            // An empty contact answer gives a contact with empty fields, not null.
            _db.Answer(Package + "sp_get_issuer_contact", Kit.Named(ContactColumns));
            // An answer without a table; the state code is then returned as its own name.
            _db.Answer(Package + "sp_get_common_state_name");
            var processor = new IssuerHomePageProcessor();

            Assert.Null(processor.GetIssuerContact("H9", "M").TorrotoId);
            Assert.False(processor.IssuerContactExists("H9"));
            Assert.Empty(processor.GetIssuerUrls("9", "G"));
            Assert.Equal("ZZ", processor.GetCommonStateName("ZZ"));
            // None of these look-ups calls the gateway.
            Assert.Empty(_gateway.Sent);
        }

        [Fact]
        public void Each_disclosure_list_keeps_the_earliest_posted_file_of_a_submission()
        {
            // S1 has two files, with the later one listed first; the earliest posted (F1) is kept
            // whatever the row order.
            var rows = Kit.Named(CdColumns, Kit.R("file_id", "F2", "file_posting_date", D.T("2024-05-06"), "submission_id", "S1"),
                Kit.R("file_id", "F1", "file_posting_date", D.T("2024-05-05"), "submission_id", "S1"), Kit.R("file_id", "F3", "file_posting_date", D.T("2024-05-07"), "submission_id", "S2"));
            // All three lists get the same rows, so the earliest-file rule is checked on each.
            foreach (var procedure in new[] { "sp_get_issuer_cd_fin_nc_v2", "sp_get_isur_cdevt_undis_nc_v2", "sp_get_issuer_cd_abs_nc" })
            {
                _db.Answer(Package + procedure, rows);
            }
            var processor = new IssuerHomePageProcessor();

            foreach (var list in new[] { processor.GetFinancialCDs("I1", "M"), processor.GetEventCDs("I1", "M"), processor.GetABSCDs("I1", "M") })
            {
                Assert.Equal(new[] { "F1", "F3" }, list.Select(d => d.FileId));
            }
            // The financial list asks for a 365-day window.
            Assert.Equal(365m, Kit.Sent(Package + "sp_get_issuer_cd_fin_nc_v2")["p_num_days"]);
        }

        /// <summary>
        /// Pre-sales show for M issuers whose contact has the flag Y, or when CDAgentSubmit is on.
        /// They never show for G issuers. When they are not shown, the procedure is not called
        /// (404).
        /// </summary>
        [Theory]
        [InlineData("M", "Y", false, 1)]
        [InlineData("M", "N", false, 0)]
        [InlineData("M", "N", true, 1)]
        [InlineData("G", "Y", false, 0)]
        public void Pre_sales_show_for_M_issuers_with_a_contact_that_displays_them_or_under_agent_submission(string type, string showPresale, bool agentSubmit, int count)
        {
            Contact(showPresale);
            _db.Answer(Package + "sp_get_issuer_presale", Database.Table("submission_id, issue_desc, posting_date_time, dated_date", new object[] { "PS1", "Notes", D.T("2024-03-03"), null }));
            // Built with explicit dependencies so the feature set can be switched per case.
            var processor = new IssuerHomePageProcessor(new NorroRen.Business.DataAccess.DAO.IssuerHomePageDAO(), new GatewayDataMerger(), Configuration.Instance,
                new NorroRen.Business.DataAccess.DAO.DsaSearchPpDao(), agentSubmit ? new FeaturesOn("CDAgentSubmit") : new FeaturesOn());

            Assert.Equal(count, processor.GetPS("H1", type).Count);
            Assert.Equal(count, _db.SentTo(Package + "sp_get_issuer_presale").Count);
        }

        [Fact]
        public void An_issue_has_matured_when_its_last_maturity_is_on_or_before_today()
        {
            // Maturities fall on today, the day after, and nowhere (null).
            _db.Answer("emma.pkg_dsa_queries.sp_get_ihome_issuer_issues", Database.Table("issue_id, dated_date, issue_desc, max_maturity_date, min_maturity_date, issue_type",
                new object[] { "E1", null, "A", D.T("2024-06-12"), null, "GO" }, new object[] { "E2", null, "B", D.T("2024-06-13"), null, "GO" }, new object[] { "E3", null, "C", null, null, "GO" }));

            // Today is fixed so the result does not depend on the clock.
            var issues = new IssuerHomePageProcessor { Today = D.T("2024-06-12") }.GetIssues("I1", "M");

            // A last maturity on today counts as matured. A later one or a null one does not.
            Assert.Equal(new[] { "Y", "N", "N" }, issues.Select(i => i.IssueMaturedInd));
        }

        [Fact]
        public void Home_page_issuers_of_a_cusip_get_gateway_names_when_theirs_is_missing()
        {
            // Both names are missing. T2 is unknown to the gateway and gets the placeholder,
            // upper-cased like the rest.
            _db.Answer(Package + "sp_get_issuer_info_for_cusip", Database.Table("id, id_type, issuer_name, torroto_id", new object[] { "H1", "M", null, "T1" }, new object[] { "H2", "M", null, "T2" }));
            _gateway.Answer("GetMultipleOrgNames", new[] { new OrgName { TorrotoId = "T1", OrganizationName = "Ames" } });

            var issuers = new IssuerHomePageProcessor().GetIssuerHomepagesByC9("037833100");

            Assert.Equal(new[] { "AMES", "TORROTO ID T2" }, issuers.Select(i => i.IssuerName));
        }
    }
}
