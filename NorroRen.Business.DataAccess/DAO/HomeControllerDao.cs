/*
 * Loads jumbotron cookie settings from a stored procedure into a list of JumbotronModel, one per
 * row. It opens a read connection, adds only the output parameter p_data, and reads every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using log4net;

namespace NorroRen.Business.DataAccess.DAO
{
    public class HomeControllerDao : IHomeControllerDao
    {

        public List<JumbotronModel> GetJumbotronValues()
        {
            // The list is created before the connection opens, so a procedure returning no rows
            // gives an empty list rather than null.
            var jumbotronModelList = new List<JumbotronModel>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_jumbotron.sp_get_jumbotron_config";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);
                    
                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Name and value go through ToString, while the dates use 'as
                            // DateTime?', so a null date column becomes null instead of throwing.
                            var cookieObject = new JumbotronModel()
                            {
                                CookieName = reader["COOKIE_NAME"].ToString(),
                                CookieValue = reader["COOKIE_VALUE"].ToString(),
                                CookieStartDate = reader["COOKIE_START_DATE"] as DateTime?,
                                CookieEndDate = reader["COOKIE_END_DATE"] as DateTime?
                            };

                            jumbotronModelList.Add(cookieObject);
                        }
                    }

                    return jumbotronModelList;
                }
            }
        }

    }
}
