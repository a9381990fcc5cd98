/*
 * Fetches CD statistics for a subsystem, a category and a list of years through
 * emma.pkg_emma_stats.sp_get_cd_statistics, then maps each cursor row to a CdStatSummary2 through
 * Map. The years are joined with commas and no spaces, so a two-year list becomes "A,B" and an
 * empty list sends an empty string.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class CdStatisticsDao : ICdStatisticsDao
    {
        public List<CdStatSummary2> GetCdStatisticsData(string subSystem, string category, List<int> years)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                // The using disposes the wrapper that CreateCommandEx returns; all work is done on
                // its Cmd.
                using (var command = Emma.Config.DbExt.CreateCommandEx(connection))
                {
                    var cmd = command.Cmd;
                    cmd.CommandText = "emma.pkg_emma_stats.sp_get_cd_statistics";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_subsystem", ODT.String, subSystem);
                    cmd.AddParameter("p_category", ODT.String, category);
                    cmd.AddParameter("p_years", ODT.String, string.Join(",", years));
                    cmd.AddOutputParameter("p_statistics_info", ODT.Cursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Float);

                    var list = new List<CdStatSummary2>();

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(Map(reader));
                        }
                    }

                    return list;
                }
            }
        }

        /// <summary>
        /// GetString, GetInt32 and GetDateTime do not accept database nulls, so each of these
        /// columns must be non-null. Month and Year both come from BEGIN_DATETIME.
        /// </summary>
        private static CdStatSummary2 Map(IDataRecord record)
        {
            var selectEntity = new CdStatSummary2()
            {
                CategoryDescription = GetCategoryDescription(record.GetString(record.GetOrdinal("SUB_CATEGORY_DESCRIPTION"))),
                Category = record.GetString(record.GetOrdinal("STATS_ITEM")),
                Count = record.GetInt32(record.GetOrdinal("STATS_VALUE")),
                Month = record.GetDateTime(record.GetOrdinal("BEGIN_DATETIME")).Month,
                Type = record.GetString(record.GetOrdinal("SUB_CATEGORY")),
                Year = record.GetDateTime(record.GetOrdinal("BEGIN_DATETIME")).Year,
            };

            return selectEntity;
        }

        /// <summary>
        /// SUB_CATEGORY_DESCRIPTION holds XML. With XmlResolver null, external entities and DTDs
        /// are not fetched. The XPath returns the text of the first COLUMN element whose NAME is
        /// DESC, so a value holding such an element with the text "Annual" yields "Annual". That
        /// element must exist and contain text, otherwise root.Value fails.
        /// </summary>
        private static string GetCategoryDescription(string xml)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            var root = doc.SelectSingleNode("//COLUMN[@NAME='DESC']/text()");
            return root.Value;
        }
    }
}
