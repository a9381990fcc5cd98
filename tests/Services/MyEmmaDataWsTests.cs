using System.Collections.Generic;
using NorroRen.Business.DataAccess.WS;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.EmmaAccount;
using StandIns.Services;
using Xunit;
using SavedSearchInsertStatus = GatewayContracts.EmmaAccountWS.Model.SavedSearchInsertStatus;

namespace NorroRen.Tests.Services
{
    /// <summary>MyEmmaDataWS (endpointMyEMMAData) and EmmaTdsWS (endpointEmmaTds) against their hosted stand-ins.</summary>
    public class MyEmmaDataWsTests
    {
        private readonly MyEmmaDataStandIn _service = StandInHost.Start<MyEmmaDataStandIn>();

        [Fact]
        public void Saved_searches_are_inserted_listed_read_and_deleted()
        {
            // MAX_EXCEED is queued so the test shows the service's own status comes back, not a
            // default success.
            _service.Answer("InsertSavedSearch", SavedSearchInsertStatus.MAX_EXCEED)
                .Answer("GetSavedSearchList", new List<string> { "VA bonds", "Calls" })
                .Answer("GetSavedSearch", "<criteria state=\"VA\"/>");
            var ws = new MyEmmaDataWS();

            // The flag and the limit of 20 must travel as the second and third service arguments,
            // beside the search itself.
            var status = ws.InsertSavedSearch(new SavedSearch { AccountId = "u-7", SearchName = "VA bonds", Criteria = "<criteria state=\"VA\"/>" }, true, 20);
            var names = ws.GetSavedSearchList("u-7");
            var criteria = ws.GetSavedSearch("u-7", "VA bonds");
            // The two strings and the date are sent in this order, as the argument check below
            // expects.
            ws.DeleteSavedSearch("u-7", "Calls", "web", D.T("2024-06-12"));

            Assert.Equal(SavedSearchInsertStatus.MAX_EXCEED, status);
            var sent = _service.SentTo("InsertSavedSearch")[0].Args;
            Assert.Equal(new object[] { "VA bonds", "<criteria state=\"VA\"/>", true, 20 }, new[] { ((SavedSearch)sent[0]).SearchName, ((SavedSearch)sent[0]).Criteria, sent[1], sent[2] });
            Assert.Equal(new[] { "VA bonds", "Calls" }, names);
            Assert.Equal("<criteria state=\"VA\"/>", criteria);
            // The account id goes first and the search name second.
            Assert.Equal(new object[] { "u-7", "VA bonds" }, _service.SentTo("GetSavedSearch")[0].Args);
            Assert.Equal(new object[] { "u-7", "Calls", "web", D.T("2024-06-12") }, _service.SentTo("DeleteSavedSearch")[0].Args);
        }

        [Fact]
        public void Alerts_are_added_listed_and_deleted()
        {
            _service.Answer("GetCusipAlerts", new List<AlertRegistration> { new AlertRegistration { UserAccountId = "u-7", Cusip9 = "123456AB7", TradeAlertFlag = true } })
                .Answer("CusipAlertExists", true);
            var ws = new MyEmmaDataWS();

            ws.AddCusipAlert(new AlertRegistration { UserAccountId = "u-7", Cusip9 = "123456AB7", GroupName = "Mine" });
            var alerts = ws.GetCusipAlerts("u-7");
            var exists = ws.CusipAlertExists("u-7", "123456AB7");
            ws.DeleteCusipAlert("123456AB7", "u-7", "Mine");

            // The client's AddCusipAlert calls the service operation AddCusipAlert2; renaming
            // either side breaks this lookup.
            Assert.Equal("123456AB7", ((AlertRegistration)_service.SentTo("AddCusipAlert2")[0].Args[0]).Cusip9);
            Assert.True(alerts[0].TradeAlertFlag);
            Assert.True(exists);
            // Delete takes the CUSIP first, then the account and group, unlike the other calls,
            // which lead with the account.
            Assert.Equal(new object[] { "123456AB7", "u-7", "Mine" }, _service.SentTo("DeleteCusipAlert")[0].Args);
        }

        [Fact]
        public void User_feedback_goes_to_the_feedback_service()
        {
            // Feedback goes to EmmaTdsWS, a different service from MyEmmaDataWS, so its own host
            // is started here.
            var tds = StandInHost.Start<EmmaTdsStandIn>();

            new EmmaTdsWS().SaveUserFeedBack(new UserFeedBack { SiteId = "A", Subject = "Search", Message = "Thanks", MayContactFlag = true });

            var sent = (UserFeedBack)tds.SentTo("SaveUserFeedBack")[0].Args[0];
            // Each field, the boolean flag included, must survive the trip.
            Assert.Equal(new object[] { "A", "Search", "Thanks", true }, new object[] { sent.SiteId, sent.Subject, sent.Message, sent.MayContactFlag });
        }
    }
}
