// Small helpers for the DataAccess tests: a fresh stand-in database with a fixed culture, rows named
// by column, the replication-history answer most writers need, and feature switches given in the test.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Emma.Config;

namespace NorroRen.Tests.DataAccess
{
    internal static class Kit
    {
        /// <summary>Forgets every answer and record, and sets the culture to en-US.</summary>
        public static Database Fresh()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Database.Instance.Reset();
            return Database.Instance;
        }

        /// <summary>
        /// A table with the given comma-separated columns; each row gives name, value pairs and the
        /// columns it leaves out are DBNull.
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

        public static object[] R(params object[] values)
        {
            return values;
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

        /// <summary>The one command sent to the procedure (fails when there were more or none).</summary>
        public static SentCommand Sent(string procedure)
        {
            return Xunit.Assert.Single(Database.Instance.SentTo(procedure));
        }
    }

    /// <summary>Feature switches for a test: the named features are on, all others off.</summary>
    internal sealed class FeaturesOn : IFeatureSetSwitch
    {
        private readonly string[] _on;

        public FeaturesOn(params string[] on)
        {
            _on = on;
        }

        public bool IsEnabled(string featureName)
        {
            return _on.Contains(featureName);
        }
    }
}
