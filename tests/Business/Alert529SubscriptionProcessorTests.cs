using System.Collections.Generic;
using System.Linq;
using GatewayContracts.EmmaAccountWS.Model;
using NorroRen.Business.Domain;
using NorroRen.BusinessModel.Model;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // 529-plan alerts over the MyEmma data stand-in service, with their e-mails in the pickup folder.
    public class Alert529SubscriptionProcessorTests
    {
        private readonly MyEmmaDataStandIn _data = StandInHost.Start<MyEmmaDataStandIn>();

        [Theory]
        [InlineData(true, "Add529PlanAlert", "MyEMMA 529 plan alert added")]
        [InlineData(false, "Delete529PlanAlert", "MyEMMA 529 plan alert removed")]
        public void AddingOrDeletingAnAlert_TellsTheDataService_ThenMailsTheUser(bool add, string operation, string subject)
        {
            // Mail is emptied first so that Mail.Single() below sees only the e-mail this call
            // sends.
            Mail.Clear();
            var account = new EmmaAccount { AccountId = "u-7", Email = "ann@example.org" };

            if (add)
                new Alert529SubscriptionProcessor().AddAlert(account, "I2", "Virginia 529");
            else
                new Alert529SubscriptionProcessor().DeleteAlert(account, "I2", "Virginia 529");

            // Add529PlanAlert takes (alert, updateUser, updateDateTime). Delete529PlanAlert takes
            // (userAccountId, issueId, updateUser, updateDateTime), and only its first three
            // arguments are compared because the test does not fix the time.
            var args = _data.SentTo(operation)[0].Args;
            if (add)
            {
                var alert = (AlertRegistration)args[0];
                // The update user is expected to be "EMMA", and the update time is expected to
                // equal the alert's SubscribeDate.
                Assert.Equal(new object[] { "u-7", "I2", alert.SubscribeDate, "EMMA" }, new[] { alert.UserAccountId, alert.IssueId, args[2], args[1] });
            }
            else
                Assert.Equal(new object[] { "u-7", "I2", "EMMA" }, args.Take(3));
            var eml = Mail.Single();
            Assert.Contains("From: alerts@localhost", eml);
            Assert.Contains("Subject: " + subject, eml);
            Assert.Contains("Virginia 529", eml);
        }

        [Fact]
        public void ThePlansOnOffer_AreTheStatesPlansTheUserHasNoAlertFor()
        {
            _data.Answer("Get529PlanAlerts", new List<AlertRegistration> { new AlertRegistration { IssueId = "I2", State = "VA", PlanDesc = "Virginia 529" } });
            var processor = new Alert529SubscriptionProcessor();

            var offered = processor.GetAvailablePlans("u-7", new List<Issue> { new Issue { IssueId = "I1" }, new Issue { IssueId = "I2" }, new Issue { IssueId = "I3" } });

            // I2 already has an alert, so only I1 and I3 are offered, in their input order.
            Assert.Equal(new[] { "I1", "I3" }, offered.Select(i => i.IssueId));
            // The sign-up check is case-sensitive on the issue id: "I2" matches and "i2" does not.
            Assert.Equal(new[] { true, false }, new[] { processor.IsUserSignedUpForPlan("u-7", "I2"), processor.IsUserSignedUpForPlan("u-7", "i2") });
            var details = Assert.Single(processor.Get529PlanAlerts("u-7"));
            Assert.Equal(new[] { "I2", "VA", "Virginia 529" }, new[] { details.IssueID, details.State, details.PlanDescription });
            Assert.Equal("u-7", _data.SentTo("Get529PlanAlerts")[0].Args[0]);
        }
    }
}
