/*
 * Adds, deletes and lists a user account's issue alerts through stored procedures in pkg_alert.
 * Add and delete use the write connection and listing uses the read connection. Add and delete
 * check the procedure's p_db_result code before handing back the affected row's unique id through
 * their out parameter. The _Transactional variants need that id, so they call the plain method
 * first and then insert a Site2SiteHistory row for table ALERT_529 inside one TransactionScope.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;


using Emma.NonSubmissionCommon.Model;
using Emma.NonSubmissionCommon.DAO;
using System.Transactions;
using NorroRen.BusinessModel.Model;


namespace NorroRen.Business.DataAccess.DAO
{
    public class Alert529RegistrationDAO:IAlert529RegistrationDAO
    {
        private static readonly log4net.ILog exceptionLogger = log4net.LogManager.GetLogger("Exception");

        #region IAlert529RegistrationDAO members

        public void Add529PlanAlert(AlertRegistration alert, String updateUser, DateTime updateDateTime,
                                        out String uniqueRowId)
        {
            using (IDbConnection con = Database.Instance.WriteConnection)
            {
                con.Open();

                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_add_issue_alert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_user_account_id", ODT.NUMBER, alert.UserAccountId);
                    cmd.AddParameter("p_issue_id", ODT.NUMBER, alert.IssueId);
                    cmd.AddParameter("p_subscribe_date", ODT.DATE, alert.SubscribeDate);
                    cmd.AddParameter("p_update_user", ODT.NUMBER, updateUser);
                    cmd.AddParameter("p_update_date_time", ODT.DATE, updateDateTime);
                    var uniqueRowParam = cmd.AddOutputParameter("p_new_unique_row_id", ODT.NUMBER, 32);
                    var resultParam = cmd.AddOutputParameter("p_db_result", ODT.INTEGER);

                    cmd.ExecuteNonQuery();

                    var result = resultParam.AsDecimal();

                    // Success means a non-null code of exactly 0. A code of 1 throws with the
                    // message ending in 1. A null code also throws, and its message ends with
                    // nothing after the equals sign, because a null nullable concatenates as empty
                    // text.
                    if (result.GetValueOrDefault() != 0 || result == null)
                    {
                        var errorMessage = "Error in Alert529RegistrationDAO.Add529PlanAlert. Error db code =  " + result;
                        exceptionLogger.Error(errorMessage);

                        throw new DAOException(errorMessage);
                    }

                    // The id is read only after the code check, so no id is returned from a call
                    // the procedure reported as failed.
                    uniqueRowId = uniqueRowParam.AsString();
                }
            }
        }
        
        public void Add529PlanAlert_Transactional(AlertRegistration alert, string updateUser, DateTime updateDateTime)
        {
            // If Add529PlanAlert or the history insert throws, Complete is never reached, and
            // disposing the scope then rolls back whatever enlisted in it, so the alert change and
            // its history entry are meant to succeed or fail together.
            using (TransactionScope scope = new TransactionScope())
            {
                string uniqueRowId;
                Add529PlanAlert(alert, updateUser, updateDateTime, out uniqueRowId);

                // DeleteFlag false marks this history row as recording an addition; the delete
                // path writes the same Inserted status with DeleteFlag true.
                Site2SiteHistory history = new Site2SiteHistory
                {
                    UniqueId = uniqueRowId,
                    TableName = "ALERT_529",
                    DeleteFlag = false,
                    Status = Site2SiteHistoryStatus.Inserted,
                    UpdateDateTime = updateDateTime,
                    UpdateUser = updateUser
                };

                ISite2SiteCommonDAO SiteDao = new Site2SiteCommonDAO();
                SiteDao.InsertSite2SiteHistory(history);

                scope.Complete();
            }
        }

        public void Delete529PlanAlert(string userAccountId, string issueId, out String uniqueRowId)
        {
            using (IDbConnection con = Database.Instance.WriteConnection)
            {
                con.Open();

                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_delete_issue_alert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_user_account_id", ODT.NUMBER, userAccountId);
                    cmd.AddParameter("p_issue_id", ODT.NUMBER, issueId);
                    var uniqueRowParam = cmd.AddOutputParameter("p_unique_row_id", ODT.NUMBER, 32);
                    var resultParam = cmd.AddOutputParameter("p_db_result", ODT.INTEGER);

                    cmd.ExecuteNonQuery();

                    var result = resultParam.AsDecimal();

                    // This uses the same rule as the add path: anything other than a non-null 0 is
                    // logged and thrown before the out id is assigned.
                    if (result.GetValueOrDefault() != 0 || result == null)
                    {
                        var errorMessage = "Error in Alert529RegistrationDAO.Delete529PlanAlert. Error db code =  " + result;
                        exceptionLogger.Error(errorMessage);

                        throw new DAOException(errorMessage);
                    }

                    uniqueRowId = uniqueRowParam.AsString();
                }
            }
        }

        public void Delete529PlanAlert_Transactional(string userAccountId, string issueId, string updateUser, DateTime updateDateTime)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                string uniqueRowId;
                Delete529PlanAlert(userAccountId, issueId, out uniqueRowId);

                // Status stays Inserted because a new history row is being written; DeleteFlag
                // true is what records that the alert itself was removed.
                Site2SiteHistory history = new Site2SiteHistory
                {
                    UniqueId = uniqueRowId,
                    TableName = "ALERT_529",
                    DeleteFlag = true,
                    Status = Site2SiteHistoryStatus.Inserted,
                    UpdateDateTime = updateDateTime,
                    UpdateUser = updateUser
                };

                ISite2SiteCommonDAO SiteDao = new Site2SiteCommonDAO();
                SiteDao.InsertSite2SiteHistory(history);

                scope.Complete();
            }
        }


        /// <summary>
        /// Rows come from the p_alert_list cursor. Each row becomes an AlertRegistration with only
        /// IssueId, State and PlanDesc set, so UserAccountId and SubscribeDate stay unset. A cursor
        /// with no rows gives an empty list.
        /// </summary>
        public List<AlertRegistration> Get529PlanAlerts(String userAccountId)
        {
            using (IDbConnection con = Database.Instance.ReadConnection)
            {
                con.Open();
                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_get_issue_alerts";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_user_account_id", ODT.NUMBER, userAccountId);

                    cmd.AddOutputParameter("p_alert_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.INTEGER);

                    using (var recordSet = cmd.ExecuteReader())
                    {
                        List<AlertRegistration> list = new List<AlertRegistration>();
                        while (recordSet.Read())
                        {
                            AlertRegistration alert = new AlertRegistration();
                            // The as String cast turns a DBNull or non-string column into null
                            // instead of throwing.
                            alert.IssueId = recordSet["issue_id"] as String;
                            alert.State = recordSet["state"] as String;
                            alert.PlanDesc = recordSet["plan_name"] as String;

                            list.Add(alert);
                        }
                        return list;
                    }
                }
            }
        }
        #endregion

    }
}
