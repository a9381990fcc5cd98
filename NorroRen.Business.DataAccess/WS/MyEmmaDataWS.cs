/*
 * WCF client for the per-user data service defined by IMyEmmaDataWebService. It covers CUSIP
 * alerts with and without subtypes, alert groups, 529 plan alerts, saved searches and search
 * exports, alert limits, and user profile and domain details. Every method is a one-line
 * pass-through to Channel with no checks, conversion or exception handling, so validation and
 * error handling rest with the caller and the service. The endpoint address comes from the
 * endpointMyEMMAData configuration entry unless the constructor replaces it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Emma.Config;
using NorroRen.Business.DataAccess.Contracts;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using NorroRen.BusinessModel.Model.EmmaAccount;

namespace NorroRen.Business.DataAccess.WS
{
    public class MyEmmaDataWS : ClientBase<IMyEmmaDataWebService>, IMyEmmaDataWS
    {
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public MyEmmaDataWS() : base("endpointMyEMMAData")
        {
            // The override needs both GetConfigValuesFromDB and MyEmmaDataWSEndpointAddress to be
            // non-empty. It must happen here, before Channel is first read, because the channel is
            // built from this endpoint.
            if (!string.IsNullOrEmpty(Configuration.Instance.Properties["GetConfigValuesFromDB"]) &&
                !string.IsNullOrEmpty(Configuration.Instance.Properties["MyEmmaDataWSEndpointAddress"]))
            {
                Endpoint.Address = new EndpointAddress(Configuration.Instance.Properties["MyEmmaDataWSEndpointAddress"]);
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public bool CusipAlertExists(string userAccountId, string cusip)
        {
            return Channel.CusipAlertExists(userAccountId, cusip);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void AddCusipAlert(string userAccountId, string cusip, string updateUser, DateTime updateDateTime)
        {
            Channel.AddCusipAlert(userAccountId, cusip, updateUser, updateDateTime);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void RemoveCusipAlert(string userAccountId, string cusip)
        {
            Channel.RemoveCusipAlert(userAccountId, cusip);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<AlertRegistration> GetCusipAlerts(string userAccountId)
        {
            return Channel.GetCusipAlerts(userAccountId);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<AlertRegistration> GetCusipAlertsWithSubtypes(string userAccountId)
        {
            return Channel.GetCusipAlertsWithSubtypes(userAccountId);
        }

        /// <summary>
        /// The argument order is cusip first, then the user account id, unlike most methods here,
        /// which lead with the user. Swapping them still compiles because both are strings.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteCusipAlert(string cusip, string userAccountId, string groupName)
        {
            Channel.DeleteCusipAlert(cusip, userAccountId, groupName);
        }

        /// <summary>
        /// In this signature the date comes before the update user, the reverse of AddCusipAlert
        /// and DeleteSavedSearch, and both are forwarded in that order.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteCusipAlertGroup(string userAccountId, string groupId, DateTime updateDate, string updateUser)
        {
            Channel.DeleteCusipAlertGroup(userAccountId, groupId, updateDate, updateUser);
        }

        /// <summary>
        /// This overload of AddCusipAlert calls the AddCusipAlert2 operation, because a WCF
        /// contract cannot hold two operations with the same name.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void AddCusipAlert(AlertRegistration alertRegistration)
        {
            Channel.AddCusipAlert2(alertRegistration);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void UpdateCusipAlert(AlertRegistration alertRegistration)
        {
            Channel.UpdateCusipAlert(alertRegistration);
        }

        /// <summary>
        /// The WithSubtype variants call operations separate from AddCusipAlert and
        /// UpdateCusipAlert, even though they take the same AlertRegistration type.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void AddCusipAlertWithSubtype(AlertRegistration alertRegistration)
        {
            Channel.AddCusipAlertWithSubtype(alertRegistration);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void UpdateCusipAlertWithSubtype(AlertRegistration alertRegistration)
        {
            Channel.UpdateCusipAlertWithSubtype(alertRegistration);
        }

        /// <summary>
        /// Returns the service's bool unchanged; this wrapper gives no meaning to false, so check
        /// the service before treating it as an error.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public bool SaveAlertGroupWithSubtypes(List<AlertRegistration> alertRegistrations, string groupId, string groupName, string userAccountId)
        {
            return Channel.SaveAlertGroupWithSubtypes(alertRegistrations, groupId, groupName, userAccountId);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<RecentAlertNotification> GetMostRecentAlerts(string userAccountId, DateTime earliestDate, DateTime latestDate)
        {
            return Channel.GetMostRecentAlerts(userAccountId, earliestDate, latestDate);
        }

        /// <summary>
        /// The caller chooses the overwrite flag and the maximum saved-search count and sends them
        /// with each insert. The int returned is the service's answer, passed through unchanged.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public int InsertSavedSearch(SavedSearch savedSearch, bool overwrite, int maxSavedSearchCount)
        {
            return Channel.InsertSavedSearch(savedSearch, overwrite, maxSavedSearchCount);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteSavedSearch(string userAccountId, string searchName, string updateUser, DateTime updateDateTime)
        {
            Channel.DeleteSavedSearch(userAccountId, searchName, updateUser, updateDateTime);
        }

        /// <summary>
        /// The saved search comes back as a single string from the service, and this client does
        /// not parse it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public string GetSavedSearch(string userAccountId, string searchName)
        {
            return Channel.GetSavedSearch(userAccountId, searchName);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<string> GetSavedSearchList(string userAccountId)
        {
            return Channel.GetSavedSearchList(userAccountId);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void SaveSearchExport(SearchExport export)
        {
            Channel.SaveSearchExport(export);
        }

        /// <summary>
        /// The query date is sent as given, so any time-of-day part travels with it.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<string> GetPreviouslyExportedUniqueCusipList(string userAccountId, DateTime queryDate)
        {
            return Channel.GetPreviouslyExportedUniqueCusipList(userAccountId, queryDate);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Add529PlanAlert(AlertRegistration alert, string updateUser, DateTime updateDateTime)
        {
            Channel.Add529PlanAlert(alert, updateUser, updateDateTime);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void Delete529PlanAlert(string userAccountId, string issueId, string updateUser, DateTime updateDateTime)
        {
            Channel.Delete529PlanAlert(userAccountId, issueId, updateUser, updateDateTime);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public List<AlertRegistration> Get529PlanAlerts(string userAccountId)
        {
            return Channel.Get529PlanAlerts(userAccountId);
        }

        /// <summary>
        /// Returns the CusipAlertLimit object from the service, fetched fresh on each call because
        /// this class keeps no cache.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public CusipAlertLimit GetUserCusipAlertLimit(string userAccountId)
        {
            return Channel.GetUserCusipAlertLimit(userAccountId);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void UpdateUserDomainDetails(string accountId, string email, string accountRole)
        {
            Channel.UpdateUserDomainDetails(accountId, email, accountRole);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void DeleteUserProfile(string userAccountId)
        {
            Channel.DeleteUserProfile(userAccountId);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public bool IsDomainGrouped(string email)
        {
            return Channel.IsDomainGrouped(email);
        }

        /// <summary>
        /// The three arguments are forwarded in the order new email, role, user account id, and the
        /// meaning of the bool result is decided by the service.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public bool IsMoveToLowerLimit(string newEmail, string role, string userAccountId)
        {
            return Channel.IsMoveToLowerLimit(newEmail, role, userAccountId);
        }
    }
}
