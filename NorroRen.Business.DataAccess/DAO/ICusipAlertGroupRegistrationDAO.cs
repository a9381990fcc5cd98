/*
 * Declares writes for grouped CUSIP alert registrations, each taking AlertRegistration records
 * plus group or user identifiers. Several operations come in a plain form and a WithSubtypes form
 * with matching parameters. Only SaveAlertsGroup and SaveAlertGroupWithSubtypes return a value, a
 * bool; every other member returns nothing.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface ICusipAlertGroupRegistrationDAO
    {
        bool SaveAlertsGroup(List<AlertRegistration> newRegistrations, string groupId, string groupName, string userId);
        bool SaveAlertGroupWithSubtypes(List<AlertRegistration> newRegistrations, string groupId, string groupName, string userId);
        /// <summary>
        /// Takes a site data prefix along with the added registrations, as
        /// RegisterGroupCusipsAlert_Transactional does.
        /// </summary>
        void AddGroupCusipAlertWithSubtypes_Transactional(List<AlertRegistration> addedCusipRegistrations, string siteDataPrefix);
        void UpdateGroupAlertFlagsWithSubtypes_Transactional(AlertRegistration alertRegistration);
        /// <summary>
        /// Takes an update date and update user alongside the user and group identifiers.
        /// </summary>
        void DeleteGroupTransactional(string userId, string groupId, DateTime updateDate, string updateUser);
        void UpdateGroupAlertFlags_Transactional(AlertRegistration alertRegistration);
        void RegisterGroupCusipsAlert_Transactional(List<AlertRegistration> addedCusipRegistrations, string siteDataPrefix);
        /// <summary>
        /// Three separate lists carry the added, removed and updated registrations, so one call
        /// holds a whole edit of one user's managed list.
        /// </summary>
        void SaveManagedCUSIPLists(List<AlertRegistration> addedCusipRegistrations, List<AlertRegistration> removedCusipRegistrations, List<AlertRegistration> updatedCusipRegistrations, string userId);
        void SaveManagedCUSIPListWithSubtypes(List<AlertRegistration> addedCusipRegistrations, List<AlertRegistration> removedCusipRegistrations,
            List<AlertRegistration> updatedCusipRegistrations, string userId);
    }
}
