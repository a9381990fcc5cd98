/*
 * Asks database stored procedures whether a subscriber's request or file falls inside a waiver
 * window. Each method opens a read connection, binds its inputs by name, runs the procedure and
 * turns the one-character output flag into a bool.
 */
using System;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class SubscriptionDAO
    {
        public static bool IsInWaiverWindow(string userId, string subscriptionType, DateTime date)
        {
            using (var cnn = Database.Instance.ReadConnection)
            {
                cnn.Open();

                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = "pkg_subscription.sp_is_in_waiver_window";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    // Binding by name means parameters match the procedure by name rather than by
                    // position, so the order they are added in does not matter.
                    cmd.BindByName(true);
                    cmd.AddParameter("p_subscriber_id", ODT.VARCHAR2, userId);
                    cmd.AddParameter("p_subscription_type", ODT.VARCHAR2, subscriptionType);
                    cmd.AddParameter("p_request_date", ODT.Date, date);
                    // The flag is sized to one character.
                    var waiverWindow = cmd.AddOutputParameter("p_waiver_window_flag", ODT.VARCHAR2, 1);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    cmd.ExecuteNonQuery();

                    // The comparison is exact and case-sensitive, so anything other than "Y", such
                    // as "y" or "N", returns false.
                    return waiverWindow.AsString() == "Y";
                }
            }
        }

        /// <summary>
        /// Works like IsInWaiverWindow, but looks the window up by file id and submission type
        /// instead of a request date.
        /// </summary>
        public static bool IsFileInWaiverWindow(string userId, string submissionType, string fileId)
        {
            using (var cnn = Database.Instance.ReadConnection)
            {
                cnn.Open();

                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = "pkg_subscription.sp_is_file_in_waiver_window";
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    cmd.BindByName(true);
                    cmd.AddParameter("p_file_id", ODT.VARCHAR2, fileId);
                    cmd.AddParameter("p_submission_type", ODT.VARCHAR2, submissionType);
                    cmd.AddParameter("p_subscriber_id", ODT.VARCHAR2, userId);
                    var waiverWindow = cmd.AddOutputParameter("p_waiver_window_flag", ODT.VARCHAR2, 1);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    cmd.ExecuteNonQuery();

                    return waiverWindow.AsString() == "Y";
                }
            }
        }

    }
}
