using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.TorrotoIlogWSProxy;
using NorroRen.Business.Domain;
using NorroRen.BusinessModel.Model.G37;
using NorroRen.Tests.DataAccess;
using StandIns.Services;
using Xunit;
using GatewayName = NorroRen.Business.DataAccess.GatewayWS2Proxy.OrgName;
using IlogName = NorroRen.Business.DataAccess.TorrotoIlogWSProxy.OrgName;

namespace NorroRen.Tests.Business
{
    // The G-37 search (G37SearchProcessor over G37SearchDAO, the TORROTO Ilog service and gateway names).
    [EnUs]
    public class G37SearchTests
    {
        /// <summary>
        /// The default and advanced procedures return these column names, while the name searches
        /// return the snake-case ones.
        /// </summary>
        private const string PascalColumns = "DocumentID, MSRBID, ReceivedDate, ReportYear, ReportQuarter, FormType, TransactionID, SubmissionID, File_Id, File_Path, File_Name";
        private const string SnakeColumns = "document_id, principal_torroto_id, received_date, report_period_year, report_period_qtr, form_type, transaction_id, submission_id, file_id, file_path, file_name";

        private readonly TorrotoIlogWSStandIn _ilog = StandInHost.Start<TorrotoIlogWSStandIn>();
        private readonly GatewayWS2StandIn _gateway = StandInHost.Start<GatewayWS2StandIn>();
        private readonly Database _db = Kit.Fresh();

        private static AdvancedG37SearchModel Model()
        {
            return new AdvancedG37SearchModel { EnteredDealerTorrotoId = "A1", SelectedDealerTorrotoId = "First", FormType1 = "G-37" };
        }

        private static object[] Filing(string id, string received)
        {
            // Filing("A1", …) gives document DA1, transaction TA1, submission SA1 and file FA1; a
            // null received date is allowed.
            return new object[] { "D" + id, id, D.N(received), 2023m, 1m, "G-37", "T" + id, "S" + id, "F" + id, "/p", "g37.pdf" };
        }

        [Fact]
        public void Dealer_names_with_g37_filings_take_their_aliases_and_alias_only_dealers_get_gateway_names()
        {
            _ilog.Answer("IterativeDealerMASearch", new[] { new IlogName { TorrotoId = "A1", OrganizationName = "ACME SECURITIES" }, new IlogName { TorrotoId = "A2", OrganizationName = "ACME ADVISORS" } });
            _db.Answer("pkg_g37.sp_get_torroto_ids_with_g37_subm", Database.Table("principal_torroto_id", new object[] { "A1" }));
            _db.Answer("pkg_g37.sp_iter_search_dealer_alias", Database.Table("torroto_id, alias_name", new object[] { "A1", "Acme Sec" }, new object[] { "A3", "Acme Cap" }, new object[] { "A1", "Acme 2" }));
            _gateway.Answer("GetMultipleOrgNames", new[] { new GatewayName { TorrotoId = "A3", OrganizationName = "Acme Capital" }, new GatewayName { TorrotoId = "A1", OrganizationName = "Acme Securities Inc" } });

            // Ilog finds A1 and A2, and only A1 has G-37 filings, so A2 is dropped. Alias rows add
            // A3, which has no Ilog name, and A1 twice.
            var results = new G37SearchProcessor().IterativeDealerSearch("acme");

            // A3 is named by the gateway. The first A1 alias keeps the Ilog name and the second
            // takes the gateway one, in this order.
            Assert.Equal(new[] { "A3/Acme Capital/Acme Cap", "A1/ACME SECURITIES/Acme Sec", "A1/Acme Securities Inc/Acme 2" }, results.Select(r => r.TorrotoId + "/" + r.OrgName + "/" + r.AliasName));
            Assert.Equal("acme", _ilog.SentTo("IterativeDealerMASearch").Single().Args[0]);
            // The Ilog ids go to the procedure joined with "|".
            Assert.Equal("A1|A2", Kit.Sent("pkg_g37.sp_get_torroto_ids_with_g37_subm")["p_torroto_ids"]);
            Assert.Equal(new[] { "A3", "A1" }, (string[])_gateway.SentTo("GetMultipleOrgNames").Single().Args[0]);
        }

        [Fact]
        public void Dealer_filings_add_alias_filings_of_other_dealers_newest_first()
        {
            _ilog.Answer("DealerMASearch", new[] { new DealerMAOrg { TorrotoId = "A1", Name = "First Bank" } });
            _db.Answer("pkg_g37.sp_g37_search_nm", Database.Table(SnakeColumns, Filing("A1", "2023-02-01")));
            // The alias search also returns A1, but A1 appears once in the result. A0 and A2 share
            // a received date, and A0 comes first.
            _db.Answer("pkg_g37.sp_g37_search_by_alias_nm", Database.Table(SnakeColumns, Filing("A1", "2023-04-01"), Filing("A2", "2023-03-01"), Filing("A0", "2023-03-01")));
            _gateway.Answer("GetMultipleOrgNames", new[] { new GatewayName { TorrotoId = "A2", OrganizationName = "Second Bank" } });

            var results = new G37SearchProcessor().SearchDealers(Model());

            // A0 has no gateway name, so it shows as "TORROTO ID A0"; A1 keeps its Ilog name.
            Assert.Equal(new[] { "A0/TORROTO ID A0", "A2/Second Bank", "A1/First Bank" }, results.Select(r => r.MSRBID + "/" + r.Dealer));
            // Ilog receives both the entered id and the selected id.
            Assert.Equal(new object[] { "A1", "First" }, _ilog.SentTo("DealerMASearch").Single().Args);
            Assert.Equal("A1", Kit.Sent("pkg_g37.sp_g37_search_nm")["p_torroto_ids"]);
        }

        [Fact]
        public void Dealer_searches_give_an_empty_list_when_the_ilog_service_fails()
        {
            // When Ilog fails, both searches return empty lists and the database is never queried.
            _ilog.Answer("IterativeDealerMASearch", new Exception("down")).Answer("DealerMASearch", new Exception("down"));
            var processor = new G37SearchProcessor();

            Assert.Empty(processor.IterativeDealerSearch("acme"));
            Assert.Empty(processor.SearchDealers(Model()));
            Assert.Empty(_db.Sent);
        }

        [Fact]
        public void Latest_and_searched_filings_carry_the_gateway_dealer_names()
        {
            _db.Answer("pkg_g37.sp_get_g37_default_subms_nm", Database.Table(PascalColumns, Filing("A1", null), Filing("A2", null)));
            _db.Answer("pkg_g37.sp_get_g37_submissions_adv_nm", Database.Table(PascalColumns, Filing("A2", "2023-02-01")));
            _gateway.Answer("GetMultipleOrgNames", new[] { new GatewayName { TorrotoId = "A1", OrganizationName = "First Bank" } });
            var processor = new G37SearchProcessor();

            // A2 has no gateway name, so it falls back to "TORROTO ID A2".
            Assert.Equal(new[] { "First Bank", "TORROTO ID A2" }, processor.GetLatestSubmissions(25).Select(r => r.Dealer));
            Assert.Equal("TORROTO ID A2", processor.Search(Model()).Single().Dealer);
            // The requested count reaches the procedure unchanged as p_record_count.
            Assert.Equal(25, Kit.Sent("pkg_g37.sp_get_g37_default_subms_nm")["p_record_count"]);
        }
    }
}
