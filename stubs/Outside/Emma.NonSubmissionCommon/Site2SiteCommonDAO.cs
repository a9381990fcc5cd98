// Stand-in for the outside Emma.NonSubmissionCommon library (namespace .DAO): writes one row of the
// site-to-site replication queue through Emma.Config's Database, with the stored procedure and
// parameters that the project's own history writer (CusipAlertRegistrationDAO) uses.
using System;
using System.Data;
using Emma.Config;
using Emma.NonSubmissionCommon.Model;

namespace Emma.NonSubmissionCommon.DAO
{
    public interface ISite2SiteCommonDAO
    {
        void InsertSite2SiteHistory(Site2SiteHistory history);
    }

    public class Site2SiteCommonDAO : ISite2SiteCommonDAO
    {
        public void InsertSite2SiteHistory(Site2SiteHistory history)
        {
            using (IDbConnection connection = Database.Instance.WriteConnection)
            {
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_site2site.sp_insert_site2site_history";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);
                    command.AddParameter("p_table_name", ODT.Varchar2, history.TableName);
                    command.AddParameter("p_unique_row_id", ODT.Varchar2, history.UniqueId);
                    command.AddParameter("p_physical_delete_flag", ODT.Varchar2, history.DeleteFlag ? "Y" : "N");
                    command.AddParameter("p_record_status", ODT.Varchar2, Enum.GetName(typeof(Site2SiteHistoryStatus), history.Status));
                    command.AddParameter("p_update_user", ODT.Varchar2, history.UpdateUser);
                    command.AddParameter("p_update_date_time", ODT.Timestamp, history.UpdateDateTime);
                    var result = command.AddOutputParameter("p_db_result", ODT.Number);

                    command.ExecuteNonQuery();

                    var rc = result.AsDecimal();
                    if (rc != 0)
                    {
                        throw new DAOException("Site2SiteCommonDAO.InsertSite2SiteHistory failed. Oracle error code is " + rc + ".");
                    }
                }
            }
        }
    }
}
