/*
 * Reads document disclosure options through stored procedures on the read connection. One method
 * fetches a single option by key through output parameters. The other reads every option from a
 * returned cursor. Each call opens and disposes its own connection and command, so the two methods
 * share no state and can be called in any order. The list method gives the caller both the full
 * records and a lookup from key to text built from those same records.
 */
using NorroRen.BusinessModel.Model;
using Emma.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace NorroRen.Business.DataAccess.DAO
{
    public class DocumentDisclosureOptionDAO
    {
        /// <summary>
        /// Builds and returns a DocumentDisclosureType even when the key matches nothing; in that
        /// case Label, Text and DisclosureType hold whatever DbExt.AsString gives for the empty
        /// outputs.
        /// </summary>
        public static DocumentDisclosureType GetAVTDocumentDisclosure(string key)
        {
            const string FUNCTION_NAME = "pkg_avt_read.sp_get_avt_document_disclosure";
            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);

                    DbExt.AddParameter(cmd, "p_avt_key", ODT.VARCHAR2, key);
                    // The sizes 35, 200 and 10 set the output buffer lengths for the label, text
                    // and type values.
                    var labelParam = DbExt.AddOutputParameter(cmd, "p_avt_label", ODT.VARCHAR2, 35);
                    var avtTextParam = DbExt.AddOutputParameter(cmd, "p_avt_text", ODT.VARCHAR2, 200);
                    var avtTypeParam = DbExt.AddOutputParameter(cmd, "p_avt_type", ODT.VARCHAR2, 10);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);
                    // ExecuteNonQuery is enough because every result comes back in output
                    // parameters rather than rows; the output parameters can only be read after
                    // this call.
                    cmd.ExecuteNonQuery();

                    // populate document
                    DocumentDisclosureType avtDocDisc = new DocumentDisclosureType { Key = key,
                        Label = DbExt.AsString(labelParam), Text = DbExt.AsString(avtTextParam), DisclosureType = DbExt.AsString(avtTypeParam) };

                    return avtDocDisc;
                }
            }
        }

        /// <summary>
        ///  ret all AVT DocumentDisclosure
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetAllAVTDocumentDisclosures(out List<DocumentDisclosureType> docDisclosureTypes)
        {
            // The out list is assigned first because C# requires it. If the cursor has no rows, it
            // stays empty.
            docDisclosureTypes = new List<DocumentDisclosureType>();
            Dictionary<string, string> avtDocDisclosures = new Dictionary<string, string>();

            const string FUNCTION_NAME = "pkg_avt_read.sp_all_avt_document_disclosure";

            using (IDbConnection database = Database.Instance.ReadConnection)
            {
                database.Open();
                using (IDbCommand cmd = database.CreateCommand())
                {
                    cmd.CommandText = FUNCTION_NAME;
                    cmd.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(cmd, true);
                    DbExt.AddOutputParameter(cmd, "p_avt_full_list", ODT.Cursor);
                    DbExt.AddOutputParameter(cmd, "p_db_result", ODT.Int32);

                    // The reader walks the rows of the p_avt_full_list cursor. It must be consumed
                    // inside these using blocks, because the connection closes when they end.
                    using (IDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Each column goes through ToString, so a database null becomes an
                            // empty string rather than null.
                            docDisclosureTypes.Add(new DocumentDisclosureType()
                            {
                                Key = dr["doc_disclosure_option_key"].ToString(),
                                Text = dr["doc_disclosure_option_text"].ToString(),
                                Label = dr["doc_disclosure_option_label"].ToString(),
                                DisclosureType = dr["doc_disclosure_type"].ToString()
                            });
                        }
                    }
                }
            }
            // This replaces the empty dictionary created above. ToDictionary throws
            // ArgumentException if two rows share a Key, so keys from the procedure must be
            // unique.
            avtDocDisclosures = docDisclosureTypes.ToDictionary(x => x.Key, x => x.Text);

            return avtDocDisclosures;
        }
    }
}
