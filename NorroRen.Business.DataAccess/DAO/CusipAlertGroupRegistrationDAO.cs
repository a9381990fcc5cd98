/*
 * Keeps a user's alert group of CUSIP registrations in step with a submitted list, writing only
 * the differences through stored procedures. The Save methods load the current registrations
 * through the injected registration DAO and keep those of the given group. They split the change
 * into added, removed and updated registrations by matching on Cusip9, and the subtype path first
 * checks a per-user CUSIP limit. SaveManagedCUSIPLists and SaveManagedCUSIPListWithSubtypes then
 * delete, update and add inside one TransactionScope. Each write helper turns the row ids the
 * procedure returns into Site2SiteHistory records, which are inserted in the same scope; added
 * registrations, including their GroupId, are changed in place along the way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Transactions;
using Emma.Config;
using Emma.NonSubmissionCommon.Model;
using Emma.UtilityCommon;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Alerts;
using NorroRen.BusinessModel.Validation;
using CusipValidator = NorroRen.BusinessModel.Validation.CusipValidator;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// This class supports the 15c211 party name removal alerts in Emma v 2.1 release.
    /// It allows saving, deleting, and retreiving alert groups
    /// </summary>
    public class CusipAlertGroupRegistrationDAO:ICusipAlertGroupRegistrationDAO
    {
        /// <summary>
        /// Collaborator that reads the user's current registrations and CUSIP limit, deletes single
        /// CUSIP alerts and inserts the history records that the write paths here produce.
        /// </summary>
        private readonly ICusipAlertRegistrationDAO _cusipDao;

        /// <summary>
        /// Default construction wires in the concrete registration DAO; the overload below lets a
        /// different ICusipAlertRegistrationDAO be supplied in its place.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CusipAlertGroupRegistrationDAO() : this(new CusipAlertRegistrationDAO())
        {
        }

        public CusipAlertGroupRegistrationDAO(ICusipAlertRegistrationDAO cusipDao)
        {
            // No null check is made, so a null argument only fails at the first lookup, delete or
            // history insert that uses it.
            _cusipDao = cusipDao;
        }

        /// <summary>
        /// A simple one-stop-shop for saving alert group data.
        /// </summary>
        /// <param name="newRegistrations"></param>
        /// <param name="userId"></param>
        /// <param name="groupId"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool SaveAlertsGroup(List<AlertRegistration> newRegistrations, string groupId, string groupName,
            string userId)
        {
            // get the old alerts list, the same list shown in the my preferences
            List<AlertRegistration> oldAlerts = _cusipDao.GetCurrentCUSIPAlertRegistrations(userId);
            // extract only the part associated with this group
            var oldAlertsList = oldAlerts.FindAll((AlertRegistration r) => r.GroupId == groupId);

            // figure out what has the user changed: cusips and/or alert flags/name
            var listChanges = DetermineListChangesForAlertGroup(oldAlertsList, newRegistrations);
            // Item1, Item2 and Item3 hold the added, removed and updated registrations, in that
            // order. The old list was filtered to this groupId, so registrations in the user's
            // other groups are never treated as removed.
            var addedAlerts = listChanges.Item1;
            var removedAlerts = listChanges.Item2;
            var updatedAlerts = listChanges.Item3;

            // if there were changes then save it
            var isSaved = addedAlerts.Count > 0 || removedAlerts.Count > 0 || updatedAlerts.Count > 0;
            // Any non-empty list triggers the write. With all three lists empty the database is
            // not touched and false is returned, so the result tells the caller whether a save
            // happened.
            if (isSaved)
            {
                SaveManagedCUSIPLists(addedAlerts, removedAlerts, updatedAlerts, userId);
            }
            return isSaved;
        }

        /// <summary>
        /// A simple one-stop-shop for saving alert group data.
        /// </summary>
        /// <param name="newRegistrations"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool SaveAlertGroupWithSubtypes(List<AlertRegistration> newRegistrations, string groupId,
            string groupName, string userId)
        {
            // get the old alerts list, the same list shown in the my preferences
            List<AlertRegistration> oldAlerts = _cusipDao.GetCurrentCUSIPAlertsWithSubtypes(userId);
            // extract only the part associated with this group
            var oldAlertsList = oldAlerts.FindAll((AlertRegistration r) => r.GroupId == groupId);

            // Unlike oldAlertsList, this takes CUSIPs from every group the user holds, so the
            // general limit check below counts the user's whole subscription rather than just this
            // group.
            List<string> oldAlertsCUSIPList =
                oldAlerts.Select(m => m.Cusip9).Distinct().ToList();

            // Union of held and submitted CUSIPs, each counted once; e.g. held {A,B,C} across any
            // groups and submitted {C,D} give {A,B,C,D}, a count of 4.
            List<string> allDistinctCUSIPs =
                oldAlertsCUSIPList.Union(
                    newRegistrations.Select(m => m.Cusip9).Distinct()).Distinct().ToList();

            // figure out what has the user changed: cusips and/or alert flags/name
            var listChanges = DetermineListChangesForAlertGroupWithSubtypes(oldAlertsList, newRegistrations);
            var addedAlerts = listChanges.Item1;
            var removedAlerts = listChanges.Item2;
            var updatedAlerts = listChanges.Item3;
            //ALERTCUSIPLIMITS implementation starts
            //New CUSIP Limit Logic implementation
            bool isNewListOverCusipLimit = true;
            // isNewListOverCusipLimit is true when the save may go ahead. It starts true and stays
            // true when no limit applies; otherwise it takes the result of one of the two
            // comparisons below. It then gates the write and is what this method returns.
            CusipAlertLimit cusipLimit = _cusipDao.GetCusipAlertLimit(userId);
            // A missing limit or a limit of -1 means the limit is not enforced.
            bool isLimitEnforced = cusipLimit != null && cusipLimit.CusipLimit > -1;

            //Handle the Grouped Domain Scenario
            if (isLimitEnforced && cusipLimit.Reason == "GROUPED DOMAIN" && cusipLimit.GroupedCusips.Count>0)
            {
                //find if new cusips new is not in the grouped cusips
                var isGroupOneOfForCusipsEnteredNew = newRegistrations.Select(x => x.Cusip9).Except(cusipLimit.GroupedCusips).Any();
                // These are the added entries that are already part of the user's grouped CUSIPs.
                // They are subtracted below so they are not counted twice.
                var newListCusipsOnly = addedAlerts.Select(y => y.Cusip9).ToList().Intersect(cusipLimit.GroupedCusips.ToList()).ToList();

                // In the grouped-domain case the save is allowed outright when every submitted
                // CUSIP is already a grouped CUSIP. Otherwise the count is the grouped size, minus
                // removals, plus additions not already grouped; e.g. 10 grouped, 1 removed and 3
                // added of which 1 is grouped give 10 - 1 + (3 - 1) = 11, allowed for a limit of
                // 11 or more.
                if (!isGroupOneOfForCusipsEnteredNew)
                {
                    //Add the available list size, since all grouped cusip needs to get subscribed
                    isNewListOverCusipLimit = true;

                }
                else
                {
                    //Grouped CUSIP existing entries minus Old removed Entries plus Total New Added Entries
                    // should not exceed the limit
                    isNewListOverCusipLimit = (cusipLimit.GroupedCusips.Count - removedAlerts.Count + (addedAlerts.Count - newListCusipsOnly.Count))
                        <= cusipLimit.CusipLimit;
                }
            }
            else if (isLimitEnforced)
            {
                //Total No Of Alerts entered should not exceed the CUSIP Limit
                isNewListOverCusipLimit = (allDistinctCUSIPs.Count - removedAlerts.Count) <= cusipLimit.CusipLimit;
            }
            //ALERTCUSIPLIMITS implementation ends

            // if there were changes then save it
            var isSaved = addedAlerts.Count > 0 || removedAlerts.Count > 0 || updatedAlerts.Count > 0;
            // In the general enforced case above, distinct CUSIPs minus this group's removals must
            // not exceed the limit; e.g. 4 distinct and 1 removed give 3, allowed for a limit of 3
            // or more. With no changes nothing is written.
            if (isSaved)
            {
                // A list over the limit is not written at all, so its removals, updates and
                // additions are refused together.
                if (isNewListOverCusipLimit)
                {
                    SaveManagedCUSIPListWithSubtypes(addedAlerts, removedAlerts, updatedAlerts, userId);
                }                
            }
            // The return value is the limit result, not whether anything changed: true comes back
            // both when changes were saved and when there was nothing to save, and false only when
            // the limit blocked the write.
            return isNewListOverCusipLimit;
        }

        /// <summary>
        /// Determines what to do with each registration in a group and returns
        /// three lists: one with registrations that need to be added, removed, or
        /// just updated
        /// </summary>
        /// <param name="oldAlertsList"></param>
        /// <param name="newAlertsList"></param>
        /// <returns></returns>
        public virtual Tuple<List<AlertRegistration>, List<AlertRegistration>, List<AlertRegistration>>
            DetermineListChangesForAlertGroup(List<AlertRegistration> oldAlertsList, List<AlertRegistration> newAlertsList)
        {
            //New alerts = New Cusips
            var addedAlerts = newAlertsList.Where(
                newRegistration => oldAlertsList.Find((AlertRegistration r) => r.Cusip9 == newRegistration.Cusip9) == null).ToList();
            // One timestamp, taken once with milliseconds trimmed, is shared by every added
            // registration. It is written onto the caller's objects, and RegisterGroupCusipsAlert
            // later sends the first one's SubscribeDate for all of them.
            var trimTime = DateTimeExt.TrimMilliseconds(DateTime.Now);
            foreach (AlertRegistration reg in addedAlerts)
            {
                reg.SubscribeDate = trimTime;
            }
            // Matching is by Cusip9 only; e.g. old {A,B} and new {B,C} give added {C} and removed
            // {A}, leaving B as a candidate for update.
            var removedAlerts = oldAlertsList.Where(oldRegistration =>
                newAlertsList.Find((AlertRegistration r)=>r.Cusip9==oldRegistration.Cusip9)==null).ToList();

            //Give me new Cusips that can be updated w.r.t Old Entries
            var possiblyUpdatedAlerts = newAlertsList.Where(newRegistration =>
                addedAlerts.Find((AlertRegistration a) => a.Cusip9 == newRegistration.Cusip9) == null).Select(
                newRegistration =>
                    new
                    {
                        newRegistration,
                        oldCusipRegistration = oldAlertsList.Find((AlertRegistration o) => o.Cusip9 == newRegistration.Cusip9)
                    });

            // Candidates exclude added CUSIPs, so each has an old registration with the same
            // Cusip9 and oldCusipRegistration is not null here. A candidate counts as updated only
            // when its flags or group name differ, and the new registration is the one returned.
            // The query is lazy and runs once, at ToList.
            var actualUpdatedAlerts = possiblyUpdatedAlerts
                .Where(a => !a.oldCusipRegistration.AreAlertFlagsAndGroupNameEqual(a.newRegistration))
                .Select(a => a.newRegistration).ToList();
            
            // The tuple order (added, removed, updated) is what SaveAlertsGroup reads back as
            // Item1, Item2 and Item3.
            return new Tuple<List<AlertRegistration>, List<AlertRegistration>, List<AlertRegistration>>(addedAlerts,
                removedAlerts, actualUpdatedAlerts);
        }

        /// <summary>
        /// Determines what to do with each registration in a group and returns
        /// three lists: one with registrations that need to be added, removed, or
        /// just updated
        /// </summary>
        /// <param name="oldAlertsList"></param>
        /// <param name="newAlertsList"></param>
        /// <returns></returns>
        public virtual Tuple<List<AlertRegistration>, List<AlertRegistration>, List<AlertRegistration>>
            DetermineListChangesForAlertGroupWithSubtypes(List<AlertRegistration> oldAlertsList, List<AlertRegistration> newAlertsList)
        {
            //New alerts = New Cusips
            var addedAlerts = newAlertsList.Where(newRegistration =>
                oldAlertsList.Find((AlertRegistration r) => r.Cusip9 == newRegistration.Cusip9) == null).ToList();
            // Same stamping as the non-subtype version: one trimmed time shared by all added
            // registrations and written onto the caller's objects.
            var trimTime = DateTimeExt.TrimMilliseconds(DateTime.Now);
            foreach (AlertRegistration reg in addedAlerts)
            {
                reg.SubscribeDate = trimTime;
            }
            // Same Cusip9-only matching: an old registration with no submitted counterpart is
            // removed.
            var removedAlerts = oldAlertsList.Where(oldRegistration =>
                newAlertsList.Find((AlertRegistration r)=>r.Cusip9==oldRegistration.Cusip9)==null).ToList();

            //Give me new Cusips that can be updated w.r.t Old Entries
            var possiblyUpdatedAlerts = newAlertsList.Where(newRegistration =>
                addedAlerts.Find((AlertRegistration a) => a.Cusip9 == newRegistration.Cusip9) == null).Select(
                newRegistration =>
                    new
                    {
                        newRegistration,
                        oldCusipRegistration = oldAlertsList.Find((AlertRegistration o) => o.Cusip9 == newRegistration.Cusip9)
                    });

            // This comparison is the only difference from DetermineListChangesForAlertGroup. It
            // also covers the disclosure subtypes, so a change of subtypes alone makes a
            // registration count as updated.
            var actualUpdatedAlerts = possiblyUpdatedAlerts
                .Where(a => !a.oldCusipRegistration.AreAlertFlagsWithSubtypesAndGroupNameEqual(a.newRegistration))
                .Select(a => a.newRegistration).ToList();

            return new Tuple<List<AlertRegistration>, List<AlertRegistration>, List<AlertRegistration>>(addedAlerts,
                removedAlerts, actualUpdatedAlerts);
        }

        /// <summary>
        /// Insert site to site history records after updating the alert groups with partial failure fixes.
        /// </summary>
        /// <param name="alertRegistration"></param>
        public virtual void UpdateGroupAlertFlagsWithSubtypes_Transactional(AlertRegistration alertRegistration)
        {
            // The group update and its history insert share one scope. If either throws, Complete
            // is skipped and disposing the scope rolls back. When run from
            // SaveManagedCUSIPListWithSubtypes, this scope joins the caller's ambient transaction,
            // so the commit waits for the outer Complete.
            using (var trans = new TransactionScope())
            {
                var updateDate = DateTime.Now;
                // The fixed update-user string passed here is also stamped on every history record
                // built from the result.
                var history = UpdateGroupAlertDataWithSubtypes(alertRegistration, "EMMA", updateDate);
                _cusipDao.InsertSite2SiteHistoryList(history);
                trans.Complete();
            }
        }

        private List<Site2SiteHistory> UpdateGroupAlertDataWithSubtypes(AlertRegistration alertRegistration,
            string updateUser, DateTime updateDate)
        {
            // Checked before any connection is opened, so a registration without a user account id
            // fails with no database work done.
            if (string.IsNullOrEmpty(alertRegistration.UserAccountId))
                throw new ArgumentException("alertRegistration.UserAccountId");

            var result = new List<Site2SiteHistory>();
            var di = Database.Instance;
            // A write connection is opened and disposed within this single call.
            using (var connection = di.WriteConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // The three subtype lists are joined into one comma list, and the empty
                    // segments left by empty lists are removed. E.g. [E1,E2], [] and [A1] give
                    // "E1,E2,,A1", which Replace makes "E1,E2,A1". [], [] and [A1] give ",,A1",
                    // then ",A1", then "A1" after trimming. Three empty lists end as an empty
                    // string.
                    var concatDiscSubtypes = String.Join(",", alertRegistration.SubscribedEventSubcategories) + "," +
                                             String.Join(",", alertRegistration.SubscribedFinSubcategories) + "," +
                                             String.Join(",", alertRegistration.SubscribedABSSubcategories);

                    var selectedDiscSubtypes = concatDiscSubtypes.Replace(",,", ",");
                    var trimStart = selectedDiscSubtypes.TrimStart(',');
                    var delimitedDiscSubtypes = trimStart.TrimEnd(',');

                    // The v2 group update also takes the bank-loan flag and the subtype string,
                    // unlike the procedure in UpdateGroupAlertData. It is given no CUSIP, only the
                    // user, group id, group name, flags and subtypes.
                    command.CommandText = "pkg_alert.sp_update_group_cusip_alert_v2";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName();
                    command.AddParameter("p_user_account_id", ODT.VarChar, alertRegistration.UserAccountId);
                    command.AddParameter("p_alert_group_id", ODT.VarChar, alertRegistration.GroupId);
                    command.AddParameter("p_alert_group_name", ODT.VarChar, alertRegistration.GroupName);
                    // Plain boolean flags are sent as "Y" or "N".
                    command.AddParameter("p_pm_document_flag", ODT.VarChar,
                        alertRegistration.PMDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_event_flag", ODT.VarChar,
                        alertRegistration.CDEventDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_financial_flag", ODT.VarChar,
                        alertRegistration.CDFinancialDocAlertFlag ? "Y" : "N");
                    //Adding New Alert Entries - CDABSDOCALERT
                    if (alertRegistration.CDABSDocAlertFlag != null)
                    {
                        // A nullable flag with a value is sent as Y/N. The else branch sends
                        // DBNull when it has none, so the procedure gets no value rather than "N";
                        // the bank-loan flag below follows the same rule.
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar,
                            alertRegistration.CDABSDocAlertFlag.Value ? "Y" : "N");
                    }
                    else
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar, DBNull.Value);
                    }
                    if (alertRegistration.CDBLDocAlertFlag != null)
                    {
                        command.AddParameter("p_cd_bankloan_flag", ODT.VarChar,
                            alertRegistration.CDBLDocAlertFlag.Value ? "Y" : "N");
                    }
                    else
                    {
                        command.AddParameter("p_cd_bankloan_flag", ODT.VarChar, DBNull.Value);
                    }
                    //Adding New Alert Entries Ends
                    command.AddParameter("p_disclosure_subtype_str",
                        ODT.VarChar, delimitedDiscSubtypes);
                    //Add UnDisclosed CD Subtype Flag
                    command.AddParameter("p_cd_undisclosed_flag", ODT.VarChar,
                        alertRegistration.CDUndisclosedDocAlertFlag ? "Y" : "N");

                    command.AddParameter("p_av_document_flag", ODT.VarChar,
                        alertRegistration.ShortDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_trade_event_flag", ODT.VarChar,
                        alertRegistration.TradeAlertFlag ? "Y" : "N");
                    command.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    command.AddParameter("p_update_date_time", ODT.Date, updateDate);

                    // The outputs are a row count, the result code checked after the reader
                    // closes, and a ref cursor whose rows ExecuteReader returns.
                    command.AddOutputParameter("p_rowcount", ODT.Int32);
                    var resultParam = command.AddOutputParameter("p_db_result", ODT.Int32);
                    command.AddOutputParameter("p_unique_row_list", ODT.RefCursor);

                    // Each cursor row becomes one history record in cursor order, taking its
                    // unique_row_id and a DeleteFlag of false. With no rows the returned list is
                    // simply empty.
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var r = new Site2SiteHistory
                            {
                                TableName = "ALERT",
                                UpdateDateTime = updateDate,
                                UpdateUser = updateUser,
                                Status = 0,
                                DeleteFlag = false,
                                UniqueId = reader["unique_row_id"].ToString()
                            };
                            result.Add(r);
                        }
                    }

                    // The result code is read only after the reader is disposed. Any value other
                    // than 0, including a missing one, throws DAOException; that discards the
                    // history built above and lets the enclosing scope roll the update back.
                    var dbResult = resultParam.AsDecimal();
                    if (dbResult != 0 || dbResult == null)
                    {
                        throw new DAOException(String.Format("UpdateGroupAlertData could not be updated: Orracle error code={0}",
                            dbResult));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Register a user's groupings of cusips in the alert group.
        /// </summary>
        /// <param name="addedCusipRegistrations" />
        /// <param name="siteDataPrefix" />
        /// <exception cref="DAOException" />
        public virtual void RegisterGroupCusipsAlert_Transactional(List<AlertRegistration> addedCusipRegistrations,
            string siteDataPrefix)
        {
            // Same scope pattern as the update wrappers: the added rows and their history records
            // commit or roll back together, and inside SaveManagedCUSIPLists this scope joins the
            // caller's transaction.
            using (var trans = new TransactionScope())
            {
                var now = DateTime.Now;
                var history = RegisterGroupCusipsAlert(addedCusipRegistrations, siteDataPrefix, now, "EMMA");
                _cusipDao.InsertSite2SiteHistoryList(history);
                trans.Complete();
            }
        }

        /// <summary>
        /// Adds CUSIPs by running one prepared command once per registration, changing only the
        /// CUSIP and, when needed, the group id between runs. Flags, group name and subscribe date
        /// all come from the first registration, so they apply to every CUSIP in the list.
        /// </summary>
        internal List<Site2SiteHistory> RegisterGroupCusipsAlert(List<AlertRegistration> addedCusipRegistrations,
            string siteDataPrefix, DateTime updateDateTime, string updateUser)
        {
            // The list must be non-empty: an empty list throws ArgumentOutOfRangeException on the
            // index before this check runs. Only the first registration's account id is checked.
            if (string.IsNullOrEmpty(addedCusipRegistrations[0].UserAccountId))
                throw new ArgumentException("alertRegistration.UserAccountId");

            var results = new List<Site2SiteHistory>();
            using (var connection = Database.Instance.WriteConnection)
            {
                connection.Open();
                using (var command =
                    connection.CreateCommand())
                {
                    var first = addedCusipRegistrations[0];
                    command.CommandText = "pkg_alert.sp_add_cusip_alert";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName();
                    command.AddParameter("p_site_id", ODT.VarChar, siteDataPrefix);
                    // p_cusip starts null and is set for each registration inside the loop before
                    // that registration's run.
                    command.AddParameter("p_cusip", ODT.VarChar, null);
                    command.AddParameter("p_user_account_id", ODT.VarChar, first.UserAccountId);
                    // The first registration's subscribe date is used for every row;
                    // DetermineListChangesForAlertGroup gives all added registrations the same
                    // time anyway.
                    command.AddParameter("p_subscribe_date", ODT.TimeStamp, first.SubscribeDate);
                    // Starts as the first registration's group id. When that is null, the id read
                    // back from p_new_group_id after the first run is used from then on.
                    command.AddParameter("p_alert_group_id", ODT.VarChar, first.GroupId);
                    command.AddParameter("p_alert_group_name", ODT.VarChar, first.GroupName);
                    command.AddParameter("p_pm_document_flag", ODT.VarChar, first.PMDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_event_flag", ODT.VarChar, first.CDEventDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_financial_flag", ODT.VarChar, first.CDFinancialDocAlertFlag ? "Y" : "N");
                    //Adding New Alert Entries - CDABSDOCALERT
                    if (first.CDABSDocAlertFlag != null)
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar,
                            first.CDABSDocAlertFlag.Value ? "Y" : "N");
                    }
                    else
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar, DBNull.Value);
                    }
                    //Adding New Alert Entries Ends
                    //Add UnDisclosed CD Subtype Flag
                    command.AddParameter("p_cd_undisclosed_flag", ODT.VarChar,
                        first.CDUndisclosedDocAlertFlag ? "Y" : "N");

                    command.AddParameter("p_av_document_flag", ODT.VarChar, first.ShortDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_trade_event_flag", ODT.VarChar, first.TradeAlertFlag ? "Y" : "N");
                    command.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    command.AddParameter("p_update_date_time", ODT.Date, updateDateTime);
                    // Of these outputs, the result code and the new row id are read after every
                    // run; the new group id is read only while a registration still has none.
                    var resultParam = command.AddOutputParameter("p_db_result", ODT.Int32);
                    var newId = command.AddOutputParameter("p_new_unique_row_id", ODT.VarChar, 32);
                    var groupId = command.AddOutputParameter("p_new_group_id", ODT.VarChar, 32);

                    // Trace for a new group holding A and B: A runs with a null group id, and the
                    // returned id G is copied onto A. B has no group id, so it takes G from A and
                    // the parameter is set to G before B runs.
                    for (var index = 0; index < addedCusipRegistrations.Count; index++)
                    {
                        var r = new Site2SiteHistory()
                            {
                                DeleteFlag = false, Status = 0, TableName = "ALERT", UpdateDateTime = updateDateTime,
                                UpdateUser = updateUser,
                            };


                        //Use backend created group id onwards else group id will be null for Non-First items        
                        if (addedCusipRegistrations[index].GroupId == null && index > 0)
                        {
                            // Only registrations after the first copy the id. By this point the
                            // first registration's id is in place, because it was filled in after
                            // the first run.
                            addedCusipRegistrations[index].GroupId = addedCusipRegistrations[0].GroupId;
                            ((IDbDataParameter)command.Parameters["p_alert_group_id"]).Value = addedCusipRegistrations[index].GroupId;
                        }

                        ((IDbDataParameter)command.Parameters["p_cusip"]).Value = addedCusipRegistrations[index].Cusip9;
                        // Each run refreshes the output parameters, so the result, row id and
                        // group id are read right after it.
                        command.ExecuteNonQuery();

                        var dbResult = resultParam.AsDecimal();
                        // Both 0 and -1 count as success. Any other code throws DAOException and
                        // stops the loop, and the enclosing scope rolls back the rows added by
                        // earlier runs.
                        if (dbResult != 0 && dbResult != -1)
                        {
                            throw new DAOException("CusipAlertRegistrationDAO.RegisterGroupCusipsAlert failed.  Oracle error code is " + dbResult + ".");
                        }

                        // One history record per registration, carrying the row id that this run
                        // returned.
                        r.UniqueId = newId.AsString();

                        //Prepare the group id for subsequent records
                        if (String.IsNullOrEmpty(addedCusipRegistrations[index].GroupId))
                        {
                            // Fills the group id only while it is missing, normally on the first
                            // registration of a new group, so later registrations can copy it.
                            addedCusipRegistrations[index].GroupId = groupId.AsString();
                        }


                        // Records are added only after a successful run, so the list matches the
                        // rows written so far.
                        results.Add(r);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Register a user's cusip to the alert DB along with the sub types for 15c2-12
        /// </summary>
        public virtual void AddGroupCusipAlertWithSubtypes_Transactional(List<AlertRegistration> addedCusipRegistrations, string siteDataPrefix)
        {
            #region Server-Side Cusip Validation for Bulk Cusip Addition
            // Every CUSIP is validated before the transaction opens. One that yields no valid
            // CUSIP throws a plain Exception, and nothing is written by this method.
            foreach (AlertRegistration alert in addedCusipRegistrations)
            {
                //create a cusip validator the script validation passed a cusip9
                var cusip9Validator = new CusipValidator(alert.Cusip9, false, true);
                // get the valid cusip to insert into the call to cm
                string cusip = cusip9Validator.GetValidCusip();

                if (String.IsNullOrEmpty(cusip))
                {
                    throw new Exception(String.Format("Not a Valid Cusip9({0}) in AddGroupCusipAlertWithSubtypes_Transactional",alert.Cusip9));
                }
            }
            #endregion Server-Side Cusip Validation for Bulk Cusip Addition

            // Inside this scope the registrations go out in batches, and all history records are
            // collected and inserted once at the end. A failure in any batch rolls back the whole
            // addition.
            using (TransactionScope trans = new TransactionScope())
            {
                var now = System.DateTime.Now;
                var history = new List<Site2SiteHistory>();
                var allBulkCusip = addedCusipRegistrations.Select(x => x.Cusip9).ToList();
                // Empty until the first batch returns. After that it holds the group id that the
                // most recent call reported through its out parameter.
                var newGroupId = "";
                
                // Subtypes come from the first registration only and are cleaned the same way as
                // in UpdateGroupAlertDataWithSubtypes; e.g. [E1], [] and [] give "E1,,", then
                // "E1,", then "E1".
                var concatDiscSubtypes = String.Join(",", addedCusipRegistrations[0].SubscribedEventSubcategories) + "," +
                                                String.Join(",", addedCusipRegistrations[0].SubscribedFinSubcategories) + "," +
                                                String.Join(",", addedCusipRegistrations[0].SubscribedABSSubcategories);

                var selectedDiscSubtypes = concatDiscSubtypes.Replace(",,", ",");
                var trimStart = selectedDiscSubtypes.TrimStart(',');
                var delimitedDiscSubtypes = trimStart.TrimEnd(',');

                // The first registration supplies the group, flags, subscribe date and account id
                // for every batch, and its GroupId is updated in place.
                var firstItem = addedCusipRegistrations[0];

                // Batches hold 300 CUSIPs each: 650 registrations run at index 0, 300 and 600,
                // sending 300, 300 and 50 comma-joined CUSIPs.
                for (var index = 0; index < addedCusipRegistrations.Count; index += 300)
                {
                    var delimitedCusips = String.Join(",", allBulkCusip.Skip(index).Take(300));

                    //Use backend created group id onwards else group id will be null for Non-First items        
                    if (firstItem.GroupId == null)
                    {
                        // Subtypes follow GroupId. When it is set from the start, every batch
                        // sends null subtypes. For a new group, the first batch sends subtypes
                        // with a null id, and the second copies the returned id onto the first
                        // registration and still sends them. From the third batch on null is sent.
                        // A blank returned id is never adopted.
                        if (!String.IsNullOrWhiteSpace(newGroupId))
                            firstItem.GroupId = newGroupId;
                    }
                    else
                        delimitedDiscSubtypes = null;

                    //do the work here
                    history.AddRange(AddGroupCusipAlertWithSubtypes(firstItem, delimitedCusips, siteDataPrefix, now, "EMMA", delimitedDiscSubtypes, out newGroupId));
                }
                
                // History rows from all batches are inserted in one call, still inside the scope,
                // and Complete runs only after that succeeds.
                this._cusipDao.InsertSite2SiteHistoryList(history);
                trans.Complete();
            }
        }

        /// <summary>
        /// Makes one stored-procedure call per batch. The batch's CUSIPs travel as one
        /// comma-delimited string, every other value comes from the registration passed in, and the
        /// affected row ids come back through a ref cursor.
        /// </summary>
        private IEnumerable<Site2SiteHistory> AddGroupCusipAlertWithSubtypes(AlertRegistration addedCusipRegistration, string delimitedCusips, string siteDataPrefix, DateTime updateDate,
            string updateUser, string selectedDiscSubtypes, out string newGroupId)
        {
            // Checked before any connection is opened, so a failure here leaves earlier batches to
            // be rolled back by the caller's scope.
            if (string.IsNullOrEmpty(addedCusipRegistration.UserAccountId))
                throw new ArgumentException(
                    "alertRegistration.UserAccountId in CusipAlertRegistrationDAO.AddGroupCusipAlertWithSubtypes");

            var results = new List<Site2SiteHistory>();
            using (var connection = Database.Instance.WriteConnection)
            {
                connection.Open();
                using (var command =
                    connection.CreateCommand())
                {
                    var first = addedCusipRegistration;
                    command.CommandText = "pkg_alert.sp_add_cusip_alert_v2";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName();
                    command.AddParameter("p_site_id", ODT.VarChar, siteDataPrefix);
                    // Unlike RegisterGroupCusipsAlert, which sends one CUSIP per run, this passes
                    // the whole batch string in a single parameter.
                    command.AddParameter("p_cusip", ODT.VarChar, delimitedCusips);
                    command.AddParameter("p_user_account_id", ODT.VarChar, first.UserAccountId);
                    command.AddParameter("p_subscribe_date", ODT.TimeStamp, first.SubscribeDate);
                    command.AddParameter("p_alert_group_id", ODT.VarChar, first.GroupId);
                    command.AddParameter("p_alert_group_name", ODT.VarChar, first.GroupName);
                    command.AddParameter("p_pm_document_flag", ODT.VarChar, first.PMDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_event_flag", ODT.VarChar, first.CDEventDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_financial_flag", ODT.VarChar, first.CDFinancialDocAlertFlag ? "Y" : "N");
                    //Adding New Alert Entries - CDABSDOCALERT
                    if (first.CDABSDocAlertFlag != null)
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar,
                            first.CDABSDocAlertFlag.Value ? "Y" : "N");
                    }
                    else
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar, DBNull.Value);
                    }
                    if (first.CDBLDocAlertFlag != null)
                    {
                        command.AddParameter("p_cd_bankloan_flag", ODT.VarChar,
                            first.CDBLDocAlertFlag.Value ? "Y" : "N");
                    }
                    else
                    {
                        command.AddParameter("p_cd_bankloan_flag", ODT.VarChar, DBNull.Value);
                    }
                    //Adding New Alert Entries Ends
                    //Add UnDisclosed CD Subtype Flag
                    command.AddParameter("p_cd_undisclosed_flag", ODT.VarChar,
                        first.CDUndisclosedDocAlertFlag ? "Y" : "N");

                    command.AddParameter("p_av_document_flag", ODT.VarChar, first.ShortDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_trade_event_flag", ODT.VarChar, first.TradeAlertFlag ? "Y" : "N");
                    command.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    command.AddParameter("p_update_date_time", ODT.Date, updateDate);
                    // Null once the batch loop has stopped sending subtypes for this group.
                    command.AddParameter("p_disclosure_subtype_str", ODT.VarChar, selectedDiscSubtypes);
                    var resultParam = command.AddOutputParameter("p_db_result", ODT.Int32);
                    var newGroupIdParam = command.AddOutputParameter("p_new_group_id", ODT.VarChar, 32);
                    command.AddOutputParameter("p_unique_row_list", ODT.RefCursor);

                    // Each cursor row yields a history record with that row's unique_row_id and
                    // DeleteFlag false, so a single batch can produce many records.
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var r = new Site2SiteHistory
                            {
                                TableName = "ALERT",
                                UpdateDateTime = updateDate,
                                UpdateUser = updateUser,
                                Status = 0,
                                DeleteFlag = false,
                                UniqueId = reader["unique_row_id"].ToString()
                            };
                            results.Add(r);
                        }
                    }

                    // The out value is assigned before the result check, so the caller also
                    // receives the group id when the code is -1. On a failing code the exception
                    // prevents the caller from using it.
                    newGroupId = newGroupIdParam.AsString();
                    var dbResult = resultParam.AsDecimal();
                    // 0 and -1 both pass, as in RegisterGroupCusipsAlert; any other code throws
                    // DAOException.
                    if (dbResult != 0 && dbResult != -1)
                    {
                        throw new DAOException("CusipAlertRegistrationDAO.AddGroupCusipAlertWithSubtypes failed.  Oracle error code is " + dbResult + ".");
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Insert site to site history records after updating the alert groups with partial failure fixes.
        /// </summary>
        /// <param name="alertRegistration"></param>
        public virtual void UpdateGroupAlertFlags_Transactional(AlertRegistration alertRegistration)
        {
            // Same scope pattern as the subtype wrapper; it joins the caller's transaction when
            // run from SaveManagedCUSIPLists.
            using (var trans = new TransactionScope())
            {
                var updateDate = DateTime.Now;
                var history = UpdateGroupAlertData(alertRegistration, "EMMA", updateDate);
                _cusipDao.InsertSite2SiteHistoryList(history);
                trans.Complete();
            }
        }

        /// <summary>
        /// Group update without subtypes. It has the same shape as UpdateGroupAlertDataWithSubtypes
        /// but calls the older procedure, with no bank-loan flag and no subtype string.
        /// </summary>
        internal List<Site2SiteHistory> UpdateGroupAlertData(AlertRegistration alertRegistration,
            string updateUser, DateTime updateDate)
        {
            if (string.IsNullOrEmpty(alertRegistration.UserAccountId))
                throw new ArgumentException("alertRegistration.UserAccountId");

            var result = new List<Site2SiteHistory>();
            using (var connection = Database.Instance.WriteConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_alert.sp_update_group_cusip_alert";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName();
                    command.AddParameter("p_user_account_id", ODT.VarChar, alertRegistration.UserAccountId);
                    command.AddParameter("p_alert_group_id", ODT.VarChar, alertRegistration.GroupId);
                    command.AddParameter("p_alert_group_name", ODT.VarChar, alertRegistration.GroupName);
                    command.AddParameter("p_pm_document_flag", ODT.VarChar,
                        alertRegistration.PMDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_event_flag", ODT.VarChar,
                        alertRegistration.CDEventDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_cd_financial_flag", ODT.VarChar,
                        alertRegistration.CDFinancialDocAlertFlag ? "Y" : "N");
                    //Adding New Alert Entries - CDABSDOCALERT
                    if (alertRegistration.CDABSDocAlertFlag != null)
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar,
                            alertRegistration.CDABSDocAlertFlag.Value ? "Y" : "N");
                    }else
                    {
                        command.AddParameter("p_cd_abs_flag", ODT.VarChar, DBNull.Value);
                    }
                    //Adding New Alert Entries Ends
                    //Add UnDisclosed CD Subtype Flag
                    command.AddParameter("p_cd_undisclosed_flag", ODT.VarChar,
                        alertRegistration.CDUndisclosedDocAlertFlag ? "Y" : "N");

                    command.AddParameter("p_av_document_flag", ODT.VarChar,
                        alertRegistration.ShortDocAlertFlag ? "Y" : "N");
                    command.AddParameter("p_trade_event_flag", ODT.VarChar,
                        alertRegistration.TradeAlertFlag ? "Y" : "N");
                    command.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    command.AddParameter("p_update_date_time", ODT.Date, updateDate);

                    command.AddOutputParameter("p_rowcount", ODT.Int32);
                    var resultParam = command.AddOutputParameter("p_db_result", ODT.Int32);
                    command.AddOutputParameter("p_unique_row_list", ODT.RefCursor);

                    // Cursor rows become history records with DeleteFlag false, exactly as in the
                    // subtype update.
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var r = new Site2SiteHistory
                            {
                                TableName = "ALERT",
                                UpdateDateTime = updateDate,
                                UpdateUser = updateUser,
                                Status = 0,
                                DeleteFlag = false,
                                UniqueId = reader["unique_row_id"].ToString()
                            };
                            result.Add(r);
                        }
                    }

                    var dbResult = resultParam.AsDecimal();
                    // Any code other than 0 throws here, including -1, which the add methods
                    // accept.
                    if (dbResult != 0)
                    {
                        throw new DAOException(
                            String.Format("UpdateGroupAlertData could not be updated: Orracle error code={0}", dbResult));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the user's registrations in one group. It returns history records marked for
        /// deletion, built from the procedure's cursor.
        /// </summary>
        internal List<Site2SiteHistory> DeleteGroup(string userAccountId, string groupId, DateTime updateDate, string updateUser)
        {
            // userAccountId must be non-empty and at least 32 characters, or it throws before any
            // database call. groupId is not checked.
            if (String.IsNullOrEmpty(userAccountId) || userAccountId.Length < 32)
                throw new ArgumentException("userAccountId");

            var result = new List<Site2SiteHistory>();
            using (var connection = Database.Instance.WriteConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_alert.sp_delete_alert_group_v2";
                    command.CommandType = System.Data.CommandType.StoredProcedure;
                    command.BindByName();
                    command.AddParameter("p_user_account_id", ODT.VarChar, userAccountId);
                    command.AddParameter("p_alert_group_id", ODT.VarChar, groupId);
                    command.AddOutputParameter("p_unique_row_list", ODT.RefCursor);
                    command.AddOutputParameter("p_rowcount", ODT.Int32);
                    var resultParam = command.AddOutputParameter("p_db_result", ODT.Int32);
                    // Cursor rows produce history records with DeleteFlag true, unlike the add and
                    // update paths.
                    using (var r = command.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            var h = new Site2SiteHistory
                            {
                                TableName = "ALERT",
                                UpdateDateTime = updateDate,
                                UpdateUser = updateUser,
                                Status = 0,
                                DeleteFlag = true,
                                UniqueId = r["unique_row_id"].ToString()
                            };
                            result.Add(h);
                        }
                    }
                    var dbResult = resultParam.AsDecimal();
                    // Only 0 counts as success; the thrown DAOException discards the collected
                    // history.
                    if (dbResult != 0)
                    {
                        throw new DAOException(String.Format("CusipAlertRegistrationDAO.DeleteGroup: Oracle error code={0}", dbResult));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the cusips in this group for this user. This call will affect other records that were
        /// in the same group, causing them to be unique to a user, if they were previously related to this
        /// (now-deleted) group.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="groupId"></param>
        /// <param name="updateDate"></param>
        /// <param name="updateUser"></param>
        public void DeleteGroupTransactional(string userId, string groupId, DateTime updateDate, string updateUser)
        {
            // The delete and its history insert share one scope, so neither persists without the
            // other. The date and user given here are stamped on every history record.
            using (var trans = new TransactionScope())
            {
                var history = DeleteGroup(userId, groupId, updateDate, updateUser);
                _cusipDao.InsertSite2SiteHistoryList(history);
                trans.Complete();
            }
        }

        /// <summary>
        /// This is the method that was written to fix the partial save bug. 
        /// </summary>
        /// <param name="addedCusipRegistrations"></param>
        /// <param name="removedCusipRegistrations"></param>
        /// <param name="updatedCusipRegistrations"></param>
        /// <param name="userId"></param>
        public virtual void SaveManagedCUSIPLists(List<AlertRegistration> addedCusipRegistrations,
            List<AlertRegistration> removedCusipRegistrations, List<AlertRegistration> updatedCusipRegistrations,
            String userId)
        {
            // Read once, before the transaction, and passed to the add path as the site id.
            var siteDataPrefix = Configuration.Instance.Properties["SiteDataPrefix"];

            // This outer scope covers the whole save. The scopes opened by the update and add
            // wrappers use the default Required option and so join it. Nothing commits until
            // Complete below, and an exception in any step rolls back every step.
            using (var trans = new TransactionScope())
            {
                // Removals go one CUSIP at a time, each with its own group id.
                foreach (var currCusip in removedCusipRegistrations)
                {
                    _cusipDao.DeleteCusipAlert_Transactional(currCusip.Cusip9, userId, currCusip.GroupId);
                }
                //only when a registration exists. this code tries to handle cases when all cusips are removed from an alert group
                if (updatedCusipRegistrations.Count > 0)
                {
                    // Only the first updated registration is sent. The group update takes user,
                    // group id, name and flags but no CUSIP, so this single call carries the
                    // change. With no updated registrations, as when every CUSIP is removed, no
                    // update call is made.
                    UpdateGroupAlertFlags_Transactional(updatedCusipRegistrations[0]);
                }

                // We run out of memory to quickly to loop through this, with that much of a batch we might be able to do
                // some stored procedures
                if (addedCusipRegistrations.Count > 0)
                {
                    // All added registrations go in one call, which runs the add procedure once
                    // per CUSIP.
                    RegisterGroupCusipsAlert_Transactional(addedCusipRegistrations, siteDataPrefix);
                }

                // Reached only when the deletions, the update and the additions have all
                // succeeded.
                trans.Complete();
            }
        }

        /// <summary>
        /// This is the method that was written to fix the partial save bug. 
        /// </summary>
        /// <param name="addedCusipRegistrations"></param>
        /// <param name="removedCusipRegistrations"></param>
        /// <param name="updatedCusipRegistrations"></param>
        /// <param name="userId"></param>
        public virtual void SaveManagedCUSIPListWithSubtypes(List<AlertRegistration> addedCusipRegistrations,
            List<AlertRegistration> removedCusipRegistrations, List<AlertRegistration> updatedCusipRegistrations,
            String userId)
        {
            var siteDataPrefix = Configuration.Instance.Properties["SiteDataPrefix"];

            // Same sequence as SaveManagedCUSIPLists, but it uses the subtype-aware update and the
            // batched add; both inner scopes join this ambient one.
            using (var trans = new TransactionScope())
            {
                foreach (var cusip in removedCusipRegistrations)
                {
                    _cusipDao.DeleteCusipAlert_Transactional(cusip.Cusip9, userId, cusip.GroupId);
                }
                //only when a registration exists. this code tries to handle cases when all cusips are removed from an alert group
                if (updatedCusipRegistrations.Count > 0)
                {
                    // The first updated registration also supplies the subtype string that is sent
                    // for the group.
                    UpdateGroupAlertFlagsWithSubtypes_Transactional(updatedCusipRegistrations[0]);
                }
                // We run out of memory to quickly to loop through this, with that much of a batch we might be able to do
                // some stored procedures
                if (addedCusipRegistrations.Count > 0)
                {
                    // Additions go in batches of 300 after every CUSIP is validated. A validation
                    // failure throws before any batch runs but after the deletions and update
                    // above, and this scope then rolls those back.
                    AddGroupCusipAlertWithSubtypes_Transactional(addedCusipRegistrations, siteDataPrefix);
                }
                // Reached only when every step above succeeded, so the whole save commits at once.
                trans.Complete();
            }
        }
    }
}
