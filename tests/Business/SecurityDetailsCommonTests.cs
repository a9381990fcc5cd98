using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.SecurityDetails;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using NorroRen.Tests.DataAccess;
using SecurityMaster.Contracts.Kbs;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // The security details page (SecurityDetailsCommon, SecuritySessionManager) with the account in a real session.
    public class SecurityDetailsCommonTests : IDisposable
    {
        private const string Cusip = "037833100";
        private const string Exceeded = "You have exceeded your limit for alerts on securities. To add this security, please select \"Edit Alerts\" and manage your alerts.";

        /// <summary>
        /// Every test starts with a fresh database and a session signed in as account U1.
        /// </summary>
        private readonly MyEmmaDataStandIn _myEmma = StandInHost.Start<MyEmmaDataStandIn>();
        private readonly Database _db = Kit.Fresh();
        private SessionKit _web = new SessionKit(new EmmaAccount { AccountId = "U1" });

        public void Dispose()
        {
            // The session is replaced in one test, so the field is disposed rather than the first
            // instance.
            _web.Dispose();
        }

        private static List<AlertRegistration> Alerts(params string[] cusips)
        {
            return cusips.Select(c => new AlertRegistration { Cusip9 = c, UserAccountId = "U1" }).ToList();
        }

        [Fact]
        public void A_new_alert_is_added_to_the_individual_group_with_every_flag_but_bank_loans()
        {
            // The account already has one other alert and a limit of 10, so the new one fits.
            _myEmma.Answer("GetCusipAlerts", Alerts("594918104")).Answer("GetUserCusipAlertLimit", new CusipAlertLimit { CusipLimit = 10, Reason = "INDVIDUAL" });

            Assert.True(new SecurityDetailsCommon().AddSecurityAlert(Cusip));

            var alert = (AlertRegistration)_myEmma.SentTo("AddCusipAlertWithSubtype").Single().Args[0];
            // New alerts go to group AS1 named NONE. Every document flag is set except the
            // bank-loan one.
            Assert.Equal(new[] { "U1", Cusip, "AS1", "NONE" }, new[] { alert.UserAccountId, alert.Cusip9, alert.GroupId, alert.GroupName });
            Assert.Equal(new bool?[] { true, true, true, true, false, true, true },
                new[] { alert.PMDocAlertFlag, alert.CDEventDocAlertFlag, alert.CDFinancialDocAlertFlag, alert.CDABSDocAlertFlag, alert.CDBLDocAlertFlag, alert.TradeAlertFlag, alert.ShortDocAlertFlag });
            Assert.Equal(new object[] { "U1" }, _myEmma.SentTo("GetUserCusipAlertLimit")[0].Args);
        }

        /// <summary>
        /// At the limit, an alert already on this CUSIP reports the duplicate message rather than
        /// the limit. For a grouped domain, the listed group CUSIPs appear to count with existing
        /// alerts: 1 alert plus 3 group CUSIPs against a limit of 3, or 2 plus 3 against 5, is
        /// refused.
        /// </summary>
        [Theory]
        [InlineData(10, "INDVIDUAL", "a,b,c,d,e,f,g,h,i,j", Exceeded)]
        [InlineData(10, "INDVIDUAL", "a,b,c,d,e,f,g,h,i," + Cusip, "You are already signed up for alerts on CUSIP 037833100")]
        [InlineData(3, "GROUPED DOMAIN", "a", Exceeded)]
        [InlineData(5, "GROUPED DOMAIN", "a,b", Exceeded)]
        public void An_alert_over_the_limit_or_already_there_is_refused_with_a_message(int limit, string reason, string alerted, string message)
        {
            _myEmma.Answer("GetCusipAlerts", Alerts(alerted.Split(',')))
                .Answer("GetUserCusipAlertLimit", new CusipAlertLimit { CusipLimit = limit, Reason = reason, GroupedCusips = new List<string> { "x", "y", "z" } });
            var details = new SecurityDetailsCommon();

            Assert.False(details.AddSecurityAlert(Cusip));
            Assert.Equal(message, details.ErrorMessage);
            Assert.Empty(_myEmma.SentTo("AddCusipAlertWithSubtype"));
        }

        /// <summary>
        /// A limit of -1 accepts the request, and an existing alert on the CUSIP is not sent again.
        /// A CUSIP in the group list is accepted even though 1 alert plus 2 group CUSIPs exceed a
        /// limit of 2.
        /// </summary>
        [Theory]
        [InlineData(-1, "INDVIDUAL", Cusip, 0)]
        [InlineData(2, "GROUPED DOMAIN", "a", 1)]
        public void Without_an_enforced_limit_or_for_a_cusip_of_the_group_the_alert_is_accepted_once(int limit, string reason, string alerted, int added)
        {
            _myEmma.Answer("GetCusipAlerts", Alerts(alerted)).Answer("GetUserCusipAlertLimit", new CusipAlertLimit { CusipLimit = limit, Reason = reason, GroupedCusips = new List<string> { Cusip, "x" } });

            Assert.True(new SecurityDetailsCommon().AddSecurityAlert(Cusip));
            Assert.Equal(added, _myEmma.SentTo("AddCusipAlertWithSubtype").Count);
        }

        [Fact]
        public void Without_a_signed_in_account_no_alert_is_asked_for()
        {
            // A session with no account replaces the signed-in one. Nothing is sent to the alert
            // service at all.
            _web.Dispose();
            _web = new SessionKit();
            var details = new SecurityDetailsCommon();

            Assert.False(details.AddSecurityAlert(Cusip));
            Assert.Equal("Error: no MyEMMMA account", details.ErrorMessage);
            Assert.Empty(_myEmma.Sent);
        }

        [Fact]
        public void A_security_carries_its_dsa_description_and_an_unknown_one_is_null()
        {
            // The first lookup finds a row and the second finds none. The DSA query runs only for
            // the found security.
            _db.Answer("pkg_cusip.sp_get_full_cusip_detail", Kit.Named(SecurityDaoTests.FullDetailColumns, SecurityDaoTests.FullDetailRow()));
            _db.Answer("pkg_cusip.sp_get_full_cusip_detail", Kit.Named(SecurityDaoTests.FullDetailColumns));
            _db.Answer("emma.pkg_dsa_queries.sp_get_security_info", Database.Table("issue_desc, secondary_issue_desc, issue_type, state, compl_call_date", new object[] { "Water Bonds", "2030", "REV", "IA", D.T("2026-01-01") }));
            var details = new SecurityDetailsCommon();

            var security = details.GetSecurityByCusip9(Cusip);

            Assert.Equal(new object[] { "Water Bonds", "2030", "REV", "IA", D.T("2026-01-01") },
                new object[] { security.DsaIssueDesc, security.DsaSecondaryIssueDesc, security.DsaIssueType, security.DsaState, security.CompletelyCalledDate });
            Assert.Null(details.GetSecurityByCusip9("594918104"));
            Assert.Single(_db.SentTo("emma.pkg_dsa_queries.sp_get_security_info"));
        }

        [Fact]
        public void Issuer_home_page_links_are_plain_text_a_single_url_or_a_list()
        {
            var details = new SecurityDetailsCommon();
            var one = new List<IHomeIssuer> { new IHomeIssuer { IHomeIssuerId = "H1", IdType = "M", IssuerName = "Ames & Co" } };
            var two = one.Concat(new[] { new IHomeIssuer { IHomeIssuerId = "H2", IdType = "G", IssuerName = "Bly" } }).ToList();

            // No issuers gives plain text. One issuer gives a label and its own URL, while two
            // give "#" and a list of links. Ampersands in the URL and the name are HTML-encoded.
            Assert.Equal("No issuer homepage available", details.GetQtipForHomeIssuers(new List<IHomeIssuer>()));
            Assert.Equal("<span class='pb-2 d-block'>View Issuer Homepage</span>", details.GetQtipForHomeIssuers(one));
            Assert.Equal("http://127.0.0.1:18080/IssuerHomePage/Issuer?id=H1&type=M", details.GetUrlForHomeIssuer(one));
            Assert.Equal("#", details.GetUrlForHomeIssuer(two));
            Assert.EndsWith("<a class='ihpLink' href=\"http://127.0.0.1:18080/IssuerHomePage/Issuer?id=H1&amp;type=M\">Ames &amp; Co</a>"
                + "<a class='ihpLink' href=\"http://127.0.0.1:18080/IssuerHomePage/Issuer?id=H2&amp;type=G\">Bly</a>", details.GetQtipForHomeIssuers(two));
        }

        [Fact]
        public void Issuer_websites_of_a_cusip_are_the_one_url_or_links_named_by_their_text()
        {
            // A null display text falls back to the URL itself, encoded. A single URL is returned
            // bare, with a count of 1.
            var urls = Database.Table("issuer_url_num, url, url_display_text", new object[] { 1m, "https://ames.example", "Ames" }, new object[] { 2m, "https://b.example/?a=1&b=2", null });
            _db.Answer("pkg_issuer_home_page.sp_get_issuer_urls_cusip", urls);
            _db.Answer("pkg_issuer_home_page.sp_get_issuer_urls_cusip", Database.Table("issuer_url_num, url, url_display_text", new object[] { 1m, "https://ames.example", "Ames" }));
            var details = new SecurityDetailsCommon();
            int count;

            var links = details.GetQtipForIssuerUrls(Cusip, out count);
            var single = details.GetQtipForIssuerUrls(Cusip, out int singleCount);

            Assert.Equal(2, count);
            Assert.Equal("<a href=\"https://ames.example\" target=\"_blank\" ga-name=\"DisclosureDocuments/IssuerWebsite\">Ames</a><br>"
                + "<a href=\"https://b.example/?a=1&amp;b=2\" target=\"_blank\" ga-name=\"DisclosureDocuments/IssuerWebsite\">https://b.example/?a=1&amp;b=2</a><br>", links);
            Assert.Equal(new object[] { "https://ames.example", 1 }, new object[] { single, singleCount });
            // An empty CUSIP gives an empty string and a count of 0.
            Assert.Equal(new object[] { "", 0 }, new object[] { details.GetQtipForIssuerUrls("", out count), count });
        }

        [Theory]
        [InlineData("Y", "pkg_g32.sp_get_g32_cusip9_rmkt_ncic", "pkg_g32.sp_get_g32_decl_f_rmkt_ncic_c9")]
        [InlineData("N", "pkg_g32.sp_get_g32_cusip9", "pkg_g32.sp_get_g32_decl_flag_cusip9")]
        public void G32_details_come_from_the_remarketing_or_the_new_issue_records_and_reporting_from_the_new_issue(string remarketing, string g32, string flag)
        {
            // A remarketing flag of Y switches both the G-32 detail query and the declaration-flag
            // query. Financial reporting always comes from the same query. A declaration flag of
            // "Y" is read as true.
            _db.Answer("pkg_g32.sp_is_cusip_remarketing_ncic").WithOutput("p_remarketing_ncic_flag", remarketing);
            _db.Answer(g32, Database.Table("transaction_id, submission_id, update_date_time, update_user, provider_type, disclosure_provider_text, filing_on_day, filing_on_month, fiscal_year_end_month, fiscal_year_end_day, filing_after_fiscal_count, filing_after_fiscal_units",
                new object[] { "T1", "S1", D.T("2024-01-01"), "u1", "ISSUER", "County", null, null, null, null, null, null }));
            _db.Answer(flag, Database.Table("g32_declaration_flag", new object[] { "Y" }));
            _db.Answer("pkg_g32.sp_get_fnclrpt_cusip9_nm", Database.Table("transaction_id, submission_id, update_date_time, update_user, disclosure_description, fiscal_year_end_day, fiscal_year_end_month, days_after_fiscal_year_end, gaap_addl_information, gaap_type, organization_url, organization_addl_information, reporting_addl_information, submission_status, provider_type, principal_torroto_id",
                new object[] { "T2", "S2", null, "u2", "Audit", null, null, null, null, "GASB", null, null, null, "PUBLISHED", "ISSUER", "P1" }));

            var detail = new SecurityDetailsCommon().BuildG32FinancialReporting(Cusip);

            Assert.Equal(new object[] { "T1", true, "Audit" }, new object[] { detail.G32SecurityDetail.TransactionId, detail.G32DeclarationFlag, detail.FinancialReportingSecurityDetail.Single().Description });
            Assert.Equal(Cusip, Kit.Sent(g32)["p_cusip9"]);
        }

        [Fact]
        public void Related_securities_come_from_the_index_and_are_kept_per_cusip_in_the_session()
        {
            StandInHost.Start<EmmaKbsStandIn>().Answer("GetRelatedSecurities", new[] { new RelatedSecurity(), new RelatedSecurity() });
            var sessions = new SecuritySessionManager();

            var related = new SecurityDetailsCommon().GetRelatedSecurities(Cusip);
            // Setting the same CUSIP again replaces the earlier list, and the very instance given
            // is kept. An unknown CUSIP gives null.
            sessions.SetRelatedCusips(Cusip, related);
            sessions.SetRelatedCusips("594918104", new List<RelatedSecurity>());
            sessions.SetRelatedCusips("594918104", related);

            Assert.Equal(2, sessions.GetRelatedCusips(Cusip).Count);
            Assert.Same(related, sessions.GetRelatedCusips("594918104"));
            Assert.Null(sessions.GetRelatedCusips("111111111"));
            // Clear removes the single session entry that holds every CUSIP's list.
            sessions.Clear();
            Assert.Null(_web.Session["related-securities"]);
            Assert.Null(sessions.GetRelatedCusips(Cusip));
        }
    }
}
