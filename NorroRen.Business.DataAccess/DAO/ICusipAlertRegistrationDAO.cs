/*
 * Declares per-user CUSIP alert operations: reading a user's current registrations, adding,
 * deleting and updating alert flags, recording when alert emails went out, reading an account's
 * alert limit, and inserting Site2SiteHistory rows. Reads, adds and flag updates each have a plain
 * and a subtype variant.
 */
using System.Collections.Generic;
using Emma.NonSubmissionCommon.Model;
using System;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ICusipAlertRegistrationDAO
    {
        List<AlertRegistration> GetCurrentCUSIPAlertRegistrations(string userAccountId);
        void DeleteCusipAlert_Transactional(string cusip, string userId, string groupName);
        void AddCusipAlert_Transactional(AlertRegistration alertRegistration);
        void UpdateIndividualAlertFlags_Transactional(AlertRegistration alertRegistration);
        /// <summary>
        /// Covers many CUSIPs for one user with a single sent timestamp.
        /// </summary>
        void UpdateAlertSent_Transactional(string userId, IEnumerable<string> cusips, DateTime emailSentDate);
        List<AlertRegistration> GetCurrentCUSIPAlertsWithSubtypes(string userAccountId);
        void AddCusipAlertWithSubtype_Transactional(AlertRegistration alertRegistration);
        void UpdateIndividualAlertFlagsSubtype_Transactional(AlertRegistration alertRegistration);
        CusipAlertLimit GetCusipAlertLimit(string accountId);

        void InsertSite2SiteHistoryList(List<Site2SiteHistory> historyList);

    }
}
