/*
 * Loads the issue statistics for one month and year from a stored procedure and builds one
 * PMStatisticsDetails per row. The ordinals of the four columns are looked up on the first row,
 * and each value is read as text and converted by the two parse helpers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorroRen.BusinessModel.Model;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    public class PrimaryMarketStatisticsDAO : IPrimaryMarketStatisticsDAO
    {
        public List<PMStatisticsDetails> GetPrimaryMarketStatistics(int month, int year)
        {
            // 100 is only the initial capacity; the list grows beyond it for larger results.
            var pmStatDetails = new List<PMStatisticsDetails>(100);

            using (var connection = Database.Instance.ReadConnection)
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "pkg_graphics.sp_get_issue_month_year_formdt";
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName();
                    command.AddParameter("p_month_number", ODT.INT32, month);
                    command.AddParameter("p_year_4digits", ODT.INT32, year);

                    command.AddOutputParameter("p_issue_data", ODT.RefCursor);
                    command.AddOutputParameter("p_db_result", ODT.INT32);

                    // With sequential access, columns should be read in ordinal order. The
                    // initializer reads issue, par, closing date and update date in that sequence.
                    using (var dataReader = command.ExecuteReader(CommandBehavior.SequentialAccess))
                    {
                        int issueIdOrd = 0, parValueOrd = 0, closingDateOrd = 0, updateDateOrd = 0;
                        var firstRead = true;

                        while (dataReader.Read())
                        {
                            // Looks up the ordinals once and reuses them for every later row; an
                            // empty result never looks them up.
                            if (firstRead)
                            {
                                issueIdOrd = dataReader.GetOrdinal("ISSUE_ID");
                                parValueOrd = dataReader.GetOrdinal("PAR_VALUE");
                                closingDateOrd = dataReader.GetOrdinal("CLOSING_DT");
                                updateDateOrd = dataReader.GetOrdinal("UPDATE_DT");

                                firstRead = false;
                            }

                            var statDetails = new PMStatisticsDetails
                            {
                                IssueId = dataReader[issueIdOrd].ToString(),
                                ParValue = GetDoubleValue(dataReader[parValueOrd].ToString()),
                                ClosingDate = GetDateValue(dataReader[closingDateOrd].ToString()),
                                UpdateDate = GetDateValue(dataReader[updateDateOrd].ToString())
                            };

                            pmStatDetails.Add(statDetails);
                        }
                    }
                }
            }

            return pmStatDetails;
        }

        /// <summary>
        /// DBNull turns into "" through ToString, so a NULL par value becomes 0.0. Text such as
        /// "12.5" parses in the current culture, and any other non-numeric text throws
        /// FormatException.
        /// </summary>
        private double GetDoubleValue(string val)
        {
            if (string.IsNullOrEmpty(val)) return 0.0;
            return Double.Parse(val);
        }

        /// <summary>
        /// A NULL date becomes DateTime.MinValue. Other values make a round trip through ToString
        /// and DateTime.Parse, both in the current culture.
        /// </summary>
        private DateTime GetDateValue(string val)
        {
            if (string.IsNullOrEmpty(val)) return DateTime.MinValue;
            return DateTime.Parse(val);
        }
    }
}
