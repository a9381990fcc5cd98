using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Issuer home page data.
    public class IssuerHomePageDaoTests
    {
        private const string Package = "pkg_issuer_home_page.";
        private const string IHomeColumns = "id, id_type, issuer_name, torroto_id";
        private const string CdColumns = "file_id, file_posting_date, submission_id, doc_categories, last_submission_date, orig_posting_date";

        [Fact]
        public void ContactUrlsStateIssuersAndStateName()
        {
            var db = Database.Instance;
            db.Reset();
            // The row has no home page id; the "H1" asserted below is echoed from the argument.
            db.Answer(Package + "sp_get_issuer_contact", Kit.Named("torroto_id, issuer_state, issuer_type, issuer_homepage_name, point_of_contact, contact_address, contact_city, contact_state, contact_zip_code, contact_phone_number, contact_phone_ext, contact_email_address, show_presale_flag, auto_assign_flag, addl_info_contact1, addl_info_contact1_url, addl_info_contact2, addl_info_contact2_url, addl_info_contact3, addl_info_contact3_url, paying_agent, paying_agent_url",
                Kit.R("torroto_id", "T1", "issuer_homepage_name", "City of X", "contact_city", "Xville", "show_presale_flag", "Y", "auto_assign_flag", "N", "paying_agent_url", "https://pay.example")));
            db.Answer(Package + "sp_get_issuer_urls", Database.Table("issuer_url_num, url, url_display_text", new object[] { 2m, "https://x.example", "X" }));
            db.Answer(Package + "sp_get_state_issuers_nc", Database.Table("id, torroto_id, id_type, issuer_type, issuer_name", new object[] { "I1", "T1", "ORG", "CITY", "City of X" }));
            db.Answer(Package + "sp_get_issuer_by_ihome_id", Database.Table("issuer_name, issuer_state", new object[] { "City of X", "NY" }));
            // No table is given, and the assert expects an empty string.
            db.Answer(Package + "sp_get_common_state_name");
            var dao = new IssuerHomePageDAO();

            var contact = dao.GetIssuerContact("H1");
            Assert.Equal(new[] { "H1", "T1", "City of X", "Xville", "https://pay.example" }, new[] { contact.IssuerHomePageId, contact.TorrotoId, contact.IssuerHomePageName, contact.City, contact.PayingAgentUrl });
            // show_presale_flag "Y" reads as true and auto_assign_flag "N" as false.
            Assert.True(contact.DisplayPresale);
            Assert.False(contact.AutoAssign);
            // contact_email_address is not set in the row and reads as null.
            Assert.Null(contact.Email);
            Assert.Equal("H1", db.SentTo(Package + "sp_get_issuer_contact")[0]["p_issuer_homepage_id"]);

            var url = dao.GetIssuerUrls("H1").Single();
            // issuer_url_num stays a decimal, 2m.
            Assert.Equal(new object[] { "H1", 2m, "https://x.example", "X" }, new object[] { url.IssuerHomePageId, url.UrlNumber, url.Url, url.DisplayText });
            var issuer = dao.GetStateIssuers("NY").Single();
            // The torroto_id column lands in MSRBID.
            Assert.Equal(new[] { "I1", "T1", "ORG", "CITY", "City of X" }, new[] { issuer.Id, issuer.MSRBID, issuer.IdType, issuer.IssuerType, issuer.IssuerName });
            Assert.Equal("NY", dao.GetIHomeIssuer("G1").IssuerState);
            Assert.Equal("", dao.GetCommonStateName("NY"));
        }

        [Fact]
        public void IssuesTradesOfferingDocumentsRefundingsAndPresales()
        {
            // Pins the culture that the "06/01/2030" and "5.25%" texts below depend on.
            Kit.EnUs();
            var db = Database.Instance;
            db.Reset();
            db.Answer(Package + "sp_get_issuer_issues_nc_v2", Database.Table("issue_id, dated_date, issue_desc, issue_matured_ind, min_maturity_date, max_maturity_date",
                new object[] { "E1", Kit.D(2020, 1, 1), "Bonds", "N", Kit.D(2021, 1, 1), null }));
            db.Answer(Package + "sp_get_trades_v1", Kit.Named("issue_desc, security_id, trade_date_time, maturity_date, interest_rate, price, yield, trade_amount, trade_type, when_issued_ind, brokers_broker_ind, weighted_price_ind, lopt_ind, ats_ind, ntbc_ind, calc_type, calc_date_param, calc_price_param, unable_to_validate_flag",
                Kit.R("security_id", "037833100", "maturity_date", Kit.D(2030, 6, 1), "interest_rate", 5.25m, "price", 101.5m, "trade_amount", 25000m, "trade_type", "S", "calc_price_param", 100m)));
            db.Answer(Package + "sp_get_last_trade_date", Database.Table("last_trade_date", new object[] { Kit.D(2024, 2, 2) }));
            db.Answer(Package + "sp_get_issuer_os_nc_v2", Database.Table("issue_id, file_id, dated_date, issue_desc, min_maturity_date, max_maturity_date, file_posting_date", new object[] { "E1", "F1", null, null, null, null, Kit.D(2020, 1, 2) }));
            db.Answer(Package + "sp_get_issuer_refundings", Database.Table("issue_id, issue_desc, file_id, file_posting_date", new object[] { "E2", "Refunding", "F2", null }));
            db.Answer(Package + "sp_get_issuer_presale", Database.Table("submission_id, issue_desc, posting_date_time, dated_date", new object[] { "PS1", "Notes", Kit.D(2024, 3, 3), null }));
            var dao = new IssuerHomePageDAO();

            var issue = dao.GetIssues("I1", "ORG").Single();
            Assert.Equal(new object[] { "E1", "Bonds", "N", Kit.D(2021, 1, 1), null }, new object[] { issue.IssueId, issue.IssueDesc, issue.IssueMaturedInd, issue.MinMaturityDate, issue.MaxMaturityDate });
            var issuesSent = db.SentTo(Package + "sp_get_issuer_issues_nc_v2")[0];
            Assert.Equal(new object[] { "I1", "ORG" }, new[] { issuesSent["p_id"], issuesSent["p_type"] });

            var trade = dao.GetTrades("I1", "ORG", Kit.D(2024, 1, 1), Kit.D(2024, 1, 31)).Single();
            // Decimal columns read as doubles; yield is absent and stays null.
            Assert.Equal(new double?[] { 5.25, 101.5, null, 25000 }, new[] { trade.InterestRate, trade.Price, trade.Yield, trade.TradeAmount });
            Assert.Equal(new[] { "06/01/2030", "5.25%", "S" }, new[] { trade.MaturityDateText, trade.InterestRateText, trade.TradeType });
            // calc_price_param keeps its decimal type.
            Assert.Equal(100m, trade.CalcPrice);
            Assert.Equal(Kit.D(2024, 1, 31), db.SentTo(Package + "sp_get_trades_v1")[0]["p_to_date"]);

            Assert.Equal(Kit.D(2024, 2, 2), dao.GetIssuerLastTradeDate("I1", "ORG"));
            // A null issue_desc comes back as an empty string; the answer serves both calls.
            Assert.Equal(new[] { "F1", "" }, new[] { dao.GetIssuerOS("I1", "ORG").Single().FileId, dao.GetIssuerOS("I1", "ORG").Single().IssueDesc });
            Assert.Equal("F2", dao.GetIssuerRefundings("I1", "ORG").Single().FileId);
            Assert.Equal(Kit.D(2024, 3, 3), dao.GetPS("T1").Single().FilePostingDate);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ContinuingDisclosureDocumentsTakeTheOriginalPostingDateOnlyUnderCdAudit(bool cdAudit)
        {
            var db = Database.Instance;
            db.Reset();
            var row = Kit.Named(CdColumns, Kit.R("file_id", "F1", "file_posting_date", Kit.D(2024, 5, 5), "submission_id", "S1", "doc_categories", "ANNUAL",
                "last_submission_date", Kit.D(2024, 5, 6), "orig_posting_date", Kit.D(2023, 1, 1)));
            // One row answers all three document procedures so each gets the same mapping check.
            foreach (var procedure in new[] { "sp_get_issuer_cd_fin_nc_v2", "sp_get_isur_cdevt_undis_nc_v2", "sp_get_issuer_cd_abs_nc" })
            {
                db.Answer(Package + procedure, row);
            }
            // The feature set decides which dates are mapped; the connection comes from the same
            // shared database.
            var dao = new IssuerHomePageDAO(() => Database.Instance.ReadConnection, cdAudit ? new FeaturesOn("CDAudit") : new FeaturesOn());

            var documents = dao.GetIssuerCDsFinancial("I1", "ORG", 30m).Concat(dao.GetIssuerCDsEvent("I1", "ORG", 30m)).Concat(dao.GetIssuerCDsABS("I1", "ORG", 30m)).ToList();

            Assert.Equal(3, documents.Count);
            // Under CDAudit the posting date is orig_posting_date (2023-01-01) instead of
            // file_posting_date (2024-05-05).
            Assert.All(documents, d => Assert.Equal(cdAudit ? Kit.D(2023, 1, 1) : Kit.D(2024, 5, 5), d.FilePostingDate));
            // LastModifiedDate is filled from last_submission_date only under CDAudit; otherwise
            // it stays null.
            Assert.All(documents, d => Assert.Equal(cdAudit ? Kit.D(2024, 5, 6) : (DateTime?)null, d.LastModifiedDate));
            Assert.Equal(new object[] { "S1", "ANNUAL" }, new object[] { documents[0].SubmissionId, documents[0].DocCategories });
            // The day window passes through unchanged as p_num_days.
            Assert.Equal(30m, db.SentTo(Package + "sp_get_issuer_cd_abs_nc")[0]["p_num_days"]);
        }

        [Fact]
        public void AbsAndBankLoanFlags()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer(Package + "sp_issuer_has_cd_abs_nc", Database.Table("HAS_ABS", new object[] { "Y" }));
            db.Answer(Package + "sp_issuer_has_cd_abs_bl_nc", Database.Table("HAS_ABS, HAS_BLD", new object[] { "N", "Y" }));
            // The second call gets this empty table.
            db.Answer(Package + "sp_issuer_has_cd_abs_bl_nc", Database.Table("HAS_ABS, HAS_BLD"));
            var dao = new IssuerHomePageDAO();

            // HAS_ABS "Y" reads as true.
            Assert.True(dao.HasIssuerCDsABS("I1", "ORG", 30m));
            var flags = dao.HasIssuerCDsABSBLD("I1", "ORG", 30m);
            Assert.False(flags["hasABS"]);
            Assert.True(flags["hasBLD"]);
            // With no row the dictionary is empty rather than holding false entries.
            Assert.Empty(dao.HasIssuerCDsABSBLD("I1", "ORG", 30m));
        }

        [Fact]
        public void HomePagesByCusipIssuePrefixSubmissionAndIssueAndUrlsByCusip()
        {
            var db = Database.Instance;
            db.Reset();
            // One home page row answers all four lookups so their mapping can be compared.
            var homePage = Database.Table(IHomeColumns, new object[] { "H1", "ORG", "City of X", "T1" });
            foreach (var procedure in new[] { "sp_get_issuer_info_for_cusip", "sp_get_issuer_for_cusip6_V2", "sp_get_issuer_by_subm", "sp_get_issuer_for_issue" })
            {
                db.Answer(Package + procedure, homePage);
            }
            db.Answer(Package + "sp_get_issuer_urls_cusip", Database.Table("issuer_url_num, url, url_display_text", new object[] { 1m, "https://x.example", "X" }));
            var dao = new IssuerHomePageDAO();

            var pages = dao.GetIssuerHomepagesByC9("037833100").Concat(dao.GetIssuerHomepagesByC6("037833")).Concat(dao.GetIssuerHomepagesBySubm("S1"))
                .Concat(dao.GetIssuerHomepagesByIssue(null, "E1", "TR1")).ToList();

            Assert.Equal(4, pages.Count);
            Assert.All(pages, p => Assert.Equal(new[] { "H1", "ORG", "City of X", "T1" }, new[] { p.IHomeIssuerId, p.IdType, p.IssuerName, p.TorrotoId }));
            Assert.Equal("037833", db.SentTo(Package + "sp_get_issuer_for_cusip6_V2")[0]["p_cusip6"]);
            Assert.Equal("TR1", db.SentTo(Package + "sp_get_issuer_for_issue")[0]["p_transaction_id"]);
            var url = dao.GetIssuerUrlsByCusip9("037833100").Single();
            // URLs looked up by CUSIP carry no home page id.
            Assert.Equal(new object[] { null, 1m, "https://x.example" }, new object[] { url.IssuerHomePageId, url.UrlNumber, url.Url });
            // This parameter name is upper case, unlike the others.
            Assert.Equal("037833100", db.SentTo(Package + "sp_get_issuer_urls_cusip")[0]["p_CUSIP9"]);
        }

        [Fact]
        public void DsaIssuesOfAnIssuerAndTheDescriptionOfASecurity()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("emma.pkg_dsa_queries.sp_get_ihome_issuer_issues", Database.Table("issue_id, dated_date, issue_desc, max_maturity_date, min_maturity_date, issue_type",
                new object[] { "E1", Kit.D(2020, 1, 1), "Bonds", null, null, "GO" }));
            db.Answer("emma.pkg_dsa_queries.sp_get_security_info", Database.Table("issue_desc, secondary_issue_desc, issue_type, state, compl_call_date",
                new object[] { "Bonds", null, "GO", "NY", Kit.D(2026, 1, 1) }));
            var dao = new DsaSearchPpDao();

            var issue = dao.GetIssuerIssues("I1", "ORG").Single();
            var info = dao.GetDsaDescForSecurity("037833100");

            Assert.Equal(new object[] { "E1", "Bonds", "GO", Kit.D(2020, 1, 1) }, new object[] { issue.IssueId, issue.IssueDesc, issue.IssueType, issue.DatedDate });
            // compl_call_date maps to CompletelyCalledDate.
            Assert.Equal(new object[] { "Bonds", null, "NY", Kit.D(2026, 1, 1) }, new object[] { info.IssueDesc, info.SecondaryIssueDesc, info.State, info.CompletelyCalledDate });
            Assert.Equal("037833100", db.SentTo("emma.pkg_dsa_queries.sp_get_security_info")[0]["p_security_id"]);
        }

        [Theory]
        [InlineData("float")]
        [InlineData("double")]
        [InlineData("decimal")]
        [InlineData("text")]
        public void NumericColumnsReadAsDoubleWhateverTheirType(string kind)
        {
            // The "text" case parses "2.5", which needs a fixed culture.
            Kit.EnUs();
            // 2.5 is exact in binary, so the float case compares equal after widening; a value
            // like 2.1f would not.
            var values = new Dictionary<string, object> { { "float", 2.5f }, { "double", 2.5d }, { "decimal", 2.5m }, { "text", "2.5" } };
            using (var reader = Database.Table("n, empty", new[] { values[kind], null }).CreateDataReader())
            {
                reader.Read();
                Assert.Equal(2.5, IssuerHomePageDAO.AsDouble(reader, "n"));
                // A null column reads as null, not 0.
                Assert.Null(IssuerHomePageDAO.AsDouble(reader, "empty"));
            }
        }
    }
}
