/*
 * Covers a user's account data: deactivation reasons, single CUSIP alerts, named saved searches,
 * search exports with their CUSIP lists, profile updates and removal, and email domain and limit
 * checks.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.EmmaAccount;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IEmmaAccountDao
    {
        List<string> GetDeactivateReasons();
        void AddCusipAlert_Transactional(string userAccountId, string cusip, string updateUser, DateTime updateDateTime);
        bool CusipAlertExists(string userAccountId, string cusip);
        void RemoveCusipAlert_Transactional(string userAccountId, string cusip);
        /// <summary>
        /// The overwrite flag and the maximum count come from the caller with the search.
        /// </summary>
        int InsertSavedSearch_Transactional(SavedSearch savedSearch, bool overwrite, int maxSavedSearchCount);
        void DeleteSavedSearch_Transactional(string userAccountId, string searchName, string updateUser, DateTime updateDateTime);
        string GetSavedSearch(string userAccountId, string searchName);
        List<string> GetSavedSearchList(string userAccountId);
        /// <summary>
        /// Hands back the new search and export ids through out parameters, which C# requires the
        /// implementation to assign before returning; the _Transactional form below returns an int
        /// instead.
        /// </summary>
        void InsertSavedSearchExport(SearchExport export, out string searchId, out string searchExportId);
        int InsertSavedSearchExport_Transactional(SearchExport export);
        List<string> GetPreviouslyExportedUniqueCusipList(string userId, DateTime queryDate);
        /// <summary>
        /// Receives the CUSIPs as one delimited string rather than a list and returns row
        /// identifiers through an out list.
        /// </summary>
        void InsertSavedSearchExportCusips(string delimittedCusipList, string exportId, DateTime updateDate, string updateUser, out List<string> uniqueRowIds);
        void UpdateUserProfile(string userAccountId, string email, string role);
        void DeleteUserProfile(string userAccountId);
        bool IsDomainGrouped(string email);
        bool IsMoveToLowerLimit(string newEmail, string role, string userAccountId);
    }
}
