// Small helpers shared by the DataAccess tests of jobs J1-J19: rows for the stand-in database,
// the replication-history answer most writers need, a fixed culture and feature switches.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Emma.Config;

namespace NorroRen.Tests.DataAccess
{
    internal static class RowKit
    {
        /// <summary>
        /// A table with the given comma-separated columns; each row gives its values as name, value
        /// pairs, and the columns it leaves out are DBNull (a name the table lacks throws).
        /// </summary>
        public static DataTable Named(string columns, params object[][] rows)
        {
            var table = Database.Table(columns);
            foreach (var pairs in rows)
            {
                var row = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    row[column] = DBNull.Value;
                }
                for (var i = 0; i < pairs.Length; i += 2)
                {
                    row[(string)pairs[i]] = pairs[i + 1] ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        public static object[] R(params object[] pairs)
        {
            return pairs;
        }

        /// <summary>The site-to-site history writer's procedure, answered with success.</summary>
        public static void HistoryAnswered()
        {
            Database.Instance.Answer("pkg_site2site.sp_insert_site2site_history").WithOutput("p_db_result", 0m);
        }

        /// <summary>The unique row ids the history writer was sent, in order.</summary>
        public static string[] HistoryIds()
        {
            return Database.Instance.SentTo("pkg_site2site.sp_insert_site2site_history").Select(s => (string)s["p_unique_row_id"]).ToArray();
        }

        public static void EnUs()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        }

        public static DateTime D(int year, int month, int day)
        {
            return new DateTime(year, month, day);
        }
    }

    /// <summary>Stand-in for Emma.Config's feature switches: the named features are on.</summary>
    internal sealed class SwitchesOn : IFeatureSetSwitch
    {
        private readonly string[] _on;

        public SwitchesOn(params string[] on)
        {
            _on = on;
        }

        public bool IsEnabled(string featureName)
        {
            return _on.Contains(featureName);
        }
    }
}
