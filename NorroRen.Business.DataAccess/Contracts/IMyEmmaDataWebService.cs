/*
 * WCF service contract that MyEmmaDataWS uses as its channel type. It covers per-user CUSIP alerts
 * with and without subtypes, alert groups, 529 plan alerts, saved searches, search exports, alert
 * limits, and user profile and domain details. Each method marked OperationContract is exposed as
 * one remote operation, so a changed signature here changes the wire contract and must stay in
 * step with the service that implements it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using NorroRen.BusinessModel.Model.EmmaAccount;

namespace NorroRen.Business.DataAccess.Contracts
{
	[ServiceContract]
	public interface IMyEmmaDataWebService
	{
		[OperationContract]
		bool CusipAlertExists(string userAccountId, string cusip);

		[OperationContract]
		void AddCusipAlert(string userAccountId, string cusip, string updateUser, DateTime updateDate);

		[OperationContract]
		void RemoveCusipAlert(string userAccountId, string cusip);

        [OperationContract]
        List<AlertRegistration> GetCusipAlerts(string userAccountId);

        [OperationContract]
        void DeleteCusipAlert(string cusip, string userId, string groupName);

        /// <summary>
        /// Parameter order puts updateDate before updateUser, the reverse of AddCusipAlert and
        /// DeleteSavedSearch.
        /// </summary>
        [OperationContract]
        void DeleteCusipAlertGroup(string userId, string groupId, DateTime updateDate, string updateUser);

        /// <summary>
        /// Named AddCusipAlert2 so that MyEmmaDataWS can offer an AddCusipAlert(AlertRegistration)
        /// overload on top of it, since WCF rejects two operations with the same name in one
        /// contract.
        /// </summary>
        [OperationContract]
        void AddCusipAlert2(AlertRegistration alertRegistration);

        [OperationContract]
        void UpdateCusipAlert(AlertRegistration alertRegistration);

        /// <summary>
        /// SaveAlertsGroup and SaveAlertGroupWithSubtypes take identical parameters and are told
        /// apart only by operation name.
        /// </summary>
        [OperationContract]
        bool SaveAlertsGroup(List<AlertRegistration> alertRegistrations, string groupId, string groupName, string userAccountId);

        [OperationContract]
        bool SaveAlertGroupWithSubtypes(List<AlertRegistration> alertRegistrations, string groupId, string groupName, string userAccountId);

        [OperationContract]
        List<RecentAlertNotification> GetMostRecentAlerts(string userAccountId, DateTime earliestDate, DateTime latestDate);

        /// <summary>
        /// The overwrite flag and the saved-search cap travel with each request, so the caller
        /// chooses the limit.
        /// </summary>
        [OperationContract]
        int InsertSavedSearch(SavedSearch savedSearch, bool overwrite, int maxSavedSearchCount);

		[OperationContract]
		void DeleteSavedSearch(string userAccountId, string searchName, string updateUser, DateTime updateDateTime);

		/// <summary>
		/// The saved search comes back as a single string, and its format is decided by the
		/// service.
		/// </summary>
		[OperationContract]
		string GetSavedSearch(string userAccountId, string searchName);

		[OperationContract]
		List<string> GetSavedSearchList(string userAccountId);

        [OperationContract]
        void SaveSearchExport(SearchExport export);

        [OperationContract]
        List<string> GetPreviouslyExportedUniqueCusipList(string userAccountId, DateTime queryDate);

	    [OperationContract]
	    void Add529PlanAlert(AlertRegistration alert, string updateUser, DateTime updateDateTime);

	    [OperationContract]
	    void Delete529PlanAlert(string userAccountId, string issueId, string updateUser, DateTime updateDateTime);

	    [OperationContract]
	    List<AlertRegistration> Get529PlanAlerts(string userAccountId);
        
        [OperationContract]
        void AddCusipAlertWithSubtype(AlertRegistration alertRegistration);

        
        [OperationContract]
        void UpdateCusipAlertWithSubtype(AlertRegistration alertRegistration);

        
        [OperationContract]
        List<AlertRegistration> GetCusipAlertsWithSubtypes(string userAccountId);

        
        [OperationContract]
        CusipAlertLimit GetUserCusipAlertLimit(string userAccountId);

        [OperationContract]
        void UpdateUserDomainDetails(string accountId, string email, string accountRole);

        [OperationContract]
        void DeleteUserProfile(string userAccountId);

        [OperationContract]
        bool IsDomainGrouped(string email);

        [OperationContract]
        bool IsMoveToLowerLimit(string newEmail, string role, string userAccountId);

        [OperationContract]
        List<string> GetStateList();

        [OperationContract]
        List<UserFeedbackRole> GetUserFeedbackRoles();
    }
}
