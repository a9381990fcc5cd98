// Stand-in for the MyEmma data service (the project's contract IMyEmmaDataWebService), the server
// MyEmmaDataWS calls: answers from what the caller put in, records what clients sent.
using System;
using System.Collections.Generic;
using NorroRen.Business.DataAccess.Contracts;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using NorroRen.BusinessModel.Model.EmmaAccount;

namespace StandIns.Services
{
    public class MyEmmaDataStandIn : StandInService, IMyEmmaDataWebService
    {
        public bool CusipAlertExists(string userAccountId, string cusip) { return Reply<bool>(nameof(CusipAlertExists), userAccountId, cusip); }
        public void AddCusipAlert(string userAccountId, string cusip, string updateUser, DateTime updateDate) { Take(nameof(AddCusipAlert), userAccountId, cusip, updateUser, updateDate); }
        public void RemoveCusipAlert(string userAccountId, string cusip) { Take(nameof(RemoveCusipAlert), userAccountId, cusip); }
        public List<AlertRegistration> GetCusipAlerts(string userAccountId) { return Reply<List<AlertRegistration>>(nameof(GetCusipAlerts), userAccountId); }
        public void DeleteCusipAlert(string cusip, string userId, string groupName) { Take(nameof(DeleteCusipAlert), cusip, userId, groupName); }
        public void DeleteCusipAlertGroup(string userId, string groupId, DateTime updateDate, string updateUser) { Take(nameof(DeleteCusipAlertGroup), userId, groupId, updateDate, updateUser); }
        public void AddCusipAlert2(AlertRegistration alertRegistration) { Take(nameof(AddCusipAlert2), alertRegistration); }
        public void UpdateCusipAlert(AlertRegistration alertRegistration) { Take(nameof(UpdateCusipAlert), alertRegistration); }
        public bool SaveAlertsGroup(List<AlertRegistration> alertRegistrations, string groupId, string groupName, string userAccountId) { return Reply<bool>(nameof(SaveAlertsGroup), alertRegistrations, groupId, groupName, userAccountId); }
        public bool SaveAlertGroupWithSubtypes(List<AlertRegistration> alertRegistrations, string groupId, string groupName, string userAccountId) { return Reply<bool>(nameof(SaveAlertGroupWithSubtypes), alertRegistrations, groupId, groupName, userAccountId); }
        public List<RecentAlertNotification> GetMostRecentAlerts(string userAccountId, DateTime earliestDate, DateTime latestDate) { return Reply<List<RecentAlertNotification>>(nameof(GetMostRecentAlerts), userAccountId, earliestDate, latestDate); }
        public int InsertSavedSearch(SavedSearch savedSearch, bool overwrite, int maxSavedSearchCount) { return Reply<int>(nameof(InsertSavedSearch), savedSearch, overwrite, maxSavedSearchCount); }
        public void DeleteSavedSearch(string userAccountId, string searchName, string updateUser, DateTime updateDateTime) { Take(nameof(DeleteSavedSearch), userAccountId, searchName, updateUser, updateDateTime); }
        public string GetSavedSearch(string userAccountId, string searchName) { return Reply<string>(nameof(GetSavedSearch), userAccountId, searchName); }
        public List<string> GetSavedSearchList(string userAccountId) { return Reply<List<string>>(nameof(GetSavedSearchList), userAccountId); }
        public void SaveSearchExport(SearchExport export) { Take(nameof(SaveSearchExport), export); }
        public List<string> GetPreviouslyExportedUniqueCusipList(string userAccountId, DateTime queryDate) { return Reply<List<string>>(nameof(GetPreviouslyExportedUniqueCusipList), userAccountId, queryDate); }
        public void Add529PlanAlert(AlertRegistration alert, string updateUser, DateTime updateDateTime) { Take(nameof(Add529PlanAlert), alert, updateUser, updateDateTime); }
        public void Delete529PlanAlert(string userAccountId, string issueId, string updateUser, DateTime updateDateTime) { Take(nameof(Delete529PlanAlert), userAccountId, issueId, updateUser, updateDateTime); }
        public List<AlertRegistration> Get529PlanAlerts(string userAccountId) { return Reply<List<AlertRegistration>>(nameof(Get529PlanAlerts), userAccountId); }
        public void AddCusipAlertWithSubtype(AlertRegistration alertRegistration) { Take(nameof(AddCusipAlertWithSubtype), alertRegistration); }
        public void UpdateCusipAlertWithSubtype(AlertRegistration alertRegistration) { Take(nameof(UpdateCusipAlertWithSubtype), alertRegistration); }
        public List<AlertRegistration> GetCusipAlertsWithSubtypes(string userAccountId) { return Reply<List<AlertRegistration>>(nameof(GetCusipAlertsWithSubtypes), userAccountId); }
        public CusipAlertLimit GetUserCusipAlertLimit(string userAccountId) { return Reply<CusipAlertLimit>(nameof(GetUserCusipAlertLimit), userAccountId); }
        public void UpdateUserDomainDetails(string accountId, string email, string accountRole) { Take(nameof(UpdateUserDomainDetails), accountId, email, accountRole); }
        public void DeleteUserProfile(string userAccountId) { Take(nameof(DeleteUserProfile), userAccountId); }
        public bool IsDomainGrouped(string email) { return Reply<bool>(nameof(IsDomainGrouped), email); }
        public bool IsMoveToLowerLimit(string newEmail, string role, string userAccountId) { return Reply<bool>(nameof(IsMoveToLowerLimit), newEmail, role, userAccountId); }
        public List<string> GetStateList() { return Reply<List<string>>(nameof(GetStateList)); }
        public List<UserFeedbackRole> GetUserFeedbackRoles() { return Reply<List<UserFeedbackRole>>(nameof(GetUserFeedbackRoles)); }
    }
}
