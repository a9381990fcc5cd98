/*
 * Reads, adds and deletes a user's 529 plan alert subscriptions through the data web service, and
 * sends a matching email through the email processor after each add or delete. Each read method
 * calls Get529PlanAlerts afresh, so no alert list is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.WS;
using NorroRen.Business.Domain.Email;
using NorroRen.BusinessModel.Model;
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Business.Domain
{
    public class Alert529SubscriptionProcessor
    {
        private readonly IMyEmmaDataWS _myEmmaDataWs;

        private readonly IMyEmmaEmailProcessor _myEmmaEmailProcessor;

        public Alert529SubscriptionProcessor(IMyEmmaDataWS myEmmaDataWs, IMyEmmaEmailProcessor myEmmaEmailProcessor)
        {
            _myEmmaDataWs = myEmmaDataWs;
            _myEmmaEmailProcessor = myEmmaEmailProcessor;
        }

        /// <summary>
        /// The parameterless constructor creates the concrete MyEmmaDataWS and MyEmmaEmailProcessor
        /// instances.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Alert529SubscriptionProcessor()
            : this(new MyEmmaDataWS(), new MyEmmaEmailProcessor())
        {
        }

        public List<Issue> GetAvailablePlans(string userAccountId, List<Issue> statePlans)
        {
            var userPlans = _myEmmaDataWs.Get529PlanAlerts(userAccountId);
            // Keeps each state plan whose IssueId matches none of the user's alerts, in statePlans
            // order; e.g. plans A, B, C with an alert on B gives A, C.
            var availablePlans = statePlans
                .Where(sp => !userPlans.Exists(up => sp.IssueId == up.IssueId))
                .Select(rp => rp)
                .ToList();

            return availablePlans;
        }

        public bool IsUserSignedUpForPlan(string userAccountId, string issueId)
        {
            var alerts = _myEmmaDataWs.Get529PlanAlerts(userAccountId);
            return alerts.Exists(p => p.IssueId == issueId);
        } 

        public void AddAlert(EmmaAccount emmaAccount, string issueId, string issueName)
        {
            // One timestamp serves both SubscribeDate and the service call, so the two values
            // agree.
            var timestamp = DateTime.Now;
            var alert = new AlertRegistration
                            {
                                UserAccountId = emmaAccount.AccountId,
                                IssueId = issueId,
                                SubscribeDate = timestamp
                            };
            // The alert is stored before the email is sent, so if this call throws, no email goes
            // out.
            _myEmmaDataWs.Add529PlanAlert(alert, "EMMA", timestamp);

            _myEmmaEmailProcessor.SendAdd529Alert(issueName, emmaAccount);
        }

        public void DeleteAlert(EmmaAccount emmaAccount, string issueId, string issueName)
        {
            var timestamp = DateTime.Now;
            // As in AddAlert, the delete runs before the email is sent.
            _myEmmaDataWs.Delete529PlanAlert(emmaAccount.AccountId, issueId, "EMMA", timestamp);

            _myEmmaEmailProcessor.SendDelete529Alert(issueName, emmaAccount);
        }

        public List<AlertDetails> Get529PlanAlerts(string userAccountId)
        {
            var alerts = _myEmmaDataWs.Get529PlanAlerts(userAccountId);
            // Copies only IssueId, State and PlanDesc into each AlertDetails.
            return alerts.Select(alert => new AlertDetails
            {
                IssueID = alert.IssueId,
                State = alert.State,
                PlanDescription = alert.PlanDesc
            }).ToList();
        }
    }
}
