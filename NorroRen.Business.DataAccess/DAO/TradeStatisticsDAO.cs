using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    ///     Provides access to data via the STATS database
    /// </summary>
    public class TradeStatisticsDAO : ITradeStatisticsDAO
    {
        #region ITradeStatisticsDAO Members

        /// <summary>
        ///     Returns all daily statistics for the specified date range, category, and subsystem.
        /// </summary>
        /// <param name="subSystem">Subsystem of the statistics (e.g. EMMA)</param>
        /// <param name="category">Category of the statistics (e.g. TRADE)</param>
        /// <param name="statStartDate">Start date</param>
        /// <param name="statEndDate">End date</param>
        /// <returns></returns>
        public List<Statistic> GetDailyStatisticsByCategory(string subSystem, string category, DateTime statStartDate, DateTime statEndDate)
        {
            // The initial capacity of 100 only presizes the list and puts no limit on the number
            // of rows.
            var statistics = new List<Statistic>(100);

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_emma_stats.sp_get_torroto_daily_statistics";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Parameters are bound by name, so the order of the AddParameter calls below
                    // need not match the procedure's signature.
                    cmd.BindByName(true);

                    cmd.AddParameter("p_early_date", ODT.DateTime, statStartDate);
                    cmd.AddParameter("p_late_date", ODT.DateTime, statEndDate);
                    cmd.AddParameter("p_subsystem", ODT.String, subSystem);
                    cmd.AddParameter("p_category", ODT.String, category);
                    // The ref cursor output becomes the result set that ExecuteReader returns, and
                    // p_db_result is requested but never read back here.
                    cmd.AddOutputParameter("p_statistics_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // Rows whose begin and end dates differ are period rows and are dropped,
                        // so only single-day statistics are returned.
                        BuildDailyStatistics(statistics, reader);
                    }
                }
            }

            return statistics;
        }

        /// <summary>
        ///     Returns all period statistics for the specified date range, category, and subsystem.
        /// </summary>
        /// <param name="subSystem"></param>
        /// <param name="category"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<Statistic> GetPeriodStatisticsByCategory(string subSystem, string category, DateTime beginDate, DateTime endDate)
        {
            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_emma_stats.sp_get_torroto_period_statistics";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_begin_date", ODT.DateTime, beginDate);
                    cmd.AddParameter("p_end_date", ODT.DateTime, endDate);
                    cmd.AddParameter("p_subsystem", ODT.String, subSystem);
                    cmd.AddParameter("p_category", ODT.String, category);
                    cmd.AddOutputParameter("p_period_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // Returning from inside the using blocks still disposes the reader,
                        // command and connection in order.
                        return BuildStatistics(reader);
                    }
                }
            }
        }

        /// <summary>
        ///     Returns the last n dates for the supplied subsystem and category.
        /// </summary>
        /// <param name="subSystem">The subsystem of the statistics (e.g. EMMA)</param>
        /// <param name="category">The category of the statistics (e.g. TRADE)</param>
        /// <param name="numberOfDates">The number of dates to return</param>
        /// <param name="startDate">The start date to retrieve the last days before.</param>
        /// <returns></returns>
        public List<DateTime> GetLastNDates(string subSystem, string category, int numberOfDates, DateTime startDate)
        {
            var results = new List<DateTime>();

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_emma_stats.sp_get_last_n_dates";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_subsystem", ODT.String, subSystem);
                    cmd.AddParameter("p_category", ODT.String, category);
                    // The count and the start date are passed through unchecked, so a zero or
                    // negative count is for the procedure to handle.
                    cmd.AddParameter("p_number", ODT.Int32, numberOfDates);
                    cmd.AddParameter("p_start_date", ODT.DateTime, startDate);
                    cmd.AddOutputParameter("p_date_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Convert.ToDateTime throws on a DBNull begin_datetime, so the cursor
                            // must not return null dates.
                            results.Add(Convert.ToDateTime(reader["begin_datetime"]));
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Gets the latest timestamp on the statistics table. <para/>
        /// For example if sub-system EMMA and excluded categories NONE was specified,
        /// then the latest statistics date among all categories is returned.
        /// </summary>
        /// <param name="subSystem"></param>
        /// <param name="excludedCategories"></param>
        /// <returns></returns>
        public DateTime? GetLatestStatisticsDate(string subSystem, string excludedCategories = "YIELDCURVE")
        {
            // A null exclusion list is rejected before any connection is opened, and the default
            // excludes YIELDCURVE so that its dates do not set the latest date.
            if (excludedCategories == null) throw new ArgumentNullException("excludedCategories");

            DateTime? latestDate = null;

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var cmd = connection.CreateCommand())
                {
                    cmd.CommandText = "pkg_emma_stats.sp_get_latest_date";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_subsystem", ODT.String, subSystem);
                    cmd.AddParameter("p_excluded_categories", ODT.String, excludedCategories);
                    cmd.AddOutputParameter("p_latest_date_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (var reader = cmd.ExecuteReader())
                    {
                        // An empty cursor or a null latest_date leaves the result as null rather
                        // than throwing.
                        if (reader.Read() && reader["latest_date"] != DBNull.Value)
                        {
                            // The value is round-tripped through a string, so parsing depends on
                            // the current culture's date format.
                            latestDate = DateTime.Parse(reader["latest_date"].ToString());
                        }
                    }
                }
            }

            return latestDate;
        }

        #endregion ITradeStatisticsDAO Members

        /// <summary>
        ///     Builds the daily statistics.
        /// </summary>
        /// <param name="statistics"></param>
        /// <param name="reader"></param>
        private static void BuildDailyStatistics(ICollection<Statistic> statistics, IDataReader reader)
        {
            bool firstTime = true;
            ReaderIndexes indexes = null;

            while (reader.Read())
            {
                // Column ordinals are resolved once, on the first row, and then reused for every
                // later row, which means the column layout must stay the same for the whole
                // cursor.
                if (firstTime)
                {
                    indexes = GetReaderIndexes(reader);
                    firstTime = false;
                }

                Statistic statistic = BuildStatistic(reader, indexes);

                // The comparison is exact, so a row whose end time differs from its begin time by
                // any amount is treated as a period and skipped.
                if (statistic.BeginDate == statistic.EndDate)
                {
                    statistics.Add(statistic);
                }
            }
        }

        /// <summary>
        ///     Constructs a statistic
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="indexes"></param>
        /// <returns></returns>
        private static Statistic BuildStatistic(IDataReader reader, ReaderIndexes indexes)
        {
            // Every field goes through ToString, so a null numeric column becomes an empty string
            // and makes double.Parse throw, and null dates make Convert.ToDateTime throw.
            return new Statistic
                   {
                       BeginDate = Convert.ToDateTime(reader[indexes.Index_BeginDate].ToString()),
                       EndDate = Convert.ToDateTime(reader[indexes.Index_EndDate].ToString()),
                       SubSystem = reader[indexes.Index_SubSystem].ToString(),
                       Category = reader[indexes.Index_Category].ToString(),
                       ExecutionDate = Convert.ToDateTime(reader[indexes.Index_ExecutionDate].ToString()),
                       StatsFunction = reader[indexes.Index_StatsFunction].ToString(),
                       StatsItem = reader[indexes.Index_StatsItem].ToString(),
                       StatsProcedure = reader[indexes.Index_StatsProcedure].ToString(),
                       StatsValue = double.Parse(reader[indexes.Index_StatsValue].ToString()),
                       SubCategory = reader[indexes.Index_SubCategory].ToString(),
                       SubCategoryDescription = reader[indexes.Index_SubCategoryDescription].ToString()
                   };
        }

        /// <summary>
        ///     Builds a list of statistics from the given reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static List<Statistic> BuildStatistics(IDataReader reader)
        {
            var statistics = new List<Statistic>();
            bool firstTime = true;
            ReaderIndexes indexes = null;

            while (reader.Read())
            {
                if (firstTime)
                {
                    // If the cursor has no rows, indexes stays null and BuildStatistic is never
                    // called.
                    indexes = GetReaderIndexes(reader);
                    firstTime = false;
                }

                statistics.Add(BuildStatistic(reader, indexes));
            }
            return statistics;
        }

        /// <summary>
        ///     Constructs a ReaderIndexes object out of the given reader.
        /// </summary>
        /// <param name="reader"></param>
        /// <returns></returns>
        private static ReaderIndexes GetReaderIndexes(IDataReader reader)
        {
            // GetOrdinal throws if any of these columns is missing, so both procedures must return
            // the full column set.
            return new ReaderIndexes
                   {
                       Index_BeginDate = reader.GetOrdinal("begin_datetime"),
                       Index_EndDate = reader.GetOrdinal("end_datetime"),
                       Index_SubSystem = reader.GetOrdinal("subsystem"),
                       Index_Category = reader.GetOrdinal("category"),
                       Index_ExecutionDate = reader.GetOrdinal("execution_datetime"),
                       Index_StatsFunction = reader.GetOrdinal("stats_function"),
                       Index_StatsItem = reader.GetOrdinal("stats_item"),
                       Index_StatsProcedure = reader.GetOrdinal("stats_procedure"),
                       Index_StatsValue = reader.GetOrdinal("stats_value"),
                       Index_SubCategory = reader.GetOrdinal("sub_category"),
                       Index_SubCategoryDescription = reader.GetOrdinal("sub_category_description")
                   };
        }

        #region Nested type: ReaderIndexes

        /// <summary>
        /// This class holds the column ordinals looked up once per result set so that each row
        /// avoids repeated name lookups.
        /// </summary>
        private class ReaderIndexes
        {
            /// <summary>
            ///     Gets or sets the index_ begin date.
            /// </summary>
            /// <value>The index_ begin date.</value>
            public int Index_BeginDate { get; set; }

            // We use a class rather the a struct in order to keep with the project standards
            // (that is, all classes use auto-generated getters/setters but no default field values)

            #region Properties

            /// <summary>
            ///     Gets or sets the index_ end date.
            /// </summary>
            /// <value>The index_ end date.</value>
            public int Index_EndDate { get; set; }

            /// <summary>
            ///     Gets or sets the index_ sub system.
            /// </summary>
            /// <value>The index_ sub system.</value>
            public int Index_SubSystem { get; set; }

            /// <summary>
            ///     Gets or sets the index_ category.
            /// </summary>
            /// <value>The index_ category.</value>
            public int Index_Category { get; set; }

            /// <summary>
            ///     Gets or sets the index_ execution date.
            /// </summary>
            /// <value>The index_ execution date.</value>
            public int Index_ExecutionDate { get; set; }

            /// <summary>
            ///     Gets or sets the index_ stats function.
            /// </summary>
            /// <value>The index_ stats function.</value>
            public int Index_StatsFunction { get; set; }

            /// <summary>
            ///     Gets or sets the index_ stats item.
            /// </summary>
            /// <value>The index_ stats item.</value>
            public int Index_StatsItem { get; set; }

            /// <summary>
            ///     Gets or sets the index_ stats procedure.
            /// </summary>
            /// <value>The index_ stats procedure.</value>
            public int Index_StatsProcedure { get; set; }

            /// <summary>
            ///     Gets or sets the index_ stats value.
            /// </summary>
            /// <value>The index_ stats value.</value>
            public int Index_StatsValue { get; set; }

            /// <summary>
            ///     Gets or sets the index_ sub category.
            /// </summary>
            /// <value>The index_ sub category.</value>
            public int Index_SubCategory { get; set; }

            /// <summary>
            ///     Gets or sets the index_ sub category description.
            /// </summary>
            /// <value>The index_ sub category description.</value>
            public int Index_SubCategoryDescription { get; set; }

            #endregion Properties
        }

        #endregion Nested type: ReaderIndexes
    }
}
