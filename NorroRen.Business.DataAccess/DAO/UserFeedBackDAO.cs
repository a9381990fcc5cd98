/*
 * Saves user feedback and reads the lists of choices shown to a user giving feedback. SaveFeedBack
 * stamps the feedback with the configured site prefix and hands it to
 * SaveUserFeedBack_Transactional. That method opens a transaction scope in which SaveUserFeedBack
 * inserts the feedback row through a stored procedure and copies the new row id into a
 * Site2SiteHistory record, which is then inserted through Site2SiteCommonDAO. The two read methods
 * each call a stored procedure that returns a ref cursor and map every row into a list, which is
 * empty when the cursor has no rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Emma.Config;
using Emma.NonSubmissionCommon.DAO;
using Emma.NonSubmissionCommon.Model;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class UserFeedBackDAO : IUserFeedBackDAO
    {
        #region IUserFeedBackDAO Members

        /// <summary>
        ///     Saves use feedback to the database
        /// </summary>
        /// <param name="userFeedBack"></param>
        public void SaveFeedBack(UserFeedBack userFeedBack)
        {
            // Needed to track where feedback originated from (e.g. EA-QA, EA-UAT)
            userFeedBack.SiteId = Configuration.Instance.Properties["SiteDataPrefix"];
            // SiteId has to be set before this call, because SaveUserFeedBack passes it on as
            // p_site_id.
            SaveUserFeedBack_Transactional(userFeedBack);
        }

        #endregion IUserFeedBackDAO Members

        #region Implementation

        /// <summary>
        /// The caller must have filled history.UpdateUser and history.UpdateDateTime, and on return
        /// history.UniqueId holds the id of the new row. It is run inside the scope opened by
        /// SaveUserFeedBack_Transactional.
        /// </summary>
        internal static void SaveUserFeedBack(UserFeedBack userFeedBack, Site2SiteHistory history)
        {
            using (var connection = Database.Instance.WriteConnection)
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_utility.sp_add_user_feedback";
                    command.CommandType = CommandType.StoredProcedure;

                    command.BindByName(true);

                    command.AddParameter("p_feedback_date", ODT.DateTime, userFeedBack.FeedBackDate);
                    command.AddParameter("p_site_id", ODT.String, userFeedBack.SiteId);
                    command.AddParameter("p_site_page", ODT.String, userFeedBack.SitePage);
                    command.AddParameter("p_first_name", ODT.String, userFeedBack.FirstName);
                    command.AddParameter("p_last_name", ODT.String, userFeedBack.LastName);
                    command.AddParameter("p_email_address", ODT.String, userFeedBack.EmailAddress);
                    command.AddParameter("p_phone_number", ODT.String, userFeedBack.PhoneNumber);
                    command.AddParameter("p_subject", ODT.String, userFeedBack.Subject);
                    command.AddParameter("p_message", ODT.String, userFeedBack.Message);
                    command.AddParameter("p_feedback_role", ODT.String, userFeedBack.Role);
                    command.AddParameter("p_other_role", ODT.String, userFeedBack.OtherRole);
                    // The procedure takes a string flag rather than a bool, so true is sent as "Y"
                    // and false as "N".
                    command.AddParameter("p_contact_ok_flag", ODT.String, userFeedBack.MayContactFlag ? "Y" : "N");
                    command.AddParameter("p_update_user", ODT.String, history.UpdateUser);
                    command.AddParameter("p_update_date_time", ODT.TimeStamp, history.UpdateDateTime);

                    command.AddOutputParameter("p_db_result", ODT.Int32);
                    // The new row id comes back as a string of up to 32 characters and can only be
                    // read once the command has run.
                    DbParameter uniqueIdOutput = command.AddOutputParameter("p_new_unique_row_id", ODT.String, 32);

                    command.ExecuteNonQuery();

                    // The id must be copied here, because the history insert that follows uses
                    // this same record.
                    history.UniqueId = uniqueIdOutput.AsString();
                }
            }
        }

        public static void SaveUserFeedBack_Transactional(UserFeedBack userFeedBack)
        {
            // Required joins a transaction the caller already has open, or starts a new one if
            // there is none, so both writes below commit or fail together.
            using (var txScope = new TransactionScope(
                // Join ambient transaction
                TransactionScopeOption.Required,
                // Technical transaction specifications
                new TransactionOptions(),
                // Need full Enterprise Services interop for MSDTS escalation to other OLEDB connection
                EnterpriseServicesInteropOption.Full))
            {
                var site2SiteCommon = new Site2SiteCommonDAO();

                var history = new Site2SiteHistory();
                history.TableName = "FEEDBACK";
                history.DeleteFlag = false;
                history.UpdateUser = "EMMA";
                // The local clock time is used here, not UTC.
                history.UpdateDateTime = DateTime.Now;
                history.Status = Site2SiteHistoryStatus.Empty;

                SaveUserFeedBack(userFeedBack, history);
                // This insert runs after SaveUserFeedBack so that the history record already
                // carries the new UniqueId.
                site2SiteCommon.InsertSite2SiteHistory(history);

                // If either write throws before this line, the scope is disposed without Complete
                // and the transaction is not committed.
                txScope.Complete();
            }
        }

        /// <summary>
        /// This method is static, unlike GetUserFeedBackRoles, so it can be called without an
        /// instance.
        /// </summary>
        public static List<string> GetUserFeedBackSubjects()
        {
            var results = new List<string>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_load_data.sp_get_feedback_subject";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddOutputParameter("p_subject_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A null subject becomes an empty string here, because DBNull.ToString
                            // returns String.Empty.
                            results.Add(reader["subject"].ToString());
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Gets a list of user feedback roles from the database.
        /// </summary>
        /// <returns></returns>
        public List<UserFeedbackRole> GetUserFeedBackRoles()
        {
            var returnVal = new List<UserFeedbackRole>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_avt_read.sp_get_avt_feedback_role";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddOutputParameter("p_data", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var userFeedbackRole = new UserFeedbackRole();
                            // Each cursor row gives one role: the code goes to RoleId, the display
                            // text to RoleDescription and the tooltip text to RoleSummary. Null
                            // columns become empty strings.
                            userFeedbackRole.RoleId = reader["feedback_role_code"].ToString();
                            userFeedbackRole.RoleDescription = reader["feedback_role"].ToString();
                            userFeedbackRole.RoleSummary = reader["tooltip_text"].ToString();
                            returnVal.Add(userFeedbackRole);
                        }
                    }
                }
            }

            return returnVal;
        }

        #endregion Implementation
    }
}
