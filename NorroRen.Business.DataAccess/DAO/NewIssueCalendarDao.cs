/*
 * Reads new-issue calendar series from stored procedures and turns each result row into a
 * CalendarSeries. Every public query opens a connection from the injected factory and passes
 * ReadStoredProcResult three things: a procedure name, a delegate that adds that query's
 * parameters, and a row mapper. It then sorts the rows by TimeOfSale. The G32 query has its own
 * procedure, parameters and mapper. The four Ipreo queries share one procedure and one mapper and
 * differ only in the parameter delegate. All rows are copied into a list before the reader,
 * command and connection are disposed, so the deferred sort later runs on data in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.Utility;
using Emma.Config;
using SecurityMaster.Contracts.Nic;

namespace NorroRen.Business.DataAccess.DAO
{
    public class NewIssueCalendarDao : INewIssueCalendarDao
    {
        /// <summary>
        /// Called once per query. The calling method owns the connection it returns and disposes it
        /// with using.
        /// </summary>
        private readonly Func<IDbConnection> _getConnection;

        /// <summary>
        /// Default wiring reads through the shared Database read connection; the other constructor
        /// lets callers supply any connection source.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public NewIssueCalendarDao()
            : this(() => Database.Instance.ReadConnection)
        {
        }

        public NewIssueCalendarDao(Func<IDbConnection> getConnection)
        {
            _getConnection = getConnection;
        }

        /// <summary>
        /// Sorting uses the default comparer for DateTime?, so rows with a null TimeOfSale come
        /// before all dated rows.
        /// </summary>
        public IEnumerable<CalendarSeries> GetRecentG32SeriesInformation()
        {
            using (var conn = _getConnection())
            {
                conn.Open();

                // OrderBy is deferred, but it wraps a fully filled List, so enumerating the result
                // after the connection is disposed never touches the database.
                return ReadStoredProcResult(
                          conn,
                          "emma.pkg_nic.sp_get_recently_sold_issues",
                          AddParametersForG32Issues,
                          MapNewG32IssueSeriesRecord
                    ).OrderBy(issue => issue.TimeOfSale);
            }
        }

        /// <summary> Queries the NIC stored procedure to get all of the active  negotiated (Ipreo) IPO Series information in the EMMA database </summary>
        /// <returns>An enumerable IPO series info objects.</returns>
        public IEnumerable<CalendarSeries> GetUpcomingNegotiatedIpreoSeriesInformation()
        {
            using (var conn = _getConnection())
            {
                conn.Open();
                // Filters on offering type "N", status "Initial" and no sale date lower bound.
                return ReadStoredProcResult(
                        conn,
                        "searchuser.pkg_nic.sp_get_nic_data",
                        AddParametersForUpcomingNegotiatedIpreoIssues,
                        MapNewIpreoIssueSeriesRecord
                    ).OrderBy(issue => issue.TimeOfSale);
            }
        }

        /// <summary> Queries the NIC stored procedure to get all of the active competitive (Ipreo) IPO Series information in the EMMA database </summary>
        /// <returns>An enumerable IPO series info objects.</returns>
        public IEnumerable<CalendarSeries> GetUpcomingCompetitiveIpreoSeriesInformation()
        {
            using (var conn = _getConnection())
            {
                conn.Open();
                // Same as the negotiated query except that the offering type is "C".
                return ReadStoredProcResult(
                        conn,
                        "searchuser.pkg_nic.sp_get_nic_data",
                        AddParametersForUpcomingCompetitiveIpreoIssues,
                        MapNewIpreoIssueSeriesRecord
                    ).OrderBy(issue => issue.TimeOfSale);
            }
        }

        /// <summary>
        ///     Queries the NIC stored procedure to get the 'Sold' (Ipreo) negotiated and competitive IPO Series
        ///     sold since the start of the dashboard period in the EMMA database
        /// </summary>
        /// <returns>An enumerable IPO series info objects.</returns>
        public IEnumerable<CalendarSeries> GetRecentlySoldIpreoSeriesInformation()
        {
            using (var conn = _getConnection())
            {
                conn.Open();
                // Passes no offering type filter, status "Sold", and a sale date lower bound at
                // the start of the dashboard period.
                return ReadStoredProcResult(
                        conn,
                        "searchuser.pkg_nic.sp_get_nic_data",
                        AddParametersForRecentlySoldIpreoIssues,
                        MapNewIpreoIssueSeriesRecord
                    ).OrderBy(issue => issue.TimeOfSale);
            }
        }

        /// <summary> Queries the NIC stored procedure to get all of the (Ipreo) IPO Series information in the EMMA database </summary>
        /// <returns>An enumerable IPO series info objects.</returns>
        public IEnumerable<CalendarSeries> GetAllIpreoSeriesInformation()
        {
            using (var conn = _getConnection())
            {
                conn.Open();
                // Passes NULL for offering type and status, with a fixed 1900-01-01 sale date
                // lower bound.
                return ReadStoredProcResult(
                        conn,
                        "searchuser.pkg_nic.sp_get_nic_data",
                        AddParametersForAllIpreoIssues,
                        MapNewIpreoIssueSeriesRecord
                    ).OrderBy(issue => issue.TimeOfSale);
            }
        }

        /// <summary>
        /// The settle date lower bound comes from the BeginDate of the dashboard period. The ref
        /// cursor output is the result set that ExecuteReader reads. The names must match the
        /// procedure's parameters, because the command binds by name.
        /// </summary>
        private static void AddParametersForG32Issues(IDbCommand command)
        {
            var dateRange = TimePeriodUtil.GetRangeForTimePeriod(TimePeriod.StartOfDashboardPeriod);

            command.AddParameter("p_settle_date_begin", ODT.DateTime, dateRange.BeginDate);

            command.AddOutputParameter("p_issue_list", ODT.RefCursor);
            command.AddOutputParameter("p_db_result", ODT.INT32);
        }

        private static void AddParametersForUpcomingCompetitiveIpreoIssues(IDbCommand command)
        {
            command.AddParameter("p_offering_type", ODT.String, "C");
            // DBNull.Value sends a database NULL rather than leaving the parameter out, so the
            // procedure still receives all three inputs.
            command.AddParameter("p_sale_date_begin", ODT.DateTime, DBNull.Value);
            command.AddParameter("p_issue_status_type", ODT.String, "Initial");

            command.AddOutputParameter("p_data", ODT.RefCursor);
            command.AddOutputParameter("p_db_result", ODT.INT32);
        }

        private static void AddParametersForUpcomingNegotiatedIpreoIssues(IDbCommand command)
        {
            command.AddParameter("p_offering_type", ODT.String, "N");
            command.AddParameter("p_sale_date_begin", ODT.DateTime, DBNull.Value);
            command.AddParameter("p_issue_status_type", ODT.String, "Initial");

            command.AddOutputParameter("p_data", ODT.RefCursor);
            command.AddOutputParameter("p_db_result", ODT.INT32);
        }

        private static void AddParametersForRecentlySoldIpreoIssues(IDbCommand command)
        {
            var dateRange = TimePeriodUtil.GetRangeForTimePeriod(TimePeriod.StartOfDashboardPeriod);

            command.AddParameter("p_offering_type", ODT.String, DBNull.Value);
            command.AddParameter("p_sale_date_begin", ODT.DateTime, dateRange.BeginDate);
            command.AddParameter("p_issue_status_type", ODT.String, "Sold");

            command.AddOutputParameter("p_data", ODT.RefCursor);
            command.AddOutputParameter("p_db_result", ODT.INT32);
        }

        private static void AddParametersForAllIpreoIssues(IDbCommand command)
        {
            var dateRange = TimePeriodUtil.GetRangeForTimePeriod(TimePeriod.StartOfDashboardPeriod);

            command.AddParameter("p_offering_type", ODT.String, DBNull.Value);
            command.AddParameter("p_sale_date_begin", ODT.DateTime, new DateTime(1900, 1, 1));
            command.AddParameter("p_issue_status_type", ODT.String, DBNull.Value);

            command.AddOutputParameter("p_data", ODT.RefCursor);
            command.AddOutputParameter("p_db_result", ODT.INT32);
        }

        /// <summary>
        /// Some values are fixed for every G32 row: status "Sold", SeriesId "1" and no multiple
        /// series. A CUSIP_LIST of "A,B" becomes ["A","B"]. A database NULL gets the shared static
        /// EmptyCusipList, so every such record holds the same list instance.
        /// </summary>
        private static CalendarSeries MapNewG32IssueSeriesRecord(IDataRecord record)
        {
            var series = new CalendarSeries
            {
                IssuerDescription = record.AsString("ISSUE_DESC"),
                IssuerName = record.AsString("ISSUER_NAME"),
                TimeOfSale = record.AsNullableDateTime("FORMAL_AWARD_DATE"),
                State = record.AsString("STATE"),
                TotalAmountInDollars = record.AsNullableDecimal("AMOUNT"),
                FirstMaturityDate = record.AsNullableDateTime("MIN_MATURITY_DATE"),
                FinalMaturityDate = record.AsNullableDateTime("MAX_MATURITY_DATE"),
                IssueId = record.AsString("ISSUE_ID"),
                FinalScale = record.AsString("FINAL_SCALE"),
                OfferingType = record.AsString("OFF_TYPE"),
                IssueStatusType = "Sold",
                Cusip9s = record["CUSIP_LIST"] == DBNull.Value ? EmptyCusipList : ((string) record["CUSIP_LIST"]).Split(new[] {','}).ToList(),
                SeriesId = "1",
                HasMultipleSeries = false,
                TaxStatus = TranslateTaxStatus(record.AsString("TAX_STATUS_TYPE")),
                LeadManagers = new List<string> { record.AsString("WIN_LEAD_MANAGER") }
            };

            return series;
        }

        /// <summary>
        /// The as casts turn DBNull into null. A column boxed as any type other than the one named,
        /// such as a double for SERIES_AMOUNT, also yields null. For ISSUE_KEY_NO and SERIES_ID,
        /// ToString on DBNull gives an empty string.
        /// </summary>
        private static CalendarSeries MapNewIpreoIssueSeriesRecord(IDataRecord record)
        {
            return new CalendarSeries
            {
                IssueKeyNumber = record["ISSUE_KEY_NO"].ToString(),
                SeriesId = record["SERIES_ID"].ToString(),
                IssuerDescription = record["ISSUE_DESCRIPTION"] as string,
                TimeOfSale = record["SALE_DATE_TIME"] as DateTime?,
                IssuerName = record["ISSUER_NAME"] as string,
                State = record["ISSUER_STATE"] as string,
                TotalAmountInDollars = record["SERIES_AMOUNT"] as decimal?,
                OfferingType = record["OFFERING_TYPE"] as string,
                FinancialAdvisors = (record["FA_NAME"] as string)?.Split(new[] { "||" }, StringSplitOptions.None).ToList() ?? new List<string>(),
                BankQualified = record["BANK_QUALIFIED_TYPE"] as string,
                Security = record["BB_BOND_TYPE"] as string,
                TaxStatus = record["TAX_STATUS_TYPE"] as string,
                FirstMaturityDate = record["SERIES_MIN_MAT_DATE"] as DateTime?,
                FinalMaturityDate = record["SERIES_MAX_MAT_DATE"] as DateTime?,
                LeadManagers = (record["SERIES_WIN_LEAD_MANAGER"] as string)?.Split(new[] { "||" }, StringSplitOptions.None).ToList() ?? new List<string>(),
                IssueStatusType = record["ISSUE_STATUS_TYPE"] as string,
                CouponFrequency = record["FREQUENCY"] as string,
                SourceOfRepayment = record["SECURITY_TYPE"] as string,
                DealType = record["DEAL_TYPE"] as string,
                CouponType = record["COUPON_TYPE"] as string,
                Call = record["CALL_TYPE_DESC"] as string,
                Proceed = record["PROCEEDS_TYPE"] as string,
                Insured = record["INSURED_BY_ISSUER_FLAG"] as string,
                DatedDate = record["DATED_DATE"] as DateTime?,
                Cusip9s = (record["CUSIP9"] as string)?.Split(',').ToList() ?? new List<string>(),
                FinalScale = "NO",
                HasMultipleSeries = record["MULTIPLE_SERIES"] as string == "Y",
                EsgCertificateType = DBUtil.ReaderContainsFieldName(record, "ESG_CERT_TYPE_CD") ? record["ESG_CERT_TYPE_CD"].ToString() : string.Empty,
                EsgCertificateVerifier = DBUtil.ReaderContainsFieldName(record, "ESG_CERT_VERIFIER_NAME") ? record["ESG_CERT_VERIFIER_NAME"].ToString() : string.Empty
            };
        }

        /// <summary>
        /// "Y" maps to "Taxable" and "N" to "Tax Exempt". Any other value, null included, maps to
        /// an empty string.
        /// </summary>
        private static string TranslateTaxStatus(string statusChar)
        {
            if (statusChar == "Y")
            {
                return "Taxable";
            }
            return statusChar == "N" ? "Tax Exempt" : "";
        }

        /// <summary>
        /// The caller must pass an already opened connection and keeps ownership of it; only the
        /// command and reader are created and disposed here. An empty result set yields an empty
        /// list.
        /// </summary>
        private static IEnumerable<T> ReadStoredProcResult<T>(IDbConnection connection, 
                                    string spName, Action<IDbCommand> setParameters, 
                                    Func<IDataRecord, T> mapDatabaseRecord)
        {
                using (var sprocCommand = connection.CreateCommand())
                {
                    // Binding by name matches parameters to the procedure by name, so the order in
                    // which the setParameters delegates add them does not matter.
                    sprocCommand.BindByName();
                    sprocCommand.CommandType = CommandType.StoredProcedure;
                    sprocCommand.CommandText = spName;
                    setParameters(sprocCommand);

                    using (var reader = sprocCommand.ExecuteReader())
                    {
                        var objCollection = new List<T>();
                        while (reader.Read())
                        {
                            // The reader is passed as the current row, so the mapper must copy out
                            // all values it needs before the next Read moves on.
                            objCollection.Add(mapDatabaseRecord(reader));
                        }
                        return objCollection;
                    }
                }
        }

        private static readonly List<string> EmptyCusipList = new List<string>();
    }
}
