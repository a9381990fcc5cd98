/*
 * Reads the alerts a user received between two dates from pkg_alert.sp_get_rec_alerts_for_user_v2
 * and maps each row of the p_alert_list cursor to a RecentAlertNotification.
 */
using NorroRen.BusinessModel.Model;
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class AlertNotificationDAO : IAlertNotificationDAO
    {
        public List<RecentAlertNotification> GetRecentAlertsForUser(string userId, DateTime earliestDate, DateTime latestDate)
        {
            // The list is created before the connection opens, so a user with no rows in the
            // window gets an empty list, not null.
            var alerts = new List<RecentAlertNotification>();

            using (IDbConnection con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (IDbCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_alert.sp_get_rec_alerts_for_user_v2";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName();
                    cmd.AddParameter("p_user_account_id", ODT.NUMBER, userId);
                    cmd.AddParameter("p_early_date", ODT.DATE, earliestDate);
                    cmd.AddParameter("p_late_date", ODT.DATE, latestDate);

                    cmd.AddOutputParameter("p_alert_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.INTEGER);

                    using (var recordSet = cmd.ExecuteReader())
                    {
                        while (recordSet.Read())
                        {
                            var alert = new RecentAlertNotification();                        
                            // ToString on a DBNull column gives an empty string. These text fields
                            // are therefore empty rather than null when a column has no value,
                            // unlike the as String reads in Alert529RegistrationDAO.
                            alert.SecurityId = recordSet["security_id"].ToString();
                            alert.SubmissionType = recordSet["submission_type"].ToString();
                            alert.AlertType = recordSet["alert_type"].ToString();  
                            alert.ShortInstrumentType = recordSet["short_intrument_type"].ToString();
                            // Only LATEST_ALERT_DATE goes through ValueParser.ParseDate; every
                            // other column is read as text.
                            alert.LatestAlertDate = Emma.Config.ValueParser.ParseDate(recordSet["LATEST_ALERT_DATE"]);
                            alert.IssueDesc = recordSet["ISSUE_DESC"].ToString();
                            alert.IssuerName = recordSet["ISSUER_NAME"].ToString();
                            alert.LegalIssueDesc = recordSet["ISSUE_DESC_LEGAL"].ToString();
                            alert.LegalIssuerName = recordSet["ISSUER_NAME_LEGAL"].ToString();
                            alerts.Add(alert);
                        }
                    }
                }
            }

            return alerts;
        }

    }
}
