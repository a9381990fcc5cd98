/*
 * Reads and writes per-user account data (cusip alerts, saved searches, search exports with their
 * cusip lists, user profiles and a few yes/no lookups) by calling stored procedures in the
 * pkg_alert and pkg_myemma packages. Each call uses its own short-lived connection from
 * Database.Instance and binds parameters by name. Results come back either as scalar output
 * parameters or as rows from a ref-cursor output. Several writers read p_db_result and throw
 * DAOException when it is nonzero or null. The _Transactional methods, UpdateUserProfile and
 * DeleteUserProfile run their writes inside a TransactionScope and add a PENDING Site2SiteHistory
 * record for each affected unique row id, so the data change and its history entries commit or
 * roll back together.
 */
using Emma.Config;
using NorroRen.BusinessModel.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Emma.NonSubmissionCommon.Model;
using Emma.NonSubmissionCommon.DAO;
using NorroRen.BusinessModel.Model.EmmaAccount;
using NorroRen.Business.Utility;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Has no fields: every method opens and disposes its own connection and command, and state
    /// moves only through parameters, out values and the database.
    /// </summary>
    public class EmmaAccountDao : IEmmaAccountDao
    {
        /// <summary>
        /// Returns true only when the procedure sets the one-character p_alert_exists_flag output
        /// to "Y"; any other value gives false.
        /// </summary>
        public bool CusipAlertExists(string userAccountId, string cusip)
        {
            bool exists;
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_is_cusip_alert_for_user";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                    cmd.AddParameter("p_cusip", ODT.Varchar2, cusip);
                    //output parameters
                    System.Data.Common.DbParameter alertExistsFlagParam = cmd.AddOutputParameter("p_alert_exists_flag", ODT.Varchar2, 1);
                    // The status output is registered, but this method never reads it, so a
                    // failing status does not change the answer.
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    cmd.ExecuteNonQuery();
                    exists = alertExistsFlagParam.AsString() == "Y";
                }
            }
            return exists;
        }

        /// <summary>
        /// Adds one alert and its history entry as a unit, using the row id that the insert returns
        /// as the link between the two.
        /// </summary>
        public void AddCusipAlert_Transactional(
            string userAccountId,
            string cusip,
            string updateUser,
            DateTime updateDateTime)

        {
            // Disposing the scope without reaching Complete rolls back, so a DAOException from
            // AddCusipAlert or a failure in the history insert undoes both writes.
            using (var tx = new TransactionScope())
            {
                // The history entry records the fixed user "EMMA" and no UniqueId yet, while the
                // alert row itself is written with the caller's updateUser.
                Site2SiteHistory site2SiteHistory = new Site2SiteHistory()
                {
                    TableName = "ALERT",
                    DeleteFlag = false,
                    UpdateUser = "EMMA",
                    UpdateDateTime = updateDateTime,
                    Status = Site2SiteHistoryStatus.PENDING
                };

                string uniqueRowId;
                AddCusipAlert(userAccountId, cusip, updateUser, updateDateTime, out uniqueRowId);

                // The id only exists after the procedure has run, which is why the record is built
                // first and finished here, before it is inserted.
                site2SiteHistory.UniqueId = uniqueRowId;

                new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistory);

                tx.Complete();
            }
        }

        /// <summary>
        /// Writes the alert row and hands back the procedure's 32-character unique row id, which
        /// the caller needs to build the history entry.
        /// </summary>
        private void AddCusipAlert(
            string userAccountId,
            string cusip,
            string updateUser,
            DateTime updateDateTime,
            out string uniqueRowId)
        {
            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_add_alert_for_user_with_abs";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                    cmd.AddParameter("p_cusip", ODT.Varchar2, cusip);
                    cmd.AddParameter("p_update_user", ODT.Varchar2, updateUser);
                    cmd.AddParameter("p_update_date_time", ODT.Date, updateDateTime);
                    //output parameters
                    var uniqueRowIdParam = cmd.AddOutputParameter("p_unique_row_id", ODT.Varchar2, 32);
                    // Callers depend on this status output to detect failure, because the
                    // procedure reports errors through it rather than by raising them.
                    var dbResultParam = cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    cmd.ExecuteNonQuery();
                    decimal? dbResult = dbResultParam.AsDecimal();
                    // Throws for any nonzero status and also for null, since a null decimal?
                    // compares unequal to 0. For example, 0 passes, while -1 or null throws with
                    // the account and cusip in the message.
                    if (dbResult != 0 || dbResult == null)
                    {
                        throw new DAOException(
                            string.Format("AddCusipAlert failed.  Oracle error code is {0}. userAccountId: {1} Cusip: {2}",
                            dbResult,
                            userAccountId,
                            cusip));
                    }

                    // The out value is assigned only after the status check, so a failed insert
                    // never yields an id; the exception path leaves it unassigned.
                    uniqueRowId = uniqueRowIdParam.AsString();

                }
            }
        }

        /// <summary>
        /// Removes an alert and writes one deletion history entry for each row the procedure
        /// reports as removed, all in one transaction.
        /// </summary>
        public void RemoveCusipAlert_Transactional(string userAccountId, string cusip)
        {
            using (var tx = new TransactionScope())
            {
                // An empty id list writes no history, but the scope still completes, so the delete
                // itself is kept.
                IEnumerable<string> uniqueIdList = RemoveCusipAlert(userAccountId, cusip);

                foreach (var uniqueId in uniqueIdList)
                {
                    // Each entry is stamped with its own DateTime.Now, so entries from a single
                    // removal can differ by a few ticks.
                    Site2SiteHistory site2SiteHistory = new Site2SiteHistory()
                    {
                        TableName = "ALERT",
                        DeleteFlag = true,
                        UpdateUser = "EMMA",
                        UpdateDateTime = DateTime.Now,
                        Status = Site2SiteHistoryStatus.PENDING,
                        UniqueId = uniqueId
                    };

                    new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistory);
                }

                tx.Complete();
            }
        }

        /// <summary>
        /// Takes the removed ids only from the p_unique_id_list cursor's unique_row_id column;
        /// p_db_result is bound but not checked, so failure shows up only as an exception or as an
        /// empty list.
        /// </summary>
        private IEnumerable<string> RemoveCusipAlert(string userAccountId, string cusip)
        {
            var uniqueIdList = new List<string>();
            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {

                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_delete_alert_for_user";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                    cmd.AddParameter("p_cusip", ODT.Varchar2, cusip);
                    cmd.AddOutputParameter("p_unique_id_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    conn.Open();
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // DBNull.ToString() gives an empty string, so a null id would be added
                            // as "".
                            uniqueIdList.Add(rdr["unique_row_id"].ToString());
                        }
                    }
                    return uniqueIdList;
                }
            }
        }

        /// <summary>
        /// Returns every deactivate_reason_desc in cursor order; an empty cursor gives an empty
        /// list, and the status output is not inspected.
        /// </summary>
        public List<string> GetDeactivateReasons()
        {
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_myemma.sp_get_deactivate_reasons";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    //output parameters
                    cmd.AddOutputParameter("p_data", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    List<string> listReasons = new List<string>();
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            listReasons.Add(rdr["deactivate_reason_desc"].ToString());
                        }
                    }
                    return listReasons;
                }
            }
        }

        /// <summary>
        /// Inserts one saved search row and returns its id through uniqueRowId; it writes no
        /// history itself, and InsertSavedSearch_Transactional adds the history around it.
        /// </summary>
        public void InsertSavedSearch(SavedSearch savedSearch, out string uniqueRowId)
        {
            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    //input parameters
                    cmd.CommandText = "pkg_myemma.sp_insert_saved_search";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, savedSearch.AccountId);
                    cmd.AddParameter("p_saved_search_name", ODT.Varchar2, savedSearch.SearchName);
                    cmd.AddParameter("p_saved_search_text", ODT.Varchar2, savedSearch.Criteria);
                    // CreateDate and UpdateDate are passed separately, so the created date can
                    // differ from the update stamp.
                    cmd.AddParameter("p_created_date", ODT.Date, savedSearch.CreateDate);
                    cmd.AddParameter("p_update_user", ODT.Varchar2, savedSearch.UpdateUser);
                    cmd.AddParameter("p_update_date_time", ODT.Date, savedSearch.UpdateDate);

                    //output parameters
                    var uniqueRowIdParam = cmd.AddOutputParameter("p_unique_row_id", ODT.Varchar2, 32);
                    var dbResultParam = cmd.AddOutputParameter("p_db_result", ODT.Decimal);

                    cmd.ExecuteNonQuery();
                    var dbResult = dbResultParam.AsDecimal();
                    // Same rule as the other writers: a nonzero or null status fails. The message
                    // is logged to the "Exception" logger before the throw, so it is recorded even
                    // if a caller swallows the exception.
                    if (dbResult != 0 || dbResult == null)
                    {
                        var message = "EmmaAccountDAO.InsertSavedSearch error db code =  " + dbResult;
                        LogManager.GetLogger("Exception").Error(message);
                        throw new DAOException(message);
                    }
                    uniqueRowId = uniqueRowIdParam.AsString();
                }
            }
        }

        /// <summary>
        /// Returns 0 when the name already exists and overwrite is false, 2 when the account is at
        /// or over maxSavedSearchCount and the name is new, and 1 after a successful save. The two
        /// checks run before the transaction opens.
        /// </summary>
        public int InsertSavedSearch_Transactional(SavedSearch savedSearch, bool overwrite, int maxSavedSearchCount)
        {
            // A search counts as existing when GetSavedSearch returns any non-null text, including
            // an empty string read from a null column.
            bool savedSearchExists = GetSavedSearch(savedSearch.AccountId, savedSearch.SearchName) != null;
            // if saved search already exists, and overwrite flag is false, return 0
            if (savedSearchExists && !overwrite)
            {
                return 0;
            }

            // The count is only fetched once the existence check has allowed the save to go on.
            int savedSearchCount = GetSavedSearchCount(savedSearch.AccountId);

            // Replacing an existing search doesn't raise the total, so the limit only stops new
            // names. For example, with a limit of 10 and 10 stored, a new name returns 2, but
            // overwriting an existing name continues.
            if (savedSearchCount >= maxSavedSearchCount && !savedSearchExists)
            {
                return 2;
            }

            //save SAVE_SEARCH to History
            using (var tx = new TransactionScope())
            {
                // An overwrite is done as a delete followed by an insert, and each step gets its
                // own history entry inside the same scope.
                if (savedSearchExists)
                {
                    // The delete is stamped one millisecond before UpdateDate (10:00:00.500
                    // becomes 10:00:00.499), so its history entry orders strictly before the
                    // insert entry, which carries UpdateDate.
                    var tempDate = savedSearch.UpdateDate.AddMilliseconds(-1);
                    Site2SiteHistory site2SiteHistorySavedSearch = new Site2SiteHistory()
                    {
                        TableName = "SAVED_SEARCH",
                        DeleteFlag = false,
                        UpdateUser = savedSearch.UpdateUser,
                        UpdateDateTime = tempDate,
                        Status = Site2SiteHistoryStatus.PENDING
                    };

                    // delete entry in SAVED_SEARCH table that already exists
                    string uniqueRowId5;
                    // If this delete fails, the DAOException leaves the scope uncompleted and
                    // nothing is saved.
                    DeleteSavedSearch(savedSearch.AccountId, savedSearch.SearchName, tempDate, out uniqueRowId5);

                    site2SiteHistorySavedSearch.UniqueId = uniqueRowId5;

                    new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistorySavedSearch);
                }

                // Add entry to SAVED_SEARCH table
                Site2SiteHistory site2SiteHistorySavedSearch2 = new Site2SiteHistory()
                {
                    TableName = "SAVED_SEARCH",
                    DeleteFlag = false,
                    UpdateUser = savedSearch.UpdateUser,
                    UpdateDateTime = savedSearch.UpdateDate,
                    Status = Site2SiteHistoryStatus.PENDING
                };

                string uniqueRowId2;
                // Inserts the new or replacement row; its returned id keys the second history
                // entry.
                InsertSavedSearch(savedSearch, out uniqueRowId2);
                site2SiteHistorySavedSearch2.UniqueId = uniqueRowId2;

                new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistorySavedSearch2);

                // Complete runs before the return, and leaving the using block then disposes the
                // scope, which commits the deletes, inserts and history entries together.
                tx.Complete();
                return 1;
            }
        }

        /// <summary>
        /// One procedure call creates both the saved search row and its export row and returns both
        /// 32-character ids. p_created_date takes the export's ExportDate, and p_row_count takes
        /// RowCount.
        /// </summary>
        public void InsertSavedSearchExport(SearchExport export, out string searchId, out string searchExportId)
        {
            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    //input parameters
                    cmd.CommandText = "pkg_myemma.sp_insert_search_export";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, export.AccountId);
                    cmd.AddParameter("p_saved_search_name", ODT.Varchar2, export.SearchName);
                    cmd.AddParameter("p_saved_search_text", ODT.Varchar2, export.Criteria);
                    cmd.AddParameter("p_created_date", ODT.Date, export.ExportDate);
                    cmd.AddParameter("p_update_user", ODT.Varchar2, export.UpdateUser);
                    cmd.AddParameter("p_update_date_time", ODT.Date, export.UpdateDate);
                    cmd.AddParameter("p_row_count", ODT.Decimal, export.RowCount);

                    //output parameters
                    var dbResultParam = cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    var searchUniqueRowIdParam = cmd.AddOutputParameter("p_search_unique_row_id", ODT.Varchar2, 32);
                    var exportUniqueRowIdParam = cmd.AddOutputParameter("p_export_unique_row_id", ODT.Varchar2, 32);

                    cmd.ExecuteNonQuery();
                    var dbResult = dbResultParam.AsDecimal();
                    // A nonzero or null status is logged and thrown before the out ids are read,
                    // so the caller gets no ids on failure.
                    if (dbResult != 0 || dbResult == null)
                    {
                        string message = string.Format("Error in EmmaAccountDAO.InsertEmmaAccountExport error db code = {0}", dbResult);
                        LogManager.GetLogger("Exception").Error(message);
                        throw new DAOException(message);
                    }

                    // Transfering the out values into out parameters
                    searchId = searchUniqueRowIdParam.AsString();
                    // Both out values are assigned only on success; the exception path leaves them
                    // unset.
                    searchExportId = exportUniqueRowIdParam.AsString();
                }
            }
        }

        /// <summary>
        /// Saves an export with its search, export and per-cusip rows and their history entries in
        /// one transaction, returning 1 when the transaction completes.
        /// </summary>
        public int InsertSavedSearchExport_Transactional(SearchExport export)
        {
            // verify distinctness of cusips
            if (export.UniqueCusips.Count != export.UniqueCusips.Select(s => s).Distinct().Count())
            {
                // This runs before any database work. For example, cusips A, B, A give a count of
                // 3 but only 2 distinct values, so the call throws FormatException.
                throw new FormatException("export.UniqueCusips must contain only distinct values");
            }

            using (var tx = new TransactionScope())
            {
                string searchId;
                string searchExportId;
                // Creates the search and export rows first; every later step needs one of the two
                // ids returned here.
                InsertSavedSearchExport(export, out searchId, out searchExportId);
                // ExportId has to be set before SaveExportedCusips, because that method reads it
                // to link every cusip row to this export.
                export.ExportId = searchExportId;

                // The two history entries reuse the export's UpdateUser and UpdateDate, so they
                // carry the same stamp as the cusip entries.
                SaveSearchHistory(export, searchId);

                SaveSearchExportHistory(export, searchExportId);

                // Any failure in the batched cusip inserts leaves the scope uncompleted and rolls
                // back the search and export rows too.
                SaveExportedCusips(export);

                tx.Complete();
                return 1;
            }
        }

        /// <summary>
        /// Writes the export's cusips in groups and records one history entry for each cusip row
        /// the procedure reports created.
        /// </summary>
        private void SaveExportedCusips(SearchExport export)
        {
            // Groups come from Partition(100), so each procedure call handles one group rather
            // than the whole list.
            var cusipLists = export.UniqueCusips.Partition(100);

            //insert each batch into SEARCH_EXPORT_CUSIP
            foreach (var cusipList in cusipLists)
            {
                List<string> uniqueRowIds;
                // Each group goes to the procedure as a single pipe-joined string; for example,
                // cusips A, B and C become "A|B|C".
                InsertSavedSearchExportCusips(string.Join("|", cusipList), export.ExportId, export.UpdateDate, export.UpdateUser, out uniqueRowIds);

                foreach (var uniqueRowId in uniqueRowIds)
                {
                    // These entries set no DeleteFlag, so they keep the Site2SiteHistory default.
                    Site2SiteHistory site2SiteHistorySavedSearchExport = new Site2SiteHistory()
                    {
                        TableName = "SAVED_SEARCH_EXPORT_CUSIP",
                        UniqueId = uniqueRowId,
                        UpdateUser = export.UpdateUser,
                        UpdateDateTime = export.UpdateDate,
                        Status = Site2SiteHistoryStatus.PENDING
                    };
                    new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistorySavedSearchExport);
                }
            }
        }

        /// <summary>
        /// Records the export row under SAVED_SEARCH_EXPORT with the export's user and date; it
        /// needs the id from InsertSavedSearchExport.
        /// </summary>
        private static void SaveSearchExportHistory(SearchExport export, string searchExportId)
        {
            Site2SiteHistory site2SiteHistorySavedSearchExport = new Site2SiteHistory()
            {
                TableName = "SAVED_SEARCH_EXPORT",
                UpdateUser = export.UpdateUser,
                UpdateDateTime = export.UpdateDate,
                Status = Site2SiteHistoryStatus.PENDING,
                UniqueId = searchExportId
            };
            new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistorySavedSearchExport);
        }

        /// <summary>
        /// Records the saved search row created with the export under SAVED_SEARCH, stamped with
        /// the export's user and date.
        /// </summary>
        private static void SaveSearchHistory(SearchExport export, string searchId)
        {
            Site2SiteHistory site2SiteHistorySavedSearch = new Site2SiteHistory()
                {
                    TableName = "SAVED_SEARCH",
                    UpdateUser = export.UpdateUser,
                    UpdateDateTime = export.UpdateDate,
                    Status = Site2SiteHistoryStatus.PENDING,
                    UniqueId = searchId
                };

            new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistorySavedSearch);
        }

        /// <summary>
        /// Lists the cusip9 values that the procedure returns for this account and queryDate. The
        /// date is bound to p_export_month. Rows are kept in cursor order, and duplicates are kept
        /// if the cursor returns any.
        /// </summary>
        public List<string> GetPreviouslyExportedUniqueCusipList(string userId, DateTime queryDate)
        {
            List<string> result = new List<string>();

            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    //input parameters
                    cmd.CommandText = "pkg_myemma.sp_get_exported_cusips";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userId);
                    // Unlike the other dates in this class, this one is bound as ODT.DateTime
                    // rather than ODT.Date.
                    cmd.AddParameter("p_export_month", ODT.DateTime, queryDate);

                    //output parameters
                    cmd.AddOutputParameter("P_CUSIP_LIST", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            result.Add(rdr["cusip9"].ToString());
                        }
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Deletes one saved search by account and name and returns the removed row's id for
        /// history. It is used by DeleteSavedSearch_Transactional and by the overwrite path of
        /// InsertSavedSearch_Transactional.
        /// </summary>
        public void DeleteSavedSearch(string userAccountId, string searchName, DateTime deleteDateTime, out string uniqueRowId)
        {
            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    //input parameters
                    cmd.CommandText = "pkg_myemma.sp_delete_saved_search";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                    cmd.AddParameter("p_saved_search_name", ODT.Varchar2, searchName);
                    // The delete time is supplied by the caller; the overwrite path passes
                    // UpdateDate minus one millisecond.
                    cmd.AddParameter("p_delete_date_time", ODT.Date, deleteDateTime);

                    //output parameters
                    var uniqueRowIdParam = cmd.AddOutputParameter("p_unique_row_id", ODT.Varchar2, 32);
                    var dbResultParam = cmd.AddOutputParameter("p_db_result", ODT.Decimal);

                    cmd.ExecuteNonQuery();
                    var dbResult = dbResultParam.AsDecimal();
                    // As elsewhere, a nonzero or null status is logged and thrown, and uniqueRowId
                    // is left unassigned.
                    if (dbResult != 0 || dbResult == null)
                    {
                        var message = "Error in EmmaAccountDAO.DeleteSavedSearch error db code =  " + dbResult;
                        LogManager.GetLogger("Exception").Error(message);
                        throw new DAOException(message);
                    }

                    uniqueRowId = uniqueRowIdParam.AsString();
                }
            }
        }

        /// <summary>
        /// Deletes a saved search and records its history entry in one transaction, keyed by the id
        /// the delete returns.
        /// </summary>
        public void DeleteSavedSearch_Transactional(
            string userAccountId,
            string searchName,
            string updateUser,
            DateTime updateDateTime)
        {
            using (var tx = new TransactionScope())
            {
                // The entry carries DeleteFlag false, the same as the delete entry written on the
                // overwrite path.
                Site2SiteHistory site2SiteHistorySavedSearch = new Site2SiteHistory()
                {
                    TableName = "SAVED_SEARCH",
                    DeleteFlag = false,
                    UpdateUser = updateUser,
                    UpdateDateTime = updateDateTime,
                    Status = Site2SiteHistoryStatus.PENDING
                };

                string uniqueRowId;
                DeleteSavedSearch(userAccountId, searchName, updateDateTime, out uniqueRowId);

                site2SiteHistorySavedSearch.UniqueId = uniqueRowId;

                new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistorySavedSearch);

                tx.Complete();
            }
        }

        /// <summary>
        /// Returns the saved_search_text of the first row for this account and name, or null when
        /// the cursor is empty.
        /// </summary>
        public string GetSavedSearch(string userAccountId, string searchName)
        {
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_myemma.sp_get_saved_search_detail";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    //input parameters
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                    cmd.AddParameter("p_saved_search_name", ODT.Varchar2, searchName);

                    //output parameters
                    cmd.AddOutputParameter("p_saved_search_detail", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Returning inside the loop means at most one row is read, even if the
                            // cursor holds more.
                            return rdr["saved_search_text"].ToString();
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the account's saved_search_name values in cursor order, or an empty list when
        /// there are none; the status output is not checked.
        /// </summary>
        public List<string> GetSavedSearchList(string userAccountId)
        {
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_myemma.sp_get_saved_search_list";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    //input parameters
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);

                    //output parameters
                    cmd.AddOutputParameter("p_saved_search_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    using (var rdr = cmd.ExecuteReader())
                    {
                        var list = new List<string>();
                        while (rdr.Read())
                        {
                            list.Add(rdr["saved_search_name"].ToString());
                        }
                        return list;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the procedure's p_count for the account as an int.
        /// </summary>
        public int GetSavedSearchCount(string userAccountId)
        {
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_myemma.sp_get_saved_search_count";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    //input parameters
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);

                    //output parameters
                    var count = cmd.AddOutputParameter("p_count", ODT.Decimal);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                    cmd.ExecuteNonQuery();
                    // .Value throws InvalidOperationException if p_count comes back null, and the
                    // int cast drops any fraction, so 3.0 becomes 3.
                    return (int)count.AsDecimal().Value;
                }
            }
        }

        /// <summary>
        /// Inserts every cusip in one pipe-delimited batch for an export and returns the
        /// UNIQUE_ROW_ID of each created row from the cursor.
        /// </summary>
        public void InsertSavedSearchExportCusips(
            string delimittedCusipList,
            string exportId,
            DateTime updateDate,
            string updateUser,
            out List<string> uniqueRowIds)
        {
            // The out list is created before any database work, so it is always assigned, and it
            // stays empty when the cursor has no rows.
            uniqueRowIds = new List<string>();
            using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    //input parameters
                    cmd.CommandText = "pkg_myemma.sp_ins_search_export_cusips";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_unique_export_id", ODT.Varchar2, exportId);
                    cmd.AddParameter("p_cusip_list", ODT.Varchar2, delimittedCusipList);
                    cmd.AddParameter("p_update_date_time", ODT.Date, updateDate);
                    cmd.AddParameter("p_update_user", ODT.Varchar2, updateUser);

                    //output parameters
                    cmd.AddOutputParameter("P_CUSIP_UNIQUE_ID_LIST", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            uniqueRowIds.Add(rdr["UNIQUE_ROW_ID"].ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the account's email and role through the procedure and records a
        /// MYEMMA_USER_DETAIL history entry in the same transaction.
        /// </summary>
        public void UpdateUserProfile(string userAccountId, string email, string role)
        {
            using (var tx = new TransactionScope())
            {
                // One timestamp is shared by the merge and its history entry, so both carry the
                // same time.
                var updateDateTime = DateTime.Now;
                using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
                {
                    conn.Open();
                    using (System.Data.IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "pkg_myemma.sp_merge_alert_user_profile";
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        //input parameters
                        cmd.BindByName(true);
                        cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                        cmd.AddParameter("p_update_date_time", ODT.Date, updateDateTime);
                        cmd.AddParameter("p_email_address", ODT.Varchar2, email);
                        cmd.AddParameter("p_user_account_role", ODT.Varchar2, role);
                        //output parameters
                        var uniqueRowIdParam = cmd.AddOutputParameter("p_unique_row_id", ODT.Varchar2, 50);
                        cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                        cmd.ExecuteNonQuery();
                        // Reads the raw parameter Value instead of AsString; a DBNull value would
                        // give an empty id. The status output is not checked here.
                        var uniqueRowId = uniqueRowIdParam.Value.ToString();
                        Site2SiteHistory site2SiteHistory = new Site2SiteHistory()
                        {
                            TableName = "MYEMMA_USER_DETAIL",
                            UniqueId = uniqueRowId,
                            DeleteFlag = false,
                            UpdateUser = "EMMA",
                            UpdateDateTime = updateDateTime,
                            Status = Site2SiteHistoryStatus.PENDING
                        };

                        // The history insert runs while this connection is still open, inside the
                        // same scope, so both writes commit or roll back together.
                        new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistory);

                    }
                }
                tx.Complete();
            }
        }

        /// <summary>
        /// Deletes the account's profile through the procedure and records a DeleteFlag true
        /// history entry in the same transaction.
        /// </summary>
        public void DeleteUserProfile(string userAccountId)
        {
            using (var tx = new TransactionScope())
            {
                using (System.Data.IDbConnection conn = Database.Instance.WriteConnection)
                {
                    conn.Open();
                    using (System.Data.IDbCommand cmd = conn.CreateCommand())
                    {
                        cmd.BindByName(true);
                        cmd.CommandText = "pkg_myemma.sp_delete_alert_user_profile";
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;
                        cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);
                        var uniqueRowIdParam = cmd.AddOutputParameter("p_unique_row_id", ODT.Varchar2, 50);
                        cmd.AddOutputParameter("p_db_result", ODT.Decimal);
                        cmd.ExecuteNonQuery();

                        // The id is taken from the raw Value, as in UpdateUserProfile, and the
                        // status output is not read.
                        var uniqueRowId = uniqueRowIdParam.Value.ToString();
                        Site2SiteHistory site2SiteHistory = new Site2SiteHistory()
                        {
                            TableName = "MYEMMA_USER_DETAIL",
                            UniqueId = uniqueRowId,
                            DeleteFlag = true,
                            UpdateUser = "EMMA",
                            UpdateDateTime = DateTime.Now,
                            Status = Site2SiteHistoryStatus.PENDING
                        };

                        // This history entry is stamped with DateTime.Now at this point, not with
                        // a time shared with the delete call.
                        new Site2SiteCommonDAO().InsertSite2SiteHistory(site2SiteHistory);
                    }
                }
                tx.Complete();
            }
        }

        /// <summary>
        /// Returns true only when the procedure sets p_grouped_domain_ind to "Y" for the given
        /// email; any other value gives false.
        /// </summary>
        public bool IsDomainGrouped(string email)
        {
            bool isDomain;
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_myemma.sp_get_email_domain_details";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_email_address", ODT.Varchar2, email);

                    //output parameters
                    System.Data.Common.DbParameter domainFlag = cmd.AddOutputParameter("p_grouped_domain_ind", ODT.Varchar2, 2);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);

                    cmd.ExecuteNonQuery();
                    isDomain = domainFlag.AsString() == "Y";
                }
            }
            return isDomain;
        }

        /// <summary>
        /// Returns true only when the procedure, given the proposed email and role for
        /// userAccountId, sets p_lower_limit_ind to "Y".
        /// </summary>
        public bool IsMoveToLowerLimit(string newEmail, string role, string userAccountId)
        {
            bool isLower;
            using (System.Data.IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (System.Data.IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_myemma.sp_check_new_alert_cusip_limit";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    //input parameters
                    cmd.AddParameter("p_new_email_address", ODT.Varchar2, newEmail);
                    cmd.AddParameter("p_new_role", ODT.Varchar2, role);
                    cmd.AddParameter("p_user_account_id", ODT.Varchar2, userAccountId);

                    //output parameters
                    System.Data.Common.DbParameter lowerCusipLimitFlag = cmd.AddOutputParameter("p_lower_limit_ind", ODT.Varchar2, 2);
                    cmd.AddOutputParameter("p_db_result", ODT.Decimal);

                    cmd.ExecuteNonQuery();
                    // The flag output is sized for two characters, but only an exact "Y" counts as
                    // true.
                    isLower = lowerCusipLimitFlag.AsString() == "Y";
                }
            }
            return isLower;
        }
    }
}
