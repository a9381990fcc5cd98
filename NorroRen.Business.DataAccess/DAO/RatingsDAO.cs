/*
 * Loads long-term rating lists from four separate stored procedures in the csm schema and returns
 * each as Text/Value pairs for lists of choices. Each method follows the same steps: open a read
 * connection, call its procedure with parameters bound by name, attach an output ref cursor, and
 * copy every row into an LtRating. The methods differ only in procedure name, the text and value
 * column names, and whether a p_db_result output is bound. No state is shared, so the methods can
 * be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorroRen.BusinessModel.Model.Ratings;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class RatingsDAO
    {
        /// <summary>
        /// Text comes from the source's rating column and Value from rating_code; an empty cursor
        /// gives an empty list.
        /// </summary>
        public static List<LtRating> GetSnPLtRatings()
        {
            var cs = new List<LtRating>();

            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "csm.pkg_ratings_snp.sp_get_avt_snp_lt_rating";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    // The cursor bound here is the one ExecuteReader iterates; the p_db_result
                    // output bound after it is never read.
                    cmd.AddOutputParameter("p_data", ODT.RefCursor);

                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cs.Add(new LtRating
                            {
                                Text = reader["snp_rating"].ToString(),
                                Value = reader["rating_code"].ToString()
                            });
                        }//no records returned but not an error
                    }
                }
            }

            // Rows are returned in the order the procedure's cursor yields them.
            return cs;
        }

        /// <summary>
        /// Binds only the data cursor, with no p_db_result output, and reads the value from
        /// rating_value rather than rating_code.
        /// </summary>
        public static List<LtRating> GetFitchLtRatings()
        {

            var cs = new List<LtRating>();

            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {



                    cmd.CommandText = "csm.pkg_ratings_fitch.sp_get_avt_fitch_lt_rating";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    // This is the only output parameter bound for this procedure.
                    cmd.AddOutputParameter("p_data", ODT.RefCursor);

                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cs.Add(new LtRating
                            {
                                Text = reader["fitch_rating"].ToString(),
                                Value = reader["rating_value"].ToString()
                            });
                        }//no records returned but not an error
                    }
                }
            }

            return cs;
        }

        /// <summary>
        /// Same steps as the first method, but the value column is rating_value.
        /// </summary>
        public static List<LtRating> GetKrollLtRatings()
        {

            var cs = new List<LtRating>();

            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {



                    cmd.CommandText = "csm.pkg_ratings_kroll.sp_get_avt_kroll_lt_rating";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddOutputParameter("p_data", ODT.RefCursor);

                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            cs.Add(new LtRating
                            {
                                Text = reader["kroll_rating"].ToString(),
                                Value = reader["rating_value"].ToString()
                            });
                        }//no records returned but not an error
                    }
                }
            }

            return cs;
        }

        /// <summary>
        /// Same steps as the first method, with rating_code as the value column.
        /// </summary>
        public static List<LtRating> GetMoodysLtRatings()
        {

            var cs = new List<LtRating>();

            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {



                    cmd.CommandText = "csm.pkg_ratings_moodys.sp_get_avt_moodys_lt_rating";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddOutputParameter("p_data", ODT.RefCursor);

                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Each row becomes one choice, so duplicate rows from the procedure
                            // stay duplicated in the list.
                            cs.Add(new LtRating
                            {
                                Text = reader["moodys_rating"].ToString(),
                                Value = reader["rating_code"].ToString()
                            });
                        }//no records returned but not an error
                    }
                }
            }

            return cs;
        }
    }
}
