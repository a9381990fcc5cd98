using System;
using System.Collections.Generic;
using NorroRen.Business.DataAccess.WS;
using NorroRen.Business.Domain.Formatter;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using Newtonsoft.Json;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // A user's recent alerts from the MyEmma data stand-in service, formatted for display
    // (RecentAlertsDisplay, RecentAlertNotificationFormatter).
    [EnUs]
    public class RecentAlertsDisplayTests
    {
        /// <summary>
        /// Links carry the encrypted CUSIP, so the expected URLs are built with the same encryptor.
        /// </summary>
        private static readonly string Enc = CusipNumberEncryptor.EncryptCusip("123456AB7");

        [Fact]
        public void RecentAlerts_AreShownWithLinkLabelDateAndDescription_UnderShortJsonNames()
        {
            StandInHost.Start<MyEmmaDataStandIn>().Answer("GetMostRecentAlerts", new List<RecentAlertNotification>
            {
                new RecentAlertNotification { AlertType = "TRADE", SecurityId = "123456AB7", IssuerName = "Ames", IssueDesc = "Series A", LatestAlertDate = D.T("2024-03-07") }
            });
            var alerts = new MyEmmaDataWS().GetMostRecentAlerts("u-7", D.T("2024-03-01"), D.T("2024-03-08"));

            var data = new RecentAlertsData { Status = "OK", Data = new RecentAlertsDisplay().FormatAlertNotifications(alerts) };

            // The JSON names are SD description, SU link, PD date and AT alert label. Msg is
            // written as null, and the date is MM/dd/yyyy under en-US.
            Assert.Equal("{\"Status\":\"OK\",\"Msg\":null,\"Data\":[{\"SD\":\"Ames / Series A\",\"SU\":\"../Security/Details/" + Enc + "?tab=tabTradeActivity\",\"PD\":\"03/07/2024\",\"AT\":\"Trade Alert\"}]}",
                JsonConvert.SerializeObject(data));
        }

        /// <summary>
        /// SHORT/AV alerts pick their tab by instrument type. The 529 link uses the plain CUSIP,
        /// and an unknown alert type gives an empty link and label.
        /// </summary>
        [Theory]
        [InlineData("TRADE", "AR", null, "../Security/Details/{0}?tab=tabTradeActivity", "Trade Alert")]
        [InlineData("529", null, null, "../IssueView/Plan529OrMFSDetails.aspx?id=123456AB7&issueType=529", "529 Savings Plan Document")]
        [InlineData("PRIMARY", "PM", null, "../Security/Details/{0}", "Primary Market Document")]
        [InlineData("EVENT", "CD", null, "../Security/Details/{0}?tab=tabDisclosureDocuments", "Continuing Disclosure Document")]
        [InlineData("SHORT", "AV", "ARS", "../Security/Details/{0}?tab=tabAuction", "Variable Rate Security Document")]
        [InlineData("SHORT", "AV", "VRDO", "../Security/Details/{0}?tab=tabVRDO", "Variable Rate Security Document")]
        [InlineData("RATING", "XX", null, "", "")]
        public void TheLinkAndLabel_FollowTheAlertAndSubmissionType(string alertType, string submissionType, string shortType, string url, string label)
        {
            var alert = new RecentAlertNotification { AlertType = alertType, SubmissionType = submissionType, ShortInstrumentType = shortType, SecurityId = "123456AB7" };

            Assert.Equal(string.Format(url, Enc), alert.SecurityUrl());
            Assert.Equal(label, alert.AlertTypeText());
        }

        /// <summary>
        /// A legal issuer with no legal issue shows alone, without falling back to IssueDesc. An
        /// empty legal issue counts as missing.
        /// </summary>
        [Theory]
        [InlineData("EVENT", "Legal Ames", "Legal Series", "Ames", "Series A", "Legal Ames / Legal Series")]
        [InlineData("EVENT", "Legal Ames", null, "Ames", "Series A", "Legal Ames")]
        [InlineData("EVENT", null, "", "Ames", "Series A", "Ames / Series A")]
        [InlineData("EVENT", null, null, null, "Series A", "Series A")]
        [InlineData("EVENT", null, null, null, null, "&lt;no security description&gt;")]
        [InlineData("529", "Legal Ames", "Legal Series", "Ames", "Virginia 529", "Virginia 529")]
        public void TheDescription_PrefersTheLegalNames(string alertType, string legalIssuer, string legalIssue, string issuer, string issue, string expected)
        {
            var alert = new RecentAlertNotification { AlertType = alertType, LegalIssuerName = legalIssuer, LegalIssueDesc = legalIssue, IssuerName = issuer, IssueDesc = issue };

            Assert.Equal(expected, alert.SecurityDescText());
        }
    }
}
