/*
 * Reads G32 disclosure and financial-reporting data for a security from stored procedures in the
 * pkg_g32 package, keyed either by a CUSIP9 or by an issue id. Each public method gets a read
 * connection, binds its input and outputs by name, runs one procedure and maps the rows it
 * returns. The G32SecurityDetail readers fold all rows into one object and pass each row to
 * G32FinancialReportingUtil, which sorts provider rows into a single issuer entry and a list of
 * obligated persons. The financial-reporting readers return one object per row. The
 * declaration-flag readers look only at the first row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using log4net;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Data access functions for G32 Financial Reporting
    /// </summary>
    public class G32FinancialReportingSecurityDAO
    {
        /// <summary>
        /// Check if a CUSIP9 contains at least one G32/Remarketing NCIC combination
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        public static bool IsCusipRemarketingNCIC(string cusip9)
        {
            bool isRemarketingNcic = false;

            // The connection is opened here and disposed when this using block ends, so nothing
            // stays open between calls.
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_is_cusip_remarketing_ncic";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Parameters are bound by name rather than by their position in the command.
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip9", ODT.VARCHAR2, cusip9);
                    // The output is sized to one character, enough for a single-letter flag.
                    var isRemarketingNcicParam = cmd.AddOutputParameter("p_remarketing_ncic_flag", ODT.VARCHAR2, 1);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    cmd.ExecuteNonQuery();

                    // Only an exact "Y" gives true; "N", lower-case "y", an empty value or a null
                    // all give false.
                    isRemarketingNcic = isRemarketingNcicParam.AsString() == "Y";
                }
            }

            return isRemarketingNcic;
        }

        /// <summary>
        /// Get the information of the summary issue info and its providers for a given CUSIP9, 
        /// including and only includes new issues
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        public static G32SecurityDetail GetG32InformationForCusip9NewIssue(string cusip9)
        {
            // Stays null when the procedure returns no rows, so callers get null rather than an
            // empty detail.
            G32SecurityDetail detail = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_g32_cusip9";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip9", ODT.VARCHAR2, cusip9);
                    cmd.AddOutputParameter("p_g32_cusip9_info", ODT.REFCURSOR);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The detail is created on the first row only, and all later rows add
                            // to the same object.
                            if (detail == null)
                            {
                                detail = new G32SecurityDetail();
                                detail.ReportType = "G32_DISCLOSURE";
                            }

                            // These four fields are overwritten by every row, so the values from
                            // the last row read are the ones returned.
                            detail.TransactionId = reader["transaction_id"].ToString();
                            detail.SubmissionId = reader["submission_id"].ToString();
                            // The column is turned into a string before ValueParser parses it.
                            detail.UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString());
                            detail.UpdateUser = reader["update_user"].ToString();

                            // Each row describes one provider, issuer or obligated person, and is
                            // added to the detail here.
                            G32FinancialReportingUtil.BuildIssuerAndObligatedPersonsFromReader(detail, reader);
                        }
                    }

                }

            }

            return detail;
        }

        /// <summary>
        /// Get the information of the summary issue info and its providers for a given CUSIP9, 
        /// including only and includes remarketing NCIC
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        public static G32SecurityDetail GetG32InformationForCusip9RemarketingNCIC(string cusip9)
        {
            // Same mapping as the new-issue reader, but the rows come from the remarketing-NCIC
            // procedure, and the result is null when it returns none.
            G32SecurityDetail detail = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_g32_cusip9_rmkt_ncic";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip9", ODT.VARCHAR2, cusip9);
                    cmd.AddOutputParameter("p_g32_cusip9_info", ODT.REFCURSOR);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The object is created lazily, as in the other G32SecurityDetail
                            // readers, and ReportType is the same fixed value.
                            if (detail == null)
                            {
                                detail = new G32SecurityDetail();
                                detail.ReportType = "G32_DISCLOSURE";
                            }

                            detail.TransactionId = reader["transaction_id"].ToString();
                            detail.SubmissionId = reader["submission_id"].ToString();
                            detail.UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString());
                            detail.UpdateUser = reader["update_user"].ToString();

                            // Provider rows from this procedure go through the same issuer/person
                            // sorting, so only "ISSUER" and "PERSON" rows are kept.
                            G32FinancialReportingUtil.BuildIssuerAndObligatedPersonsFromReader(detail, reader);
                        }
                    }

                }

            }

            return detail;
        }


        /// <summary>
        ///  Get the information of the summary issue and its providers for a new issue given a CUSIP9
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        public List<FinancialReportingSecurityDetail> GetFinancialReportingInformationForCusip9NewIssue(string cusip9)
        {
            // Returns an empty list, never null, when the procedure yields no rows.
            var details = new List<FinancialReportingSecurityDetail>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_fnclrpt_cusip9_nm";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip9", ODT.VARCHAR2, cusip9);
                    cmd.AddOutputParameter("p_fnclrpt_info", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Unlike the G32SecurityDetail readers, rows are not merged: each row
                        // becomes its own FinancialReportingSecurityDetail.
                        while (reader.Read())
                        {
                            // ProviderType is PERSON only when provider_type is exactly "OBLIGOR".
                            // Any other value, such as "ISSUER", "PERSON" or an empty string, maps
                            // to ISSUER. The numeric fiscal fields become null when their columns
                            // are DBNull.
                            FinancialReportingSecurityDetail detail = new FinancialReportingSecurityDetail()
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString()),
                                UpdateUser = reader["update_user"].ToString(),
                                Description = reader["disclosure_description"].ToString(),
                                FiscalYearEndDay = G32FinancialReportingUtil.DBFieldToNullableInt(reader["fiscal_year_end_day"]),
                                FiscalYearEndMonth = G32FinancialReportingUtil.DBFieldToNullableInt(reader["fiscal_year_end_month"]),
                                DaysAfterFiscalYearEnd = G32FinancialReportingUtil.DBFieldToNullableInt(reader["days_after_fiscal_year_end"]),
                                GaapAdditionalInformation = reader["gaap_addl_information"].ToString(),
                                GaapType = reader["gaap_type"].ToString(),
                                OrganizationUrl = reader["organization_url"].ToString(),
                                OrganizationUrlAdditionalInformation = reader["organization_addl_information"].ToString(),
                                ReportingAdditionalInformation = reader["reporting_addl_information"].ToString(),
                                SubmissionStatus = reader["submission_status"].ToString(),
                                ProviderType = (reader["provider_type"].ToString() == "OBLIGOR") ? CDUndertakingProviderType.PERSON : CDUndertakingProviderType.ISSUER,
                                PrincipalTorrotoId = reader["principal_torroto_id"].ToString(),
                            };

                            // Rows keep the order in which the cursor returned them.
                            details.Add(detail);
                        }

                    }
                }
            }

            return details;
        }

        /// <summary>
        /// Gets the g32 declaration flag for cusip9.
        /// </summary>
        public static bool? GetG32DeclarationFlagForNewIssueByCusip9(string cusip9)
        {
            // Null is returned both when the cursor has no row and when the flag column is DBNull,
            // so callers cannot tell these cases apart.
            bool? g32DeclarationFlag = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_g32_decl_flag_cusip9";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip9", ODT.VARCHAR2, cusip9); 
                    cmd.AddOutputParameter("p_g32_decl_info", ODT.REFCURSOR);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first row is read; any further rows are ignored.
                        if (reader.Read())
                        {
                            // A DBNull column gives null. Otherwise the value is compared to "Y"
                            // case-sensitively, so "Y" gives true and "N" or "y" give false.
                            g32DeclarationFlag = reader["g32_declaration_flag"] == DBNull.Value ? (bool?)null
                                : reader["g32_declaration_flag"].ToString().Equals("Y");
                        }
                    }
                }
            }

            return g32DeclarationFlag;
        }

        /// <summary>
        /// Gets the g32 declaration flag for cusip9.
        /// </summary>
        public static bool? GetG32DeclarationFlagForRemarketingNCICByCusip9(string cusip9)
        {
            // Same three-state result as the new-issue flag reader: true, false, or null for no
            // row or a DBNull flag.
            bool? g32DeclarationFlag = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_g32_decl_f_rmkt_ncic_c9";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip9", ODT.VARCHAR2, cusip9);
                    cmd.AddOutputParameter("p_g32_decl_info", ODT.REFCURSOR);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // As with the other flag readers, only the first row of the cursor counts.
                        if (reader.Read())
                        {
                            g32DeclarationFlag = reader["g32_declaration_flag"] == DBNull.Value ? (bool?)null
                                : reader["g32_declaration_flag"].ToString().Equals("Y");
                        }
                    }
                }
            }

            return g32DeclarationFlag;
        }

        /// <summary>
        /// Gets the g32 declaration flag by issue id.
        /// </summary>
        public static bool? GetG32DeclarationFlagByIssueId(string issueId)
        {
            // Looks the flag up by issue id instead of CUSIP9. The result is null when the
            // procedure returns no row.
            bool? g32DeclarationFlag = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_g32_decl_flag_issue";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId); 
                    cmd.AddOutputParameter("p_g32_decl_info", ODT.REFCURSOR);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // A DBNull flag gives null and an exact "Y" gives true. Every other
                            // value gives false.
                            g32DeclarationFlag = reader["g32_declaration_flag"] == DBNull.Value ? (bool?)null
                                : reader["g32_declaration_flag"].ToString().Equals("Y");
                        }
                    }
                }
            }

            return g32DeclarationFlag;
        }

        /// <summary>
        /// Get the information of the summary issue info and its providers for a given issue id
        /// </summary>
        /// <param name="issueId"></param>
        /// <returns></returns>
        public static G32SecurityDetail GetG32InformationForIssue(string issueId)
        {
            // Returns null when no rows come back. Otherwise it returns one detail built from
            // every row of the issue cursor.
            G32SecurityDetail detail = null;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_g32_issue";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId);
                    cmd.AddOutputParameter("p_g32_issue_info", ODT.REFCURSOR);

                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Created on the first row. ReportType is set to the same fixed string
                            // as in the CUSIP9 readers.
                            if (detail == null)
                            {
                                detail = new G32SecurityDetail();
                                detail.ReportType = "G32_DISCLOSURE";
                            }

                            // Overwritten on every row, so the last row's transaction, submission
                            // and update values are kept.
                            detail.TransactionId = reader["transaction_id"].ToString();
                            detail.SubmissionId = reader["submission_id"].ToString();
                            detail.UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString());
                            detail.UpdateUser = reader["update_user"].ToString();

                            // Each row may add the issuer entry or one more obligated person to
                            // the detail.
                            G32FinancialReportingUtil.BuildIssuerAndObligatedPersonsFromReader(detail, reader);
                        }
                    }

                }

            }

            return detail;
        }

        /// <summary>
        ///  Get the information of the summary issue and its providers given an issueId
        /// </summary>
        /// <param name="issueId"></param>
        /// <returns></returns>
        public List<FinancialReportingSecurityDetail> GetFinancialReportingInformationForIssue(string issueId)
        {
            // Starts empty, so an issue with no rows yields an empty list.
            var details = new List<FinancialReportingSecurityDetail>();

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_g32.sp_get_fnclrpt_issue_nm";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId);
                    cmd.AddOutputParameter("p_fnclrpt_info", ODT.REFCURSOR);
                    cmd.AddOutputParameter("p_db_result", ODT.NVARCHAR2);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Uses the same column mapping as the CUSIP9 new-issue reader,
                            // including the rule that only "OBLIGOR" maps to PERSON.
                            FinancialReportingSecurityDetail detail = new FinancialReportingSecurityDetail()
                            {
                                TransactionId = reader["transaction_id"].ToString(),
                                SubmissionId = reader["submission_id"].ToString(),
                                UpdateDate = ValueParser.ParseDate(reader["update_date_time"].ToString()),
                                UpdateUser = reader["update_user"].ToString(),
                                Description = reader["disclosure_description"].ToString(),
                                FiscalYearEndDay = G32FinancialReportingUtil.DBFieldToNullableInt(reader["fiscal_year_end_day"]),
                                FiscalYearEndMonth = G32FinancialReportingUtil.DBFieldToNullableInt(reader["fiscal_year_end_month"]),
                                DaysAfterFiscalYearEnd = G32FinancialReportingUtil.DBFieldToNullableInt(reader["days_after_fiscal_year_end"]),
                                GaapAdditionalInformation = reader["gaap_addl_information"].ToString(),
                                GaapType = reader["gaap_type"].ToString(),
                                OrganizationUrl = reader["organization_url"].ToString(),
                                OrganizationUrlAdditionalInformation = reader["organization_addl_information"].ToString(),
                                ReportingAdditionalInformation = reader["reporting_addl_information"].ToString(),
                                SubmissionStatus = reader["submission_status"].ToString(),
                                ProviderType = (reader["provider_type"].ToString() == "OBLIGOR") ? CDUndertakingProviderType.PERSON : CDUndertakingProviderType.ISSUER,
                                PrincipalTorrotoId = reader["principal_torroto_id"].ToString(),
                            };

                            // One entry is added per row, so repeated rows produce repeated
                            // entries.
                            details.Add(detail);
                        }

                    }
                }
            }

            return details;
        }
    }

    /// <summary>
    /// Utility functions related to G32FinancialReportingDAO
    /// </summary>
    internal static class G32FinancialReportingUtil
    {
        /// <summary>
        /// Builds the Issuer and obligated provider(s) from the reader.
        /// </summary>
        public static void BuildIssuerAndObligatedPersonsFromReader(G32SecurityDetail detail, IDataReader reader)
        {
            // The row's provider_type decides where its schedule goes. Values other than "ISSUER"
            // or "PERSON" add nothing beyond the transaction fields the caller already set.
            string providerType = reader["provider_type"].ToString();

            if (providerType == "ISSUER")
            {
                // issuer entry is unique, should only get retrieved once - fail-safe against multiple records
                if (detail.G32IssuerCdUndertakingInfo == null)
                {
                    // The issuer's schedule is built only while no issuer entry exists, so the
                    // first "ISSUER" row read is the one kept.
                    CDUndertakingInfo issuerInfo = new CDUndertakingInfo();
                    issuerInfo.ProviderType = CDUndertakingProviderType.ISSUER;

                    BuildG32ScheduleFromReader(reader, issuerInfo);

                    detail.G32IssuerCdUndertakingInfo = issuerInfo;
                }
            }
            else if (providerType == "PERSON")
            {
                // Every "PERSON" row adds a new entry, with no duplicate check: two identical rows
                // produce two obligated persons.
                CDUndertakingInfo obligorInfo = new CDUndertakingInfo();
                obligorInfo.ProviderType = CDUndertakingProviderType.PERSON;

                BuildG32ScheduleFromReader(reader, obligorInfo);

                // The list must already be non-null on the detail passed in, because entries are
                // appended without creating it.
                detail.G32ObligatedPersonCdUndertakingInfo.Add(obligorInfo);
            }

        }

        /// <summary>
        /// Builds the g32 schedule.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="cdUndertakingInfo">The cd undertaking info.</param>
        private static void BuildG32ScheduleFromReader(IDataReader reader, CDUndertakingInfo cdUndertakingInfo)
        {
            // The provider's display name comes from disclosure_provider_text. A DBNull value
            // gives an empty string.
            cdUndertakingInfo.Name = reader["disclosure_provider_text"].ToString();

            // The filing day, filing month and fiscal year-end fields each map a DBNull or empty
            // column to null and a numeric string to its int value.
            cdUndertakingInfo.FilingOnDay = DBFieldToNullableInt(reader["filing_on_day"]);

            cdUndertakingInfo.FilingOnMonth = DBFieldToNullableInt(reader["filing_on_month"]);

            cdUndertakingInfo.FiscalYearEndMonth = DBFieldToNullableInt(reader["fiscal_year_end_month"]);

            cdUndertakingInfo.FiscalYearEndDay = DBFieldToNullableInt(reader["fiscal_year_end_day"]);

            // The count and its units are read separately. For example, a count of 120 with units
            // "DAYS" would be stored as 120 and "DAYS".
            cdUndertakingInfo.FilingAfterFiscalCount = DBFieldToNullableInt(reader["filing_after_fiscal_count"]);

            // The units are kept as raw text, with no parsing. DBNull becomes an empty string, not
            // null.
            cdUndertakingInfo.FilingAfterFiscalUnits = reader["filing_after_fiscal_units"].ToString();
        }

        /// <summary>
        /// Returns a nullable int if the dbField is not empty, or null
        /// </summary>
        public static int? DBFieldToNullableInt(object dbField)
        {
            // DBNull.Value converts to an empty string and gives null, and "30" gives 30. A
            // non-integer string such as "3.5" or one of only spaces makes Int32.Parse throw
            // FormatException, and a C# null argument throws before parsing.
            return !String.IsNullOrEmpty(dbField.ToString()) ? (int?)Int32.Parse(dbField.ToString()) : null;
        }
    }
}
