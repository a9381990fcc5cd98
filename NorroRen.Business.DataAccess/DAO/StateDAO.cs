/*
 * Reads state lists from two stored procedures over read connections. The plain list holds only
 * state codes. The formal-name list runs the same procedure and builds a State from each row,
 * using the code as the description when the row has no formal name. The 529-plan list uses its
 * own procedure and copies the formal name without any fallback. Two instance methods only forward
 * to the static methods that do the reading.
 */
using System.Collections.Generic;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public class StateDAO : IStateDao
    {
        public List<string> GetEmmaStateList()
        {
            return GetStateList();
        }

        public static List<string> GetStateList()
        {
            // Codes are added in cursor order with no de-duplication. The list is empty, not null,
            // when the procedure returns no rows.
            var stateList = new List<string>();

            using (var con = Database.Instance.ReadConnection)
            {
                con.Open();

                using (var cmd = con.CreateCommand())
                {
                    cmd.CommandText = "pkg_load_data.sp_get_state";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddOutputParameter("p_state_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            stateList.Add(reader["state"].ToString());
                        }
                    }
                }
            }

            return stateList;
        }

        public List<State> GetFormalNameStateList()
        {
            var stateList = new List<State>();

            // The connection and command are both created before Open. At the end of the block,
            // the command is disposed before the connection.
            using (var con = Database.Instance.ReadConnection)
            using (var cmd = con.CreateCommand())
            {
                con.Open();

                cmd.CommandText = "pkg_load_data.sp_get_state";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.BindByName(true);
                cmd.AddOutputParameter("p_state_list", ODT.RefCursor);
                cmd.AddOutputParameter("p_db_result", ODT.Int32);

                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var state = new State();
                        state.StateCode = reader["state"].ToString();
                        // A null formal_name column reads as an empty string, so a null and an
                        // empty name both fall back to the code. For example, a row with state
                        // "ZZ" and no formal name gives the description "ZZ".
                        if (string.IsNullOrEmpty(reader["formal_name"].ToString()))
                        {
                            state.StateDescription = reader["state"].ToString();
                        }
                        else 
                        {
                            state.StateDescription = reader["formal_name"].ToString();
                        }
                        stateList.Add(state);
                    }
                }
            }

            return stateList;
        }

        public List<State> GetMfsStateList()
        {
            return GetPlan529StateList();
        }

        public static List<State> GetPlan529StateList()
        {
            var stateList = new List<State>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_load_data.sp_get_529_plan_state";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddOutputParameter("p_state_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            State state = new State();
                            state.StateCode = reader["state"].ToString();
                            // There is no fallback here: a missing formal name leaves the
                            // description empty, unlike in GetFormalNameStateList, even though
                            // both build State objects.
                            state.StateDescription = reader["formal_name"].ToString();
                            stateList.Add(state);
                        }
                    }
                }
            }

            return stateList;
        }

    }
}
