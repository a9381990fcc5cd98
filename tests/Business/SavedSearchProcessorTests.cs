using System;
using System.Collections.Generic;
using System.Linq;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.SearchDomain;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.EmmaAccount;
using NorroRen.BusinessModel.Model.Search;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // Saved searches, alert groups for a search and the trade export (SavedSearchProcessor) for the account in the session.
    public class SavedSearchProcessorTests : IDisposable
    {
        /// <summary>
        /// The processor answers with JSON strings, so even the error text comes back quoted.
        /// </summary>
        private const string Failed = "\"An internal error has occured\"";

        private readonly MyEmmaDataStandIn _myEmma = StandInHost.Start<MyEmmaDataStandIn>();
        private readonly EmmaAccountStandIn _accounts = StandInHost.Start<EmmaAccountStandIn>();
        private readonly SessionKit _web = new SessionKit(new EmmaAccount { AccountId = "U1" });

        public void Dispose()
        {
            _web.Dispose();
        }

        /// <summary>
        /// MAX_EXCEED answers "max" for confirmed or gateway-merged users and "confirm" for
        /// everyone else. An unknown status gives "bad internal return".
        /// </summary>
        [Theory]
        [InlineData(SavedSearchInsertStatus.SUCCESS, false, null, "\"success\"")]
        [InlineData(SavedSearchInsertStatus.DUPLICATE_RECORD, false, null, "\"already exists\"")]
        [InlineData(SavedSearchInsertStatus.MAX_EXCEED, true, null, "\"max:20\"")]
        [InlineData(SavedSearchInsertStatus.MAX_EXCEED, false, "G1", "\"max:20\"")]
        [InlineData(SavedSearchInsertStatus.MAX_EXCEED, false, null, "\"confirm:20\"")]
        [InlineData(7, false, null, "\"bad internal return\"")]
        public void Saving_a_search_reports_the_service_status_and_the_cap_by_confirmation(int status, bool confirmed, string gatewayUser, string json)
        {
            _web.Session["emmaAccount"] = new EmmaAccount { AccountId = "U1", IsConfirmed = confirmed };
            // This session key includes its trailing space, and the value is looked up under
            // exactly this key.
            _web.Session["GatewayUserId "] = gatewayUser;
            _myEmma.Answer("InsertSavedSearch", status);

            var result = new SavedSearchProcessor().SaveSearch(new SavedSearch { AccountId = "U1", SearchName = "VA bonds", Criteria = "<c/>" }, true);

            Assert.Equal(json, result);
            var sent = _myEmma.SentTo("InsertSavedSearch").Single().Args;
            // The cap of 20 is sent to the service as the third argument.
            Assert.Equal(new object[] { "VA bonds", true, 20 }, new[] { ((SavedSearch)sent[0]).SearchName, sent[1], sent[2] });
        }

        [Fact]
        public void Service_failures_become_the_internal_error_message()
        {
            // Every service call fails, including GetUser behind the list. Each of the five
            // methods returns the same message rather than throwing.
            foreach (var operation in new[] { "InsertSavedSearch", "GetSavedSearch", "DeleteSavedSearch", "SaveSearchExport" })
            {
                _myEmma.Answer(operation, new Exception("down"));
            }
            _accounts.Answer("GetUser", new Exception("down"));
            var processor = new SavedSearchProcessor();

            Assert.Equal(new[] { Failed, Failed, Failed, Failed, Failed },
                new[] { processor.SaveSearch(new SavedSearch(), false), processor.GetSavedSearch("x"), processor.DeleteSavedSearch("x"), processor.SaveSearchExport(new SearchExport()), processor.GetSavedSearchList() });
        }

        /// <summary>
        /// The list needs a confirmed account or a gateway user. Otherwise only "confirm" comes
        /// back.
        /// </summary>
        [Theory]
        [InlineData(true, null, "[{\"Name\":\"VA bonds\"},{\"Name\":\"Calls\"}]")]
        [InlineData(false, "G1", "[{\"Name\":\"VA bonds\"},{\"Name\":\"Calls\"}]")]
        [InlineData(false, null, "\"confirm\"")]
        public void The_saved_search_list_is_shown_to_confirmed_or_merged_users_only(bool confirmed, string gatewayUser, string json)
        {
            _web.Session["GatewayUserId "] = gatewayUser;
            _accounts.Answer("GetUser", new EmmaAccount { AccountId = "U1", IsConfirmed = confirmed });
            _myEmma.Answer("GetSavedSearchList", new List<string> { "VA bonds", "Calls" });

            Assert.Equal(json, new SavedSearchProcessor().GetSavedSearchList());
            // Confirmation is read from a fresh GetUser for the session account, not from the
            // session copy.
            Assert.Equal("U1", _accounts.SentTo("GetUser").Single().Args[0]);
        }

        [Fact]
        public void A_saved_search_is_read_deleted_and_exported_for_the_session_account()
        {
            _myEmma.Answer("GetSavedSearch", "<criteria state=\"VA\"/>").Answer("GetPreviouslyExportedUniqueCusipList", new List<string> { "037833100" });
            var processor = new SavedSearchProcessor();

            // The criteria XML comes back as a JSON string, with its inner quotes escaped.
            Assert.Equal("\"<criteria state=\\\"VA\\\"/>\"", processor.GetSavedSearch("VA bonds"));
            Assert.Equal("\"success\"", processor.DeleteSavedSearch("Calls"));
            Assert.Equal("\"success\"", processor.SaveSearchExport(new SearchExport { AccountId = "U1", RowCount = 3 }));
            Assert.Equal(new[] { "037833100" }, processor.GetPreviouslyExportedUniqueCusipList(D.T("2024-06-12")));

            Assert.Equal(new object[] { "U1", "VA bonds" }, _myEmma.SentTo("GetSavedSearch")[0].Args);
            // Delete passes "EMMA" as the third argument. Only the first three arguments are
            // checked.
            Assert.Equal(new object[] { "U1", "Calls", "EMMA" }, _myEmma.SentTo("DeleteSavedSearch")[0].Args.Take(3));
            Assert.Equal(3, ((SearchExport)_myEmma.SentTo("SaveSearchExport")[0].Args[0]).RowCount);
            Assert.Equal(new object[] { "U1", D.T("2024-06-12") }, _myEmma.SentTo("GetPreviouslyExportedUniqueCusipList")[0].Args);
        }

        [Fact]
        public void Alert_groups_offered_leave_out_individual_cusips_and_groups_over_the_cap()
        {
            var alerts = new List<AlertRegistration>
            {
                new AlertRegistration { Cusip9 = "1", GroupId = "AS1", GroupName = "NONE" },
                new AlertRegistration { Cusip9 = "2", GroupId = "G1", GroupName = "Virginia" }, new AlertRegistration { Cusip9 = "3", GroupId = "G1", GroupName = "Virginia" }
            };
            alerts.AddRange(Enumerable.Range(0, 2501).Select(i => new AlertRegistration { Cusip9 = "C" + i, GroupId = "G2", GroupName = "Big" }));
            _myEmma.Answer("GetCusipAlerts", alerts);

            var groups = new SavedSearchProcessor().GetSearchEligibleAlertGroups();

            // The "NONE" group of individual CUSIPs is left out, and so is "Big" with 2,501
            // CUSIPs, over the 2,500 cap. The placeholder comes first with an empty id and a count
            // of 0.
            Assert.Equal(new[] { "/Select a Group (2,500 CUSIPs Max.)/0", "G1/Virginia/2" }, groups.Select(g => g.GroupID + "/" + g.GroupName + "/" + g.GroupCusipCount));
            Assert.Equal(new object[] { "U1" }, _myEmma.SentTo("GetCusipAlerts")[0].Args);
        }

        [Fact]
        public void Without_an_account_only_the_placeholder_group_is_offered()
        {
            _web.Session.Remove("emmaAccount");
            var processor = new SavedSearchProcessor();

            // Without an account, the service is never called and only the placeholder is offered.
            Assert.StartsWith("[{\"GroupID\":\"\",\"GroupName\":\"Select a Group (2,500 CUSIPs Max.)\"", processor.GetSearchEligibleAlertGroupsJsonString());
            Assert.Equal("Select a Group (2,500 CUSIPs Max.)/", processor.GetSearchEligibleAlertGroupsListItems().Select(i => i.Text + "/" + i.Value).Single());
            Assert.Empty(_myEmma.Sent);
        }

        /// <summary>
        /// 300 + 250 - 60 = 490 distinct CUSIPs stay within the limit, while 300 + 250 - 49 = 501
        /// exceed it.
        /// </summary>
        [Theory]
        [InlineData(300, 250, 60, false)]
        [InlineData(300, 250, 49, true)]
        public void An_export_may_reach_500_distinct_cusips_with_the_earlier_ones(int earlier, int added, int shared, bool exceeds)
        {
            var old = Enumerable.Range(0, earlier).Select(i => "C" + i).ToList();
            var more = Enumerable.Range(earlier - shared, added).Select(i => "C" + i).ToList();

            Assert.Equal(exceeds, new SavedSearchProcessor().SearchExportExceedsAllowedCusipLimit(old, more));
        }

        [Fact]
        [EnUs]
        public void Trades_export_as_csv_under_a_header_with_blank_columns_kept_and_a_bare_percent_cleared()
        {
            var trades = new List<SearchResultTrade>
            {
                new SearchResultTrade { SecurityIdText = "037833100", SecurityDescriptionText = "Water, Sewer \"A\"", InterestRateText = "%", Price = 101.5, TradeAmount = 25000, TradeType = "S", BrokersBrokerInd = "Y" }
            };

            // The CSV ends with a newline, so the split leaves one empty last element.
            var lines = new SavedSearchProcessor().GetCsv(trades).Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Equal("Security Id,Security Description,Trade Date,Maturity Date,Interest Rate,Price %,Yield %,Trade Amt,Trade Type,When Issued Indicator,Brokers Broker Indicator,Weighted Price Indicator,LOPT Indicator,Unable to Validate DP", lines[0]);
            // Commas and quotes in the description force quoting, with the inner quotes doubled. A
            // bare "%" rate becomes empty, the price gains "%", "$25,000" is quoted for its comma,
            // and "S" reads "Customer bought".
            Assert.Equal("037833100,\"Water, Sewer \"\"A\"\"\",,,,101.5%,,\"$25,000\",Customer bought,,Y,,,", lines[1]);
            Assert.Equal(new[] { "" }, lines.Skip(2));
            // A trailing comma yields an empty last field, and a quoted comma stays inside its
            // field.
            Assert.Equal(new[] { "a", "b,c", "" }, new CsvElement("a,\"b,c\","));
            Assert.Equal("Water, Sewer \"A\"", new CsvElement(lines[1])[1]);
        }
    }
}
