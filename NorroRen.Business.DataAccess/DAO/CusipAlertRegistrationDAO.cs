using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;
using Emma.NonSubmissionCommon.Model;
using Emma.NonSubmissionCommon.DAO;
using System.Transactions;
using NorroRen.BusinessModel.Model.Alerts;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Data access for investors' CUSIP alert subscriptions, run through the pkg_alert stored
    /// procedures. Every write that succeeds also produces Site2SiteHistory records, so that a
    /// second site can replicate the changed ALERT rows.
    /// </summary>
    public class CusipAlertRegistrationDAO : ICusipAlertRegistrationDAO
    {
        internal static int AddCusipAlert(AlertRegistration alertRegistration, string siteDataPrefix, Site2SiteHistory history)
        {
            int returnCode;

            CusipValidator cusipValidator = new CusipValidator(alertRegistration.Cusip9, false, true);
            String cusip = cusipValidator.GetValidCusip();

            if (String.IsNullOrEmpty(cusip))
            {
                throw new Exception(String.Format("Not a Valid Cusip9({0}) in AddCusipAlert", alertRegistration.Cusip9));
            }

            // verify alertRegistration.UserAccountId is not empty
            if (String.IsNullOrEmpty(alertRegistration.UserAccountId))
            {
                throw new ArgumentException("alertRegistration.UserAccountId");
            }

            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_add_cusip_alert";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_site_id", ODT.VarChar, siteDataPrefix);
                    dbCmd.AddParameter("p_cusip", ODT.VarChar, cusip);
                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, alertRegistration.UserAccountId);
                    dbCmd.AddParameter("p_subscribe_date", ODT.TimeStamp, alertRegistration.SubscribeDate);
                    dbCmd.AddParameter("p_alert_group_id", ODT.VarChar, alertRegistration.GroupId);
                    dbCmd.AddParameter("p_alert_group_name", ODT.VarChar, alertRegistration.GroupName);

                    //For Primary Market for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_pm_document_flag", ODT.VarChar, (alertRegistration.PMDocAlertFlag ? "Y" : "N"));
                    //For Continuing Disclosure events for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_event_flag", ODT.VarChar, (alertRegistration.CDEventDocAlertFlag ? "Y" : "N"));
                    //For Continuing Disclosure Financial Information for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_financial_flag", ODT.VarChar, (alertRegistration.CDFinancialDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure Asset Backed Securities Information for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    //CD_ABS_FLAG is a NULLABLE field, so we want the SQL string to be set to Null if it is not true (See bug 368747)
                    if(alertRegistration.CDABSDocAlertFlag != null)
                         dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, (alertRegistration.CDABSDocAlertFlag.Value ? "Y" : "N"));
                    else
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, System.DBNull.Value);

                    //For Continuing Disclosure Undisclosed Events for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_undisclosed_flag", ODT.VarChar, (alertRegistration.CDUndisclosedDocAlertFlag ? "Y" : "N"));

                    //For "Instant Notification of Secondary Market Filings" for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_av_document_flag", ODT.VarChar, (alertRegistration.ShortDocAlertFlag ? "Y" : "N"));

                    //For Trade Event for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_trade_event_flag", ODT.VarChar, (alertRegistration.TradeAlertFlag ? "Y" : "N"));

                    dbCmd.AddParameter("p_update_user", ODT.VarChar, history.UpdateUser);
                    dbCmd.AddParameter("p_update_date_time", ODT.TimeStamp, history.UpdateDateTime);

                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);
                    DbParameter po_uniqueId = dbCmd.AddOutputParameter("p_new_unique_row_id", ODT.VarChar, 32);
                    DbParameter po_groupId = dbCmd.AddOutputParameter("p_new_group_id", ODT.VarChar, 32);

                    dbCmd.ExecuteNonQuery();

                    returnCode = (int)dbParam_result.AsDecimal().Value;

                    // Both 0 and -1 count as success here, so no exception is thrown for -1. The
                    // caller queues replication history only for 0, so a -1 result skips the
                    // replica.
                    if (returnCode != 0 && returnCode != -1)
                    {
                        throw new DAOException("AddCusipAlert failed.  Oracle error code is " + returnCode + ".");
                    }
                    else
                    {
                        // The procedure hands back the new row id and group id. The history row id
                        // and the registration's GroupId are overwritten with those values, so
                        // callers see the group id the database assigned.
                        history.UniqueId = po_uniqueId.AsString();
                        alertRegistration.GroupId = po_groupId.AsString();
                    }
                }
            }
            return returnCode;
        }

        public virtual void AddCusipAlert_Transactional(AlertRegistration alertRegistration)
        {
            // The alert write and the history insert share one ambient transaction. An exception
            // before Complete rolls both back, so the replication queue never records a change
            // that did not commit.
            using (TransactionScope tran = new TransactionScope())
            {
                string siteDataPrefix = Configuration.Instance.Properties["SiteDataPrefix"];

                Site2SiteHistory history = new Site2SiteHistory
                {
                    TableName = "ALERT",
                    DeleteFlag = false,
                    UpdateUser = "EMMA",
                    UpdateDateTime = System.DateTime.Now,
                    Status = Site2SiteHistoryStatus.Queued
                };

                // A -1 result is not an error, but it queues no history. The transaction still
                // completes and commits whatever the procedure did.
                if (AddCusipAlert(alertRegistration, siteDataPrefix, history) == 0)
                {
                    // send to site2sitehistory queue only if no error
                    Site2SiteCommonDAO b2bCommonDAO = new Site2SiteCommonDAO();
                    b2bCommonDAO.InsertSite2SiteHistory(history);
                }

                tran.Complete();
            }
        }

        public virtual void AddCusipAlertWithSubtype_Transactional(AlertRegistration alertRegistration)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                string siteDataPrefix = Configuration.Instance.Properties["SiteDataPrefix"];
                System.DateTime updateDate = DateTime.Now;

                // The history returned here is inserted without checking a result code. Any
                // failure has already surfaced as a DAOException thrown inside the call.
                Site2SiteHistory history = AddCusipAlertWithSubType(alertRegistration, siteDataPrefix, "EMMA", updateDate);

                // send to site2sitehistory queue only if no error
                Site2SiteCommonDAO b2bCommonDAO = new Site2SiteCommonDAO();
                b2bCommonDAO.InsertSite2SiteHistory(history);

                tran.Complete();
            }
        }

        // adds to Cusip and subtype alert tables
        internal static Site2SiteHistory AddCusipAlertWithSubType(AlertRegistration alertRegistration, string siteDataPrefix, String updateUser, System.DateTime updateDate)
        {
            // Parent backup history unique id
            string unique_row_id = null;
            int returnCode = 0;
            // If the cursor returns no rows, this empty history, with no table name or unique id,
            // is what gets returned. The caller inserts it anyway.
            Site2SiteHistory history = new Site2SiteHistory();

            // verify the format of the cusip
            CusipValidator cusipValidator = new CusipValidator(alertRegistration.Cusip9, false, true);
            String cusip = cusipValidator.GetValidCusip();

            if (String.IsNullOrEmpty(cusip))
            {
                throw new Exception(String.Format("Not a Valid Cusip9({0}) in AddCusipAlertWithSubType", alertRegistration.Cusip9));
            }

            // verify alertRegistration.UserAccountId is not empty
            if (String.IsNullOrEmpty(alertRegistration.UserAccountId))
            {
                throw new ArgumentException("alertRegistration.UserAccountId");
            }

            // need to build comma delimited list here
            string _commaSeparatedList = (String.Join(",", alertRegistration.SubscribedEventSubcategories) + "," + String.Join(",", alertRegistration.SubscribedFinSubcategories) + "," + String.Join(",", alertRegistration.SubscribedABSSubcategories)).Replace(",,", ",");

            // trim leading or trailing commas
            string _cleanlyTrimmedList = _commaSeparatedList.TrimStart(new char[] {','});
            // If the leading lists are empty the string starts with commas. For example, [], []
            // and [5] give ",,5", then ",5" after the Replace, then "5" after trimming. If all
            // three lists are empty the result is an empty string.
            string subList = _cleanlyTrimmedList.TrimEnd(new char[] { ',' });

            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_add_cusip_alert_v2";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_site_id", ODT.VarChar, siteDataPrefix);
                    dbCmd.AddParameter("p_cusip", ODT.VarChar, cusip);
                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, alertRegistration.UserAccountId);
                    dbCmd.AddParameter("p_subscribe_date", ODT.TimeStamp, alertRegistration.SubscribeDate);
                    dbCmd.AddParameter("p_alert_group_id", ODT.VarChar, alertRegistration.GroupId);
                    dbCmd.AddParameter("p_alert_group_name", ODT.VarChar, alertRegistration.GroupName);
                    dbCmd.AddParameter("p_pm_document_flag", ODT.VarChar, (alertRegistration.PMDocAlertFlag ? "Y" : "N"));
                    dbCmd.AddParameter("p_cd_event_flag", ODT.VarChar, (alertRegistration.CDEventDocAlertFlag ? "Y" : "N"));
                    dbCmd.AddParameter("p_cd_financial_flag", ODT.VarChar, (alertRegistration.CDFinancialDocAlertFlag ? "Y" : "N"));

                    if (alertRegistration.CDABSDocAlertFlag != null)
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, (alertRegistration.CDABSDocAlertFlag.Value ? "Y" : "N"));
                    else
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, System.DBNull.Value);

                    dbCmd.AddParameter("p_disclosure_subtype_str", ODT.VarChar, subList);

                    dbCmd.AddParameter("p_cd_undisclosed_flag", ODT.VarChar, (alertRegistration.CDUndisclosedDocAlertFlag ? "Y" : "N"));
                    dbCmd.AddParameter("p_av_document_flag", ODT.VarChar, (alertRegistration.ShortDocAlertFlag ? "Y" : "N"));
                    dbCmd.AddParameter("p_trade_event_flag", ODT.VarChar, (alertRegistration.TradeAlertFlag ? "Y" : "N"));

                    // add new RTQ field  8/11/2015
                    if (alertRegistration.CDBLDocAlertFlag != null)
                        dbCmd.AddParameter("p_cd_bankloan_flag", ODT.VarChar, (alertRegistration.CDBLDocAlertFlag.Value ? "Y" : "N"));
                    else
                        dbCmd.AddParameter("p_cd_bankloan_flag", ODT.VarChar, System.DBNull.Value);

                    dbCmd.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    dbCmd.AddParameter("p_update_date_time", ODT.TimeStamp, updateDate);

                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);
                    DbParameter po_groupId = dbCmd.AddOutputParameter("p_new_group_id", ODT.VarChar, 32);

                    DbParameter dbParam_uniqueId = dbCmd.AddOutputParameter("p_unique_row_list", ODT.Cursor);

                    using (IDataReader rdr = dbCmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // Each row replaces the previous history object, so only the last row
                            // of the cursor survives and is returned.
                            unique_row_id = rdr["unique_row_id"].ToString();

                            // create the history object
                            history = new Site2SiteHistory
                            {
                                TableName = "ALERT",
                                UpdateDateTime = updateDate,
                                UpdateUser = updateUser,
                                Status = Site2SiteHistoryStatus.Queued,
                                DeleteFlag = false,
                                UniqueId = unique_row_id
                            };
                        }
                    }

                    // The output parameter is read only after the cursor reader has been consumed
                    // and disposed.
                    decimal? output = dbParam_result.AsDecimal();

                    if (output != null)
                    {
                        // returnCode starts at 0, so a null result is treated as success.
                        returnCode = (int)output;
                    }

                    if (returnCode != 0 && returnCode != -1)
                    {
                        throw new DAOException("AddCusipAlertWithSubType failed.  Oracle error code is " + returnCode + ".");
                    }
                    else
                    {
                        alertRegistration.GroupId = po_groupId.AsString();
                    }

                }
            }
            return history;
        }

        /// <summary>
        /// Inserts a collection of bankup data for processing by another site
        /// </summary>
        /// <param name="historyList"></param>
        public void InsertSite2SiteHistoryList(List<Site2SiteHistory> historyList)
        {
            // An empty list does nothing and opens no connection.
            if (historyList.Count > 0)
            {
                using (IDbConnection dbConn = Database.Instance.WriteConnection)
                {
                    dbConn.Open();

                    using (IDbCommand dbCmd = dbConn.CreateCommand())
                    {
                        dbCmd.CommandText = "pkg_site2site.sp_insert_site2site_history";
                        dbCmd.CommandType = CommandType.StoredProcedure;

                        dbCmd.BindByName(true);

                        // to improve the speed, reuse the paramaters and prepared dbcommand, instead of creating new one every time
                        // need to create it from 1st history object
                        Site2SiteHistory firstHistory = historyList[0];
                        dbCmd.AddParameter("p_table_name", ODT.VarChar, firstHistory.TableName);
                        dbCmd.AddParameter("p_unique_row_id", ODT.VarChar, firstHistory.UniqueId);
                        dbCmd.AddParameter("p_physical_delete_flag", ODT.VarChar, (firstHistory.DeleteFlag ? "Y" : "N"));
                        // The status is sent as its enum member name, for example "Queued", not as
                        // its numeric value.
                        dbCmd.AddParameter("p_record_status", ODT.VarChar, Enum.GetName(typeof(Site2SiteHistoryStatus), firstHistory.Status));
                        dbCmd.AddParameter("p_update_user", ODT.VarChar, firstHistory.UpdateUser);
                        dbCmd.AddParameter("p_update_date_time", ODT.TimeStamp, firstHistory.UpdateDateTime);
                        DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);


                        foreach (Site2SiteHistory history in historyList)
                        {
                            // In 1st loop iteration, set the param values from the 1st member of the List,
                            // In 2nd nad rest of loop iterations, only continue the process with new unique Id
                            ((IDbDataParameter)dbCmd.Parameters["p_unique_row_id"]).Value = history.UniqueId;
                            dbCmd.ExecuteNonQuery();

                            decimal? output = dbParam_result.AsDecimal();

                            // 0 = success
                            if (output != 0 || output == null)
                            {
                                // A failure partway through leaves earlier rows inserted on this
                                // connection. Rolling them back relies on the enclosing
                                // TransactionScope.
                                throw new DAOException("CusipAlertRegistrationDAO.InsertSite2SiteHistoryList failed.  Oracle error code is " + output + ".");
                            }
                        }
                    }
                }
            }
        }

        public virtual void UpdateIndividualAlertFlags_Transactional(AlertRegistration alertRegistration)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                System.DateTime updateDate = DateTime.Now;
                Site2SiteHistory history = UpdateIndividualAlertData(alertRegistration, "EMMA", updateDate);

                // send to site2sitehistory queue only if no error
                Site2SiteCommonDAO b2bCommonDAO = new Site2SiteCommonDAO();
                b2bCommonDAO.InsertSite2SiteHistory(history);

                tran.Complete();
            }
        }

        public virtual void UpdateIndividualAlertFlagsSubtype_Transactional(AlertRegistration alertRegistration)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                System.DateTime updateDate = DateTime.Now;

                // Receives the parent alert row id from the procedure's p_unique_row_id output.
                String uniqueIdParent = "";
                Site2SiteHistory history = new Site2SiteHistory
                {
                    TableName = "ALERT",
                    DeleteFlag = false,
                    UpdateUser = "EMMA",
                    UpdateDateTime = updateDate,
                    Status = Site2SiteHistoryStatus.Queued
                };

                // Must return 0 or throw, because any other result raises a DAOException inside
                // the call. The check below therefore always passes when it is reached.
                int baseTransactionResult = UpdateIndividualAlertDataWithSubtype(alertRegistration, "EMMA", updateDate, out uniqueIdParent);

                if (baseTransactionResult == 0)
                {
                    history.UniqueId = uniqueIdParent;

                    // send to site2sitehistory queue only if no error
                    Site2SiteCommonDAO b2bCommonDAO = new Site2SiteCommonDAO();
                    b2bCommonDAO.InsertSite2SiteHistory(history);
                }

                tran.Complete();
            }
        }

        // updates main alert table and foreign key dependent subtype alert table
        internal int UpdateIndividualAlertDataWithSubtype(AlertRegistration alertRegistration, string updateUser, System.DateTime updateDate, out String historyUniqueIdParent)
        {
            // verify alertRegistration.UserAccountId is not empty
            if (String.IsNullOrEmpty(alertRegistration.UserAccountId))
            {
                throw new ArgumentException("alertRegistration.UserAccountId");
            }

            // need to build comma delimited list here
            string _commaSeparatedList = (String.Join(",", alertRegistration.SubscribedEventSubcategories) + "," + String.Join(",", alertRegistration.SubscribedFinSubcategories) + "," + String.Join(",", alertRegistration.SubscribedABSSubcategories)).Replace(",,", ",");

            // trim leading or trailing commas
            string _cleanlyTrimmedList = _commaSeparatedList.TrimStart(new char[] { ',' });
            // Uses the same join and trim as the add path. For example, [4], [] and [] give "4,,",
            // then "4,", then "4".
            string subList = _cleanlyTrimmedList.TrimEnd(new char[] { ',' });

            decimal? result = null;
            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_update_ind_cusip_alert_v2";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    // The CUSIP goes to the procedure exactly as given. Unlike the add paths,
                    // there is no CusipValidator step here.
                    dbCmd.AddParameter("p_cusip", ODT.VarChar, alertRegistration.Cusip9);
                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, alertRegistration.UserAccountId);

                    //For Primary Market for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_pm_document_flag", ODT.VarChar, (alertRegistration.PMDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure events for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_event_flag", ODT.VarChar, (alertRegistration.CDEventDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure Financial Information for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_financial_flag", ODT.VarChar, (alertRegistration.CDFinancialDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure Asset Backed Securities Information for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    //CD_ABS_FLAG is a NULLABLE field, so we want the SQL string to be set to Null if it is not true (See bug 368747)
                    if (alertRegistration.CDABSDocAlertFlag != null)
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, (alertRegistration.CDABSDocAlertFlag.Value ? "Y" : "N"));
                    else
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, System.DBNull.Value);
                    
                    // add new RTQ field  8/11/2015
                    if (alertRegistration.CDBLDocAlertFlag != null)
                        dbCmd.AddParameter("p_cd_bankloan_flag", ODT.VarChar, (alertRegistration.CDBLDocAlertFlag.Value ? "Y" : "N"));
                    else
                        dbCmd.AddParameter("p_cd_bankloan_flag", ODT.VarChar, System.DBNull.Value);

                    //For Continuing Disclosure Undisclosed Events for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_undisclosed_flag", ODT.VarChar, (alertRegistration.CDUndisclosedDocAlertFlag ? "Y" : "N"));

                    //For "Instant Notification of Secondary Market Filings" for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_av_document_flag", ODT.VarChar, (alertRegistration.ShortDocAlertFlag ? "Y" : "N"));

                    //For Trade Event for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_trade_event_flag", ODT.VarChar, (alertRegistration.TradeAlertFlag ? "Y" : "N"));
                    dbCmd.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    dbCmd.AddParameter("p_update_date_time", ODT.TimeStamp, updateDate);
                    dbCmd.AddParameter("p_disclosure_subtype_str", ODT.VarChar, subList);

                    DbParameter dbParam_uniqueId = dbCmd.AddOutputParameter("p_unique_row_id", ODT.VarChar, 32);
                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    dbCmd.ExecuteNonQuery();

                    // The out value is assigned before the result check, so the caller receives it
                    // even when the next step throws.
                    historyUniqueIdParent = dbParam_uniqueId.AsString();

                    result = dbParam_result.AsDecimal();

                    if (result != 0 || result == null)
                    {
                        throw new DAOException(String.Format("CusipAlertRegistrationDAO.UpdateIndividualAlertDataWithSubtype could not be updated: Oracle error code={0}", result));
                    }
                }
            }

            // The result is non-null and equal to 0 here, because anything else threw above. This
            // method therefore returns 0 or throws.
            return (int)result.Value;
        }

        internal Site2SiteHistory UpdateIndividualAlertData(AlertRegistration alertRegistration, string updateUser, System.DateTime updateDate)
        {
            // verify alertRegistration.UserAccountId is not empty
            if (String.IsNullOrEmpty(alertRegistration.UserAccountId))
            {
                throw new ArgumentException("alertRegistration.UserAccountId");
            }

            Site2SiteHistory history;
            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_update_ind_cusip_alert";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_cusip", ODT.VarChar, alertRegistration.Cusip9);
                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, alertRegistration.UserAccountId);

                    //For Primary Market for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_pm_document_flag", ODT.VarChar, (alertRegistration.PMDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure events for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_event_flag", ODT.VarChar, (alertRegistration.CDEventDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure Financial Information for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_financial_flag", ODT.VarChar, (alertRegistration.CDFinancialDocAlertFlag ? "Y" : "N"));

                    //For Continuing Disclosure Asset Backed Securities Information for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    //CD_ABS_FLAG is a NULLABLE field, so we want the SQL string to be set to Null if it is not true (See bug 368747)
                    if (alertRegistration.CDABSDocAlertFlag != null)
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, (alertRegistration.CDABSDocAlertFlag.Value ? "Y" : "N"));
                    else
                        dbCmd.AddParameter("p_cd_abs_flag", ODT.VarChar, System.DBNull.Value);

                    //For Continuing Disclosure Undisclosed Events for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_cd_undisclosed_flag", ODT.VarChar, (alertRegistration.CDUndisclosedDocAlertFlag ? "Y" : "N"));

                    //For "Instant Notification of Secondary Market Filings" for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_av_document_flag", ODT.VarChar, (alertRegistration.ShortDocAlertFlag ? "Y" : "N"));

                    //For Trade Event for alerts, A conditional is used for the value of the Doc Alert Flag.since we have to make a choice here about setting them to 
                    //either Y or N. If there is a value of true then Y is value put in the 
                    //parameter otherwise N is added as the parameter value
                    dbCmd.AddParameter("p_trade_event_flag", ODT.VarChar, (alertRegistration.TradeAlertFlag ? "Y" : "N"));
                    dbCmd.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    dbCmd.AddParameter("p_update_date_time", ODT.TimeStamp, updateDate);

                    DbParameter dbParam_uniqueId = dbCmd.AddOutputParameter("p_unique_row_id", ODT.VarChar, 32);
                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    dbCmd.ExecuteNonQuery();

                    decimal? result = dbParam_result.AsDecimal();

                    // The result is checked before the id is read, so a history object is built
                    // only for a successful update.
                    if (result != 0 || result == null)
                    {
                        throw new DAOException(String.Format("CusipAlertRegistrationDAO.UpdateIndividualAlertData could not be updated: Oracle error code={0}", result));
                    }

                    String recordId = dbParam_uniqueId.AsString();

                    // create the history object
                    history = new Site2SiteHistory
                    {
                        TableName = "ALERT",
                        UpdateDateTime = updateDate,
                        UpdateUser = updateUser,
                        Status = Site2SiteHistoryStatus.Queued,
                        DeleteFlag = false,
                        UniqueId = recordId
                    };

                }
            }
            return history;
        }

        public void UpdateAlertSent_Transactional(string userId, IEnumerable<string> cusips, System.DateTime emailSentDate)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                // All CUSIPs and their history inserts run in one transaction. One failure rolls
                // back every sent-date update in the batch.
                foreach (String cusip in cusips)
                {
                    // The e-mail sent time doubles as the update timestamp for the history
                    // records.
                    List<Site2SiteHistory> historyListToInsert = UpdateAlertSent(userId, cusip, emailSentDate, "EMMA", emailSentDate);
                    InsertSite2SiteHistoryList(historyListToInsert);
                }

                tran.Complete();
            }
        }

        // simple update of a single column
        internal static List<Site2SiteHistory> UpdateAlertSent(string userAccountId, string cusip, DateTime emailSentDate, string updateUser, DateTime updateDate)
        {
            // send list to site2sitehistory insert method if no error
            List<Site2SiteHistory> retList = new List<Site2SiteHistory>();

            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_set_alert_sent_date";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_cusip", ODT.VarChar, cusip);
                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, userAccountId);
                    dbCmd.AddParameter("p_email_sent_date", ODT.TimeStamp, emailSentDate);
                    dbCmd.AddParameter("p_update_user", ODT.VarChar, updateUser);
                    dbCmd.AddParameter("p_update_date_time", ODT.TimeStamp, updateDate);

                    DbParameter dbParam_rowCount = dbCmd.AddOutputParameter("p_rowcount", ODT.Number);
                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    DbParameter dbParam_uniqueId = dbCmd.AddOutputParameter("p_unique_row_list", ODT.Cursor);

                    using (IDataReader rdr = dbCmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            // unique id here
                            String recordId = rdr["unique_row_id"].ToString();

                            // create the history object
                            Site2SiteHistory updateHistory = new Site2SiteHistory
                            {
                                TableName = "ALERT",
                                UpdateDateTime = updateDate,
                                UpdateUser = updateUser,
                                Status = Site2SiteHistoryStatus.Queued,
                                DeleteFlag = false,
                                UniqueId = recordId
                            };

                            retList.Add(updateHistory);
                        }
                    }

                    decimal? result = dbParam_result.AsDecimal();

                    if (result != 0 || result == null)
                    {
                        throw new DAOException(String.Format("CusipAlertRegistrationDAO.UpdateAlertSent could not be updated: Orracle error code={0}", result));
                    }
                }
            }

            return retList;
        }

        public virtual List<AlertRegistration> GetCurrentCUSIPAlertRegistrations(string userAccountId)
        {
            // Account ids shorter than 32 characters are rejected before any database call.
            if (String.IsNullOrEmpty(userAccountId) || userAccountId.Length < 32)
            {
                throw new ArgumentException("userAccountId");
            }

            List<AlertRegistration> result = new List<AlertRegistration>();

            using (IDbConnection dbConn = Database.Instance.ReadConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_get_alerts";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, userAccountId);

                    dbCmd.AddOutputParameter("p_alert_list", ODT.Cursor);
                    dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    using (IDataReader rdr = dbCmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            AlertRegistration item = new AlertRegistration(rdr["cusip"].ToString())
                            {
                                UserAccountId = userAccountId,
                                LastEmailSentDate = rdr["EMAIL_SENT_DATE"].ToString() == String.Empty ? (DateTime?)null : DateTime.Parse(rdr["EMAIL_SENT_DATE"].ToString()),
                                SubscribeDate = rdr["SUBSCRIBE_DATE"].ToString() == String.Empty ? (DateTime?)null : DateTime.Parse(rdr["SUBSCRIBE_DATE"].ToString()),
                                GroupId = rdr["ALERT_GROUP_ID"].ToString(),
                                GroupName = rdr["ALERT_GROUP_NAME"].ToString(),
                                TradeAlertFlag = (rdr["TRADE_EVENT_FLAG"].ToString() == "Y" ? true : false),
                                PMDocAlertFlag = (rdr["PM_DOCUMENT_FLAG"].ToString() == "Y" ? true : false),
                                CDEventDocAlertFlag = (rdr["CD_EVENT_FILING_FLAG"].ToString() == "Y" ? true : false),
                                CDFinancialDocAlertFlag = (rdr["CD_FINANCIAL_FILING_FLAG"].ToString() == "Y" ? true : false),
                                CDABSDocAlertFlag = (rdr["CD_ABS_FILING_FLAG"] != System.DBNull.Value ? rdr["CD_ABS_FILING_FLAG"].ToString() == "Y" : (bool?)null),
                                CDUndisclosedDocAlertFlag = (rdr["CD_UNDISCLOSED_EVENT_FLAG"].ToString() == "Y" ? true : false),
                                ShortDocAlertFlag = (rdr["AV_DOCUMENT_FLAG"].ToString() == "Y" ? true : false),
                                State = rdr["STATE"] == System.DBNull.Value ? String.Empty : rdr["STATE"].ToString(),
                                IssuerName = rdr["ISSUER_NAME"] == System.DBNull.Value ? String.Empty : rdr["ISSUER_NAME"].ToString(),
                                MaturityDesc = rdr["MATURITY_DESC"] == System.DBNull.Value ? String.Empty : rdr["MATURITY_DESC"].ToString()
                            };
                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        public virtual List<AlertRegistration> GetCurrentCUSIPAlertsWithSubtypes(string userAccountId)
        {
            if (String.IsNullOrEmpty(userAccountId) || userAccountId.Length < 32)
            {
                throw new ArgumentException("userAccountId");
            }

            List<AlertRegistration> result = new List<AlertRegistration>();

            using (IDbConnection dbConn = Database.Instance.ReadConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_get_alerts_v2";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, userAccountId);

                    dbCmd.AddOutputParameter("p_alert_list", ODT.Cursor);
                    dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    using (IDataReader rdr = dbCmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            AlertRegistration item = new AlertRegistration(rdr["cusip"].ToString())
                            {
                                UserAccountId = userAccountId,
                                LastEmailSentDate = rdr["EMAIL_SENT_DATE"].ToString() == String.Empty ? (DateTime?)null : DateTime.Parse(rdr["EMAIL_SENT_DATE"].ToString()),
                                SubscribeDate = rdr["SUBSCRIBE_DATE"].ToString() == String.Empty ? (DateTime?)null : DateTime.Parse(rdr["SUBSCRIBE_DATE"].ToString()),
                                GroupId = rdr["ALERT_GROUP_ID"].ToString(),
                                GroupName = rdr["ALERT_GROUP_NAME"].ToString(),
                                TradeAlertFlag = (rdr["TRADE_EVENT_FLAG"].ToString() == "Y" ? true : false),
                                PMDocAlertFlag = (rdr["PM_DOCUMENT_FLAG"].ToString() == "Y" ? true : false),
                                CDEventDocAlertFlag = (rdr["CD_EVENT_FILING_FLAG"].ToString() == "Y" ? true : false),
                                CDFinancialDocAlertFlag = (rdr["CD_FINANCIAL_FILING_FLAG"].ToString() == "Y" ? true : false),

                                CDABSDocAlertFlag = (rdr["CD_ABS_FILING_FLAG"] != System.DBNull.Value ? rdr["CD_ABS_FILING_FLAG"].ToString() == "Y" : (bool?)null),
                                CDBLDocAlertFlag = (rdr["CD_BANKLOAN_FILING_FLAG"] != System.DBNull.Value ? rdr["CD_BANKLOAN_FILING_FLAG"].ToString() == "Y" : (bool?)null),
                                CDUndisclosedDocAlertFlag = (rdr["CD_UNDISCLOSED_EVENT_FLAG"].ToString() == "Y" ? true : false),
                                ShortDocAlertFlag = (rdr["AV_DOCUMENT_FLAG"].ToString() == "Y" ? true : false),
                                State = rdr["STATE"] == System.DBNull.Value ? String.Empty : rdr["STATE"].ToString(),
                                IssuerName = rdr["ISSUER_NAME"] == System.DBNull.Value ? String.Empty : rdr["ISSUER_NAME"].ToString(),
                                MaturityDesc = rdr["MATURITY_DESC"] == System.DBNull.Value ? String.Empty : rdr["MATURITY_DESC"].ToString(),

                                SubscribedEventSubcategories = (rdr["EVENT_DISCLOSURE_TYPES"] != System.DBNull.Value ? new List<int>(rdr["EVENT_DISCLOSURE_TYPES"].ToString().Split(',').Select(int.Parse)) : new List<int>()),
                                SubscribedFinSubcategories = (rdr["FINANCIAL_DISCLOSURE_TYPES"] != System.DBNull.Value ? new List<int>(rdr["FINANCIAL_DISCLOSURE_TYPES"].ToString().Split(',').Select(int.Parse)) : new List<int>()),
                                SubscribedABSSubcategories = (rdr["ABS_DISCLOSURE_TYPES"] != System.DBNull.Value ? new List<int>(rdr["ABS_DISCLOSURE_TYPES"].ToString().Split(',').Select(int.Parse)) : new List<int>())
                            };

                            result.Add(item);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the same procedure as GetCurrentCUSIPAlertRegistrations but keeps only the cusip
        /// column, one entry per returned row.
        /// </summary>
        public static List<String> GetCurrentCUSIP9ListForAlertRegistrations(string userAccountId)
        {
            if (String.IsNullOrEmpty(userAccountId) || userAccountId.Length < 32)
            {
                throw new ArgumentException("userAccountId");
            }

            List<string> result = new List<string>();

            using (IDbConnection dbConn = Database.Instance.ReadConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_get_alerts";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, userAccountId);

                    dbCmd.AddOutputParameter("p_alert_list", ODT.Cursor);
                    dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    using (IDataReader rdr = dbCmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            result.Add((string)rdr["cusip"].ToString());
                        }
                    }
                }
            }

            return result;
        }

        // delete cusip alert
        internal static void DeleteCusipAlert(string cusip, string userAccountId, string groupId, Site2SiteHistory history)
        {
            // The same 32-character minimum applies here as in the read methods.
            if (String.IsNullOrEmpty(userAccountId) || userAccountId.Length < 32)
            {
                throw new ArgumentException("userAccountId");
            }

            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_delete_cusip_alert_v2";
                    dbCmd.CommandType = CommandType.StoredProcedure;

                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_cusip", ODT.VarChar, cusip);
                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, userAccountId);
                    dbCmd.AddParameter("p_alert_group_id", ODT.VarChar, groupId);

                    DbParameter dbParam_uniqueId = dbCmd.AddOutputParameter("p_unique_row_id", ODT.VarChar, 32);
                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    dbCmd.ExecuteNonQuery();

                    decimal? result = dbParam_result.AsDecimal();

                    if (result != 0 || result == null)
                    {
                        throw new DAOException(String.Format("CusipAlertRegistrationDAO.DeleteCusipAlert: Oracle error code={0}", result));
                    }

                    String recordId = dbParam_uniqueId.AsString();

                    // The deleted row's id is written into the caller's history object, which is
                    // the only way the id reaches the replication queue.
                    history.UniqueId = recordId;
                }
            }
        }

        public virtual void DeleteCusipAlert_Transactional(string cusip, string userId, string groupName)
        {
            using (TransactionScope tran = new TransactionScope())
            {
                // create the history object
                Site2SiteHistory history = new Site2SiteHistory
                {
                    TableName = "ALERT",
                    DeleteFlag = true,
                    UpdateUser = "EMMA",
                    UpdateDateTime = System.DateTime.Now,
                    Status = Site2SiteHistoryStatus.Queued
                };

                // The third argument is bound to p_alert_group_id.
                DeleteCusipAlert(cusip, userId, groupName, history);

                // send to site2sitehistory queue only if no error
                Site2SiteCommonDAO b2bCommonDAO = new Site2SiteCommonDAO();
                b2bCommonDAO.InsertSite2SiteHistory(history);

                tran.Complete();
            }
        }

        public virtual CusipAlertLimit GetCusipAlertLimit(string accountId)
        {
            CusipAlertLimit cusipAlertLimit = new CusipAlertLimit();
            using (IDbConnection dbConn = Database.Instance.WriteConnection)
            {
                dbConn.Open();

                using (IDbCommand dbCmd = dbConn.CreateCommand())
                {
                    dbCmd.CommandText = "pkg_alert.sp_get_user_cusip_limit";
                    dbCmd.CommandType = CommandType.StoredProcedure;
                    dbCmd.BindByName(true);

                    dbCmd.AddParameter("p_user_account_id", ODT.VarChar, accountId);
                    DbParameter po_cusipLimit = dbCmd.AddOutputParameter("p_user_cusip_limit", ODT.Number);
                    DbParameter po_cusipCount = dbCmd.AddOutputParameter("p_user_cusip_count", ODT.Number);
                    DbParameter po_cusipLimitReason = dbCmd.AddOutputParameter("p_user_cusip_limit_reason", ODT.VarChar, 50);
                    DbParameter po_CUSIPs = dbCmd.AddOutputParameter("p_cusip_list", ODT.Cursor);
                    DbParameter dbParam_result = dbCmd.AddOutputParameter("p_db_result", ODT.Number);

                    using (IDataReader rdr = dbCmd.ExecuteReader())
                    {
                        // The scalar output parameters are read as soon as the reader opens,
                        // before any cursor row is fetched.
                        cusipAlertLimit.CusipCount = System.Convert.ToInt32(po_cusipCount.Value.ToString());
                        cusipAlertLimit.CusipLimit = System.Convert.ToInt32(po_cusipLimit.Value.ToString());
                        cusipAlertLimit.Reason = po_cusipLimitReason.Value.ToString();
                        while (rdr.Read())
                        {
                            // Each cursor row adds one entry from column l_cusip_limit to
                            // GroupedCusips.
                            cusipAlertLimit.GroupedCusips.Add(rdr["l_cusip_limit"].ToString());
                        }
                    }

                    // The result is checked only after the limit, count and list have been filled.
                    // On failure the filled object is discarded by the exception.
                    decimal? result = dbParam_result.AsDecimal();
                    if (result != 0 || result == null)
                    {
                        throw new DAOException(String.Format("CusipAlertRegistrationDAO.GetIndividualCusipAlertLimit: Oracle error code={0}", result));
                    }
                }
            }
            return cusipAlertLimit;
        }
    }
}
