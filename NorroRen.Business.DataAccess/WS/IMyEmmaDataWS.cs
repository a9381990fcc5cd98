/*
 * Declares per-account data operations: CUSIP alerts and alert groups, 529 plan alerts, saved
 * searches, export history, alert limits and domain-based profile details. Most calls take a user
 * account id, and several writes take the acting user and the timestamp from the caller instead of
 * supplying them.
 */
using System.Collections.Generic;
using Emma.Common;

using NorroRen.Business.Utility;

using NorroRen.Business.DataAccess.DAO;
using System;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IMyEmmaDataWS
    {
        bool CusipAlertExists(string userAccountId, string cusip);
        /// <summary>
        /// There are two AddCusipAlert overloads: this one takes separate fields plus audit user
        /// and time, while the one below takes a whole AlertRegistration with no separate audit
        /// arguments.
        /// </summary>
        void AddCusipAlert(string userAccountId, string cusip, string updateUser, DateTime updateDateTime);
        void RemoveCusipAlert(string userAccountId, string cusip);
        List<BusinessModel.Model.AlertRegistration> GetCusipAlerts(string userAccountId);
        /// <summary>
        /// The arguments are ordered cusip first, then account id, which is the reverse of
        /// RemoveCusipAlert, so check call sites when passing the two strings.
        /// </summary>
        void DeleteCusipAlert(string cusip, string userAccountId, string groupName);
        void DeleteCusipAlertGroup(string userAccountId, string groupId, DateTime updateDate, string updateUser);

        void AddCusipAlert(BusinessModel.Model.AlertRegistration alertRegistration);
        void UpdateCusipAlert(BusinessModel.Model.AlertRegistration alertRegistration);

        List<BusinessModel.Model.RecentAlertNotification> GetMostRecentAlerts(string userAccountId, DateTime earliestDate, DateTime latestDate);

        /// <summary>
        /// Returns an int and takes an overwrite flag and a caller-supplied maximum count of saved
        /// searches.
        /// </summary>
        int InsertSavedSearch(BusinessModel.Model.SavedSearch savedSearch, bool overwrite, int maxSavedSearchCount);
        void DeleteSavedSearch(string userAccountId, string searchName, string updateUser, DateTime updateDateTime);
        string GetSavedSearch(string userAccountId, string searchName);
        List<string> GetSavedSearchList(string userAccountId);

        void SaveSearchExport(BusinessModel.Model.EmmaAccount.SearchExport export);
        List<string> GetPreviouslyExportedUniqueCusipList(string userAccountId, DateTime queryDate);

        //529
        void Add529PlanAlert(BusinessModel.Model.AlertRegistration alert, string updateUser, DateTime updateDateTime);
        void Delete529PlanAlert(string userAccountId, string issueId, string updateUser, DateTime updateDateTime);
        List<BusinessModel.Model.AlertRegistration> Get529PlanAlerts(string userAccountId);

        void AddCusipAlertWithSubtype(BusinessModel.Model.AlertRegistration alertRegistration);
        void UpdateCusipAlertWithSubtype(BusinessModel.Model.AlertRegistration alertRegistration);
        BusinessModel.Model.Alerts.CusipAlertLimit GetUserCusipAlertLimit(string userAccountId);

        void UpdateUserDomainDetails(string accountId, string email, string accountRole);
        void DeleteUserProfile(string userAccountId);

        bool IsDomainGrouped(string email);
        bool IsMoveToLowerLimit(string newEmail, string role, string userAccountId);
    }
}
