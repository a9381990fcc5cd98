/*
 * Reads aggregate counts over a date range from three stored procedures and returns them as
 * arrays. Each method follows the same sequence: open a read connection, create a stored-procedure
 * command, add the begin and end timestamps and an output parameter p_data, execute a reader, and
 * map each row into a count object. The nested using blocks dispose the reader, command and
 * connection even when mapping throws or the method returns from inside them.
 */
using System.Collections.Generic;
using System.Data;
using Emma.Contracts;
using Emma.Config;
using log4net;

namespace NorroRen.Business.DataAccess.DAO {
    public class FactbookDataDao : IFactbookDataDao
    {
        public PmIssueCount[] GetPmIssueCounts(System.DateTime beginDate, System.DateTime endDate)
        {
            // The connection must be opened explicitly before the command is created and executed.
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_factbook.get_pm_issue_counts";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_begin_date", ODT.Timestamp, beginDate);
                    DbExt.AddParameter(command, "p_end_date", ODT.Timestamp, endDate);
                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        List<PmIssueCount> counts = new List<PmIssueCount>();

                        while (reader.Read())
                        {
                            // The 'as' casts give null instead of throwing when a column holds
                            // DBNull or a different type. A null or non-decimal cnt becomes 0, and
                            // the int cast truncates any fraction, for example 12.7 gives 12; a
                            // value beyond the int range throws OverflowException.
                            counts.Add(new PmIssueCount()
                            {
                                BeginDate = reader["begin_dt"] as System.DateTime?,
                                EndDate = reader["end_dt"] as System.DateTime?,
                                Count = (int)(reader["cnt"] as decimal? ?? 0),
                            });
                        }

                        // A procedure that returns no rows gives an empty array, not null.
                        return counts.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern with a different procedure. disclosure_type and
        /// disclosure_category become null when the column is DBNull or not a string.
        /// </summary>
        public CdEventCount[] GetCdEventCounts(System.DateTime beginDate, System.DateTime endDate)
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_factbook.get_cd_event_counts";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_begin_date", ODT.Timestamp, beginDate);
                    DbExt.AddParameter(command, "p_end_date", ODT.Timestamp, endDate);
                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        List<CdEventCount> counts = new List<CdEventCount>();

                        while (reader.Read())
                        {
                            counts.Add(new CdEventCount()
                            {
                                DisclosureType = reader["disclosure_type"] as string,
                                DisclosureCategory = reader["disclosure_category"] as string,
                                BeginDate = reader["begin_dt"] as System.DateTime?,
                                EndDate = reader["end_dt"] as System.DateTime?,
                                Count = (int)(reader["cnt"] as decimal? ?? 0),
                            });
                        }

                        return counts.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern again, with one count per state row; state becomes null when
        /// the column is not a string.
        /// </summary>
        public CdEventStateCount[] GetCdEventCountsByState(System.DateTime beginDate, System.DateTime endDate) 
        {
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand command = conn.CreateCommand())
                {
                    command.CommandText = "emma.pkg_factbook.get_cd_event_counts_by_state";
                    command.CommandType = CommandType.StoredProcedure;
                    DbExt.BindByName(command, true);

                    DbExt.AddParameter(command, "p_begin_date", ODT.Timestamp, beginDate);
                    DbExt.AddParameter(command, "p_end_date", ODT.Timestamp, endDate);
                    DbExt.AddOutputParameter(command, "p_data");

                    using (var reader = command.ExecuteReader())
                    {
                        List<CdEventStateCount> counts = new List<CdEventStateCount>();

                        while (reader.Read())
                        {
                            counts.Add(new CdEventStateCount()
                            {
                                State = reader["state"] as string,
                                BeginDate = reader["begin_dt"] as System.DateTime?,
                                EndDate = reader["end_dt"] as System.DateTime?,
                                Count = (int)(reader["cnt"] as decimal? ?? 0),
                            });
                        }

                        return counts.ToArray();
                    }
                }
            }
        }

    }

}
