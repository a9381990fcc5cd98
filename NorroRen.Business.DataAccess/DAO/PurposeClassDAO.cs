/*
 * Reads purpose category names from pkg_load_data.sp_get_purpose_categories over the read
 * connection. It returns them in the order the cursor yields them, except that an entry equal to
 * other, ignoring case, is moved to the end. A new list is built on each call.
 */
using System.Collections.Generic;
using System.Data;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public static class PurposeClassDAO
    {
        /// <summary>
        /// Gets the purpose class list.
        /// </summary>
        /// <returns> <seealso cref="System.Collections.Generic.List{string}"/> </returns>
        public static List<string> GetPurposeClassList()
        {
            var purposeCategories = new List<string>();

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (IDbCommand cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_load_data.sp_get_purpose_categories";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    // Rows come back through the p_data cursor, and the reader walked below reads
                    // the category column from each row.
                    cmd.AddOutputParameter("p_data", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            purposeCategories.Add(reader["category"].ToString());
                        }
                    }
                }

                // Find returns the first match or null, so only one entry moves. Example: Other,
                // Auto, Home becomes Auto, Home, Other.
                string other = purposeCategories.Find(i => i.ToLower() == "other");
                if (other != null)
                {
                    purposeCategories.Remove(other);
                    purposeCategories.Add(other);
                }
            }

            return purposeCategories;
        }
    }
}
