/*
 * Runs searches for disclosure and financial-report records through stored procedures and maps
 * each cursor row onto a RecentCDInformation. Two feature switches are read once in the
 * constructor: one decides whether the audit flag is mapped onto CD rows, the other picks which
 * version of the issuer-name search procedures is called. Every public search opens its own read
 * connection, binds criteria from the form or from date arguments, and walks the returned ref
 * cursor. CD rows go through MapBasicRecentCdInformation and FR rows through
 * MapBasicRecentFRInformation. The FromReader wrappers add the row count and CUSIP6 that search
 * results carry. Most searches log failures, turn known database error codes into DAOException
 * messages, and rethrow anything else unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Emma.Config;
using NorroRen.Business.DataAccess.TextMappers;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using log4net;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Data layer for retrieving recent disclosure information
    /// </summary>
    public class RecentCDDAO : IRecentCDDAO
    {
        /// <summary>
        /// Logger dedicated to logging exceptions
        /// </summary>
        private static readonly ILog ExceptionLogger = LogManager.GetLogger("Exception");
        /// <summary>
        /// Set from the CDAudit switch. When true, CD rows that carry an updated_flag column get
        /// IsModified filled in.
        /// </summary>
        private readonly bool _cdAuditEnabled;
        /// <summary>
        /// Set from the DropCusip6Seq switch. It selects sp_cd_search_issuer_v4 over v3 and
        /// sp_fnclrpt_search_issuer_v3 over v2.
        /// </summary>
        private readonly bool _dropCusip6SeqEnabled;

        /// <summary>
        /// Creates a RecentCDDAO using the default feature switch
        /// </summary>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public RecentCDDAO() : this(new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// Both switches are read once here, so a change to a switch only affects instances built
        /// afterwards.
        /// </summary>
        public RecentCDDAO(IFeatureSetSwitch featureSwitch)
        {
            _cdAuditEnabled = featureSwitch.IsEnabled("CDAudit");
            _dropCusip6SeqEnabled = featureSwitch.IsEnabled("DropCusip6Seq");
        }

        /// <summary>
        /// Searches by dates and CUSIP6 or STATE (this is STATE, NOT ISSUER_NAME)
        /// </summary>
        /// <param name="searchCriteria">Search criteria to search by</param>
        /// <returns>List of disclosures</returns>
        public List<RecentCDInformation> GetCDsByDatesAndCusipOrState(CDSearchCriteriaForm searchCriteria)
        {
            List<RecentCDInformation> results;
            try
            {
                results = new List<RecentCDInformation>();

                using (IDbConnection connection = Database.Instance.ReadConnection)
                {
                    connection.Open();
                    using (IDbCommand sql = connection.CreateCommand())
                    {
                        sql.CommandText = "pkg_cd_submission.sp_cd_search_advanced_nm";
                        sql.CommandType = CommandType.StoredProcedure;
                        sql.BindByName();
                        sql.AddParameter("p_disclosure_type", ODT.VARCHAR2, searchCriteria.DisclosureType);
                        sql.AddParameter("p_disclosure_category", ODT.VARCHAR2, searchCriteria.DisclosureCategory);
                        sql.AddParameter("p_sort_field", ODT.VARCHAR2, searchCriteria.SortExpression);
                        sql.AddParameter("p_sort_direction", ODT.VARCHAR2, searchCriteria.SortDirection);
                        sql.AddParameter("p_cusip6", ODT.VARCHAR2, searchCriteria.CUSIP6);
                        sql.AddParameter("p_state", ODT.VARCHAR2, searchCriteria.State);
                        sql.AddParameter("p_from_date", ODT.DATE, searchCriteria.PeriodDateBegin);
                        sql.AddParameter("p_to_date", ODT.DATE, searchCriteria.PeriodDateEnd);
                        sql.AddParameter("p_cusip9", ODT.VARCHAR2, searchCriteria.CUSIP9);
                        sql.AddParameter("p_posting_from_date", ODT.DATE, searchCriteria.PostingDateBegin);
                        sql.AddParameter("p_posting_to_date", ODT.DATE, searchCriteria.PostingDateEnd);
                        sql.AddParameter("p_row_min", ODT.NUMBER, searchCriteria.MinRowNum);
                        sql.AddParameter("p_row_max", ODT.NUMBER, searchCriteria.MaxRowNum);
                        sql.AddParameter("p_assoc_security_type", ODT.VARCHAR2, searchCriteria.SecurityType);
                        sql.AddOutputParameter("p_disclosure_list", ODT.REF_CURSOR);
                        // The parameter is kept so the procedure's numeric status can be read
                        // after the command has run.
                        DbParameter p_db_result = sql.AddOutputParameter("p_db_result", ODT.NUMBER);

                        using (IDataReader reader = sql.ExecuteReader())
                        {
                            // The status is checked before any row is read. A non-zero value
                            // throws here; the catch below logs it and, for a status of -20000,
                            // turns it into the missing-criteria DAOException, because the text
                            // "query error: -20000" contains that code.
                            if (DbExt.AsDecimal(p_db_result) != 0)
                            {
                                throw new Exception("query error: " + DbExt.AsDecimal(p_db_result));
                            }

                            while (reader.Read())
                            {
                                // Each row goes through the CD mapping plus RecordCount and
                                // Cusip6.
                                results.Add(MapRecentCdInformationFromReader(reader));
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Error("Error retrieving GetCDsByDatesAndCusipOrState", ex);

                // Any message containing -20000, whether from the status check above or from a
                // database error, is reported as missing search criteria. Every other failure is
                // rethrown with its original stack.
                if (ex.Message.Contains("-20000"))
                {
                    throw new DAOException("You must include at least one search criteria.");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Searches by dates only
        /// </summary>
        /// <returns>List of disclosures</returns>
        public List<RecentCDInformation> GetCDSByDatesOnly(CDSearchCriteriaForm searchCriteria)
        {
            try
            {
                var results = new List<RecentCDInformation>();
                using (IDbConnection connection = Database.Instance.ReadConnection)
                {
                    connection.Open();
                    using (IDbCommand sql = connection.CreateCommand())
                    {
                        // Here p_db_result is bound but not read, so only exceptions from the
                        // command or the mapping end the search.
                        sql.CommandText = "pkg_cd_submission.sp_cd_search_dates_nm";
                        sql.CommandType = CommandType.StoredProcedure;
                        sql.BindByName();
                        sql.AddParameter("p_disclosure_type", ODT.VARCHAR2, searchCriteria.DisclosureType);
                        sql.AddParameter("p_disclosure_category", ODT.VARCHAR2, searchCriteria.DisclosureCategory);
                        sql.AddParameter("p_sort_field", ODT.VARCHAR2, searchCriteria.SortExpression);
                        sql.AddParameter("p_sort_direction", ODT.VARCHAR2, searchCriteria.SortDirection);
                        sql.AddParameter("p_from_date", ODT.DATE, searchCriteria.PeriodDateBegin);
                        sql.AddParameter("p_to_date", ODT.DATE, searchCriteria.PeriodDateEnd);
                        sql.AddParameter("p_posting_from_date", ODT.DATE, searchCriteria.PostingDateBegin);
                        sql.AddParameter("p_posting_to_date", ODT.DATE, searchCriteria.PostingDateEnd);
                        sql.AddParameter("p_row_min", ODT.NUMBER, searchCriteria.MinRowNum);
                        sql.AddParameter("p_row_max", ODT.NUMBER, searchCriteria.MaxRowNum);
                        sql.AddParameter("p_assoc_security_type", ODT.VARCHAR2, searchCriteria.SecurityType);
                        sql.AddOutputParameter("p_disclosure_list", ODT.REF_CURSOR);
                        sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                        using (IDataReader reader = sql.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                results.Add(MapRecentCdInformationFromReader(reader));
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Error("Error retrieving GetCDsByDatesOnly_CUSIP9", ex);
                // A message containing ORA-24338 is reported as a missing date; anything else is
                // rethrown as is after logging.
                if (ex.Message.Contains("ORA-24338"))
                {
                    throw new DAOException("You must include at least one date in the search criteria.");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Searches by dates only
        /// </summary>
        /// <returns>List of disclosures</returns>
        public List<RecentCDInformation> GetDisclosuresByDateRange(DateTime? sDate, DateTime? eDate)
        {
            try
            {
                var results = new List<RecentCDInformation>();
                using (IDbConnection connection = Database.Instance.ReadConnection)
                {
                    connection.Open();
                    using (IDbCommand sql = connection.CreateCommand())
                    {
                        // Only the posting dates are sent. The cursor mixes CD and FR rows, which
                        // are told apart by submission_type.
                        sql.CommandText = "pkg_cd_submission.sp_get_disclosure_flow_nm_v2";
                        sql.CommandType = CommandType.StoredProcedure;
                        sql.BindByName();
                        sql.AddParameter("p_posting_from_date", ODT.DATE, sDate);
                        sql.AddParameter("p_posting_to_date", ODT.DATE, eDate);
                        sql.AddOutputParameter("p_disclosure_list", ODT.REF_CURSOR);
                        sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                        using (IDataReader reader = sql.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                RecentCDInformation recentCdInformation;
                                // CD rows use the basic CD mapping and FR rows the basic FR
                                // mapping, and neither sets RecordCount or Cusip6. Any other type
                                // throws DAOException, which the catch below logs and rethrows, so
                                // one unexpected row fails the whole call.
                                switch (reader["submission_type"].ToString())
                                {
                                    case "CD":
                                        recentCdInformation = MapBasicRecentCdInformation(reader);
                                        break;
                                    case "FR":
                                        recentCdInformation = MapBasicRecentFRInformation(reader);
                                        break;
                                    default:
                                        throw new DAOException(
                                            "Invalid secondary market type in RecentCDDAO.GetDisclosuresByDateRange.");
                                }
                                results.Add(recentCdInformation);
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Error("Error retrieving GetDisclosuresByDateRange", ex);
                if (ex.Message.Contains("ORA-24338"))
                {
                    throw new DAOException("You must include at least one date in the search criteria.");
                }

                // Everything not matching ORA-24338, including the unknown-type DAOException
                // above, is rethrown unchanged after logging.
                throw;
            }
        }

        /// <summary>
        /// Builds a CD entry from one row: categories are split into DisclosureSubTypeCodes,
        /// ConfirmationFlag is always false and SecondaryMarketType is "CD". The posting time is
        /// parsed from its string form with DateTime.Parse, so a null or unparsable column throws.
        /// </summary>
        private RecentCDInformation MapBasicRecentCdInformation(IDataRecord reader)
        {
            var result = new RecentCDInformation
            {
                DisclosureType = ContinuingDisclosureTextMapper.MapDatabaseTextToDisclosureType(reader["continuing_disclosure_type"].ToString()),
                PostingDateTime = DateTime.Parse(reader["posting_date_time"].ToString()),
                DocumentId = reader["document_id"].ToString(),
                SubmissionId = reader["submission_id"].ToString(),
                TransactionId = reader["transaction_id"].ToString(),
                IssuerName = reader["issuer_name"].ToString(),
                DisclosureSubTypeCodes = GetDisclosureSubTypeList(reader),
                UserTorrotoId = reader["user_torroto_id"].ToString(),
                ConfirmationFlag = false,
                SecondaryMarketType = "CD",
            };

            // The column check lets procedures that return no updated_flag be mapped without
            // error. IsModified is true only when the value equals the string "Y", so a null gives
            // false; with the switch off, IsModified keeps its default.
            if (_cdAuditEnabled && DBUtil.ReaderContainsFieldName(reader, "updated_flag"))
            {
                result.IsModified = reader["updated_flag"].Equals("Y");
            }

            return result;
        }

        /// <summary>
        /// Adds the fields only search results carry. approx_total must parse as an integer because
        /// .Value is read directly, and cusip6 is copied as text.
        /// </summary>
        private RecentCDInformation MapRecentCdInformationFromReader(IDataRecord reader)
        {
            var rcdi = MapBasicRecentCdInformation(reader);
            rcdi.RecordCount = ValueParser.ParseInteger(reader["approx_total"].ToString()).Value;
            rcdi.Cusip6 = reader["cusip6"].ToString();
            return rcdi;
        }

        /// <summary>
        /// FR counterpart of MapRecentCdInformationFromReader, used by both financial-report
        /// searches.
        /// </summary>
        private RecentCDInformation MapRecentFRInformationFromReader(IDataRecord reader)
        {
            var rcdi = MapBasicRecentFRInformation(reader);
            rcdi.RecordCount = ValueParser.ParseInteger(reader["approx_total"].ToString()).Value;
            rcdi.Cusip6 = reader["cusip6"].ToString();
            return rcdi;
        }

        /// <summary>
        /// Builds an FR entry holding only the posting time, submission, transaction and issuer
        /// name. No disclosure type, document id or user id is set.
        /// </summary>
        private RecentCDInformation MapBasicRecentFRInformation(IDataRecord reader)
        {
            var result = new RecentCDInformation
            {
                PostingDateTime = DateTime.Parse(reader["posting_date_time"].ToString()),
                SubmissionId = reader["submission_id"].ToString(),
                TransactionId = reader["transaction_id"].ToString(),
                IssuerName = reader["issuer_name"].ToString(),
            };
            // Unlike the CD mapping, the categories are not split. "A,B" becomes the single entry
            // "A,B" in DisclosureSubTypes, while a CD row gives "A" and "B" in
            // DisclosureSubTypeCodes.
            result.DisclosureSubTypes.Add(reader["disclosure_categories"].ToString());
            result.SecondaryMarketType = "FR";
            return result;
        }

        /// <summary>
        /// Searches CD records by issuer name or issue description. There is no try/catch, so
        /// database errors reach the caller unlogged and are not translated into DAOException.
        /// </summary>
        public List<RecentCDInformation> GetCDsByIssuerNameOrIssueDescription(CDSearchCriteriaForm searchCriteria)
        {
            var results = new List<RecentCDInformation>();

            // Both procedure versions are given the same parameter list; only the name changes
            // with the switch.
            var query = _dropCusip6SeqEnabled
                ? "pkg_cd_submission.sp_cd_search_issuer_v4"
                : "pkg_cd_submission.sp_cd_search_issuer_v3";

            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                using (var sql = connection.CreateCommand())
                {
                    
                    sql.CommandText = query;
                    sql.CommandType = CommandType.StoredProcedure;
                    sql.BindByName();
                    sql.AddParameter("p_disclosure_type", ODT.VARCHAR2, searchCriteria.DisclosureType);
                    sql.AddParameter("p_disclosure_category", ODT.VARCHAR2, searchCriteria.DisclosureCategory);
                    sql.AddParameter("p_cusip6", ODT.VARCHAR2, searchCriteria.CUSIP6);
                    sql.AddParameter("p_state", ODT.VARCHAR2, searchCriteria.State);
                    sql.AddParameter("p_from_date", ODT.DATE, searchCriteria.PeriodDateBegin);
                    sql.AddParameter("p_to_date", ODT.DATE, searchCriteria.PeriodDateEnd);
                    sql.AddParameter("p_cusip9", ODT.VARCHAR2, searchCriteria.CUSIP9);
                    sql.AddParameter("p_posting_from_date", ODT.DATE, searchCriteria.PostingDateBegin);
                    sql.AddParameter("p_posting_to_date", ODT.DATE, searchCriteria.PostingDateEnd);
                    sql.AddParameter("p_issuer_name", ODT.VARCHAR2, searchCriteria.IssuerNameSearchTerm);
                    sql.AddParameter("p_issue_desc", ODT.VARCHAR2, searchCriteria.IssueDescriptionSearchTerm);
                    sql.AddParameter("p_assoc_security_type", ODT.VARCHAR2, searchCriteria.SecurityType);
                    sql.AddParameter("p_sort_field", ODT.VARCHAR2, searchCriteria.SortExpression);
                    sql.AddParameter("p_sort_direction", ODT.VARCHAR2, searchCriteria.SortDirection);
                    // Row bounds are passed as nullable decimals here, while the other searches
                    // pass the form values as they stand.
                    sql.AddParameter("p_row_min", ODT.NUMBER, (decimal?)searchCriteria.MinRowNum);
                    sql.AddParameter("p_row_max", ODT.NUMBER, (decimal?)searchCriteria.MaxRowNum);
                    sql.AddOutputParameter("p_disclosure_list", ODT.REF_CURSOR);
                    sql.AddOutputParameter("p_db_result", ODT.NUMBER);

                    using (var reader = sql.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            results.Add(MapRecentCdInformationFromReader(reader));
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Splits on commas without trimming, so "A, B" yields "A" and " B". A null or empty column
        /// yields a list holding one empty string.
        /// </summary>
        private static List<string> GetDisclosureSubTypeList(IDataRecord reader)
        {
            var categories = reader["disclosure_categories"].ToString().Split(',');
            var results = new List<string>(categories);
            return results;
        }

        /// <summary>
        /// Searches financial reports. The form's posting dates are sent as the update-date range
        /// and DisclosureCategory is sent as the report category.
        /// </summary>
        public List<RecentCDInformation> GetFRSByDatesOnly(CDSearchCriteriaForm searchCriteria)
        {
            try
            {
                var results = new List<RecentCDInformation>();
                using (IDbConnection connection = Database.Instance.ReadConnection)
                {
                    connection.Open();
                    using (IDbCommand sql = connection.CreateCommand())
                    {

                        sql.CommandText = "pkg_financial_report.sp_fnclrpt_search";
                        sql.CommandType = CommandType.StoredProcedure;
                        sql.BindByName();
                        sql.AddParameter("p_fnclrpt_category", ODT.VARCHAR2, searchCriteria.DisclosureCategory);
                        sql.AddParameter("p_update_from_date", ODT.DATE, searchCriteria.PostingDateBegin);
                        sql.AddParameter("p_update_to_date", ODT.DATE, searchCriteria.PostingDateEnd);
                        sql.AddParameter("p_assoc_security_type", ODT.VARCHAR2, searchCriteria.SecurityType);
                        sql.AddParameter("p_cusip6", ODT.VARCHAR2, searchCriteria.CUSIP6);
                        sql.AddParameter("p_cusip9", ODT.VARCHAR2, searchCriteria.CUSIP9);
                        sql.AddParameter("p_state", ODT.VARCHAR2, searchCriteria.State);
                        sql.AddParameter("p_row_min", ODT.NUMBER, searchCriteria.MinRowNum);
                        sql.AddParameter("p_row_max", ODT.NUMBER, searchCriteria.MaxRowNum);
                        sql.AddParameter("p_sort_field", ODT.VARCHAR2, searchCriteria.SortExpression);
                        sql.AddParameter("p_sort_direction", ODT.VARCHAR2, searchCriteria.SortDirection);
                        sql.AddOutputParameter("p_fnclrpt_list", ODT.REF_CURSOR);
                        sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                        using (IDataReader reader = sql.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Each row goes through the FR mapping plus RecordCount and
                                // Cusip6.
                                results.Add(MapRecentFRInformationFromReader(reader));
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Error("RecentCDDAO.GetFRSByDatesOnly", ex);
                if (ex.Message.Contains("ORA-24338"))
                {
                    throw new DAOException("You must include at least one date in the search criteria.");
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Financial-report search by issuer text. It reads searchCriteria.IssuerName rather than
        /// the IssuerNameSearchTerm used by the CD issuer search, and the procedure version follows
        /// the DropCusip6Seq switch.
        /// </summary>
        public List<RecentCDInformation> GetFRSByIssuerName(CDSearchCriteriaForm searchCriteria)
        {
            try
            {
                var query = _dropCusip6SeqEnabled
                    ? "pkg_financial_report.sp_fnclrpt_search_issuer_v3"
                    : "pkg_financial_report.sp_fnclrpt_search_issuer_v2";

                var results = new List<RecentCDInformation>();
                using (IDbConnection connection = Database.Instance.ReadConnection)
                {
                    connection.Open();
                    using (IDbCommand sql = connection.CreateCommand())
                    {
                        sql.CommandText = query;
                        sql.CommandType = CommandType.StoredProcedure;
                        sql.BindByName();
                        sql.AddParameter("p_fnclrpt_category", ODT.VARCHAR2, searchCriteria.DisclosureCategory);
                        sql.AddParameter("p_update_from_date", ODT.DATE, searchCriteria.PostingDateBegin);
                        sql.AddParameter("p_update_to_date", ODT.DATE, searchCriteria.PostingDateEnd);
                        sql.AddParameter("p_assoc_security_type", ODT.VARCHAR2, searchCriteria.SecurityType);
                        sql.AddParameter("p_cusip6", ODT.VARCHAR2, searchCriteria.CUSIP6);
                        sql.AddParameter("p_cusip9", ODT.VARCHAR2, searchCriteria.CUSIP9);
                        sql.AddParameter("p_state", ODT.VARCHAR2, searchCriteria.State);
                        sql.AddParameter("p_issuer_text", ODT.VARCHAR2, searchCriteria.IssuerName);
                        sql.AddParameter("p_row_min", ODT.NUMBER, searchCriteria.MinRowNum);
                        sql.AddParameter("p_row_max", ODT.NUMBER, searchCriteria.MaxRowNum);
                        sql.AddParameter("p_sort_field", ODT.VARCHAR2, searchCriteria.SortExpression);
                        sql.AddParameter("p_sort_direction", ODT.VARCHAR2, searchCriteria.SortDirection);
                        sql.AddOutputParameter("p_fnclrpt_list", ODT.REF_CURSOR);
                        sql.AddOutputParameter("p_db_result", ODT.NUMBER);
                        using (IDataReader reader = sql.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                results.Add(MapRecentFRInformationFromReader(reader));
                            }
                        }
                    }
                }

                return results;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Error("Error retrieving GetCDsByDatesOnly_CUSIP9", ex);
                // As in the other date searches, ORA-24338 becomes the missing-date DAOException
                // and everything else is rethrown.
                if (ex.Message.Contains("ORA-24338"))
                {
                    throw new DAOException("You must include at least one date in the search criteria.");
                }
                throw;
            }
        }
    }
}
