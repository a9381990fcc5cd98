/*
 * Reads security and issue data through stored procedures and turns each result row into
 * SecurityIssueDTO, PPNiidsDataDTO, Security or availability objects. Each querying method opens
 * its own read connection from Database.Instance, binds parameters by name and reads rows through
 * ExecuteReader. The using blocks dispose the connection, command and reader on exit, so calls
 * share no connection state. Rows from the joined submission and security master data are mapped
 * by GetSecurityIssueFromReader with SetDatedDate; rows from security master only are mapped by
 * SetCommonSecurityMasterFields. The one piece of instance state, the feature switch, is consulted
 * only by GetSecurityIssueDTOsByIssueHashId, where it picks the procedure and whether rating
 * columns are read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.DataAccess.DTO;
using Emma.Config;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Most query methods are static and touch no instance state; only GetSecurity,
    /// GetSubmitterSecuritiesByIssueHashId, GetSecurityIssueDTOsByIssueHashId,
    /// GetNiidsSecuritiesWithoutNiidsRollup and GetHasArsHasVrdoHasArd need an instance.
    /// </summary>
    public class SecurityDAO : ISecurityDAO
    {
        /// <summary>
        /// Read by GetSecurityIssueDTOsByIssueHashId when the command is built and again for every
        /// row, with the "CsmIssueDetailRating" key.
        /// </summary>
        private readonly IFeatureSetSwitch _featureSetSwitch;

        public SecurityDAO(IFeatureSetSwitch featureSetSwitch)
        {
            _featureSetSwitch = featureSetSwitch;
        }

        /// <summary>
        /// Chains to the injecting constructor with a new FeatureSetSwitch;
        /// SecuritySearchInformationDAO creates its instances this way.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SecurityDAO(): this(new FeatureSetSwitch())
        { }

        /// <summary>
        /// Returns one DTO per row of the issuer cusip procedure, with Cusip left null when the
        /// rebuilt nine-character value fails validation; an issuer with no rows gives an empty
        /// list.
        /// </summary>
        public static List<SecurityIssueDTO> GetSecurityIssueDTOsByCusip6(string cusip6)
        {
            var securityIssues = new List<SecurityIssueDTO>();
            using(IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using(IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_issuer.sp_get_issuer_cusips";
                    cmd.CommandType = CommandType.StoredProcedure;
                    // Name binding lets the parameters below be matched by name rather than by the
                    // order they are added.
                    cmd.BindByName(true);
                    cmd.AddParameter("p_cusip6", ODT.Varchar2, cusip6);
                    // The procedure returns its rows through this ref-cursor output, and
                    // ExecuteReader reads from it.
                    cmd.AddOutputParameter("p_cusip_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using(IDataReader reader = cmd.ExecuteReader())
                    {
                        // The reader is consumed completely inside the helper, which must finish
                        // before the using block disposes it.
                        DAO.SecurityDAO.BuildSecurityIssuesFromReader(reader, securityIssues);
                    }
                }
                return securityIssues;
            }
        }

        /// <summary>
        /// Returns null when the joined lookup finds no row for the cusip; otherwise the flat DTO
        /// is mapped into the Security model tree by IssueSecurityTreeMapper.
        /// </summary>
        public Security GetSecurity(string cusip9)
        {
            Security security = null;
            SecurityIssueDTO securityIssueDto = GetSecurityIssueDTOFromSubmissionAndSMJoin(cusip9);
            if (securityIssueDto != null)
            {
                security = IssueSecurityTreeMapper.ToModel(securityIssueDto);
            }
            return security;
        }
        /// <summary>
        /// Both returned lists are filled in the same order from the same DTOs, so the n-th
        /// SubmitterSecurity wraps the very Security object at index n of securities.
        /// </summary>
        public List<SubmitterSecurity> GetSubmitterSecuritiesByIssueHashId(string issueHashId, out List<Security> securities)
        {
            // Create and return a list of SubmitterSecurity objects.
            // One for each cusip6 associated with the provided issueHashId
            var submitterSecurities = new List<SubmitterSecurity>();
            // The out list is created before the query, so callers get an empty list rather than
            // null when the hash matches nothing.
            securities = new List<Security>();
            // These DTOs come from security master rows only and are marked InSubmission false.
            var securityIssueDtos = GetSecurityIssueDTOsByIssueHashId(issueHashId);
            foreach (var securityIssueDto in securityIssueDtos)
            {
                var security = IssueSecurityTreeMapper.ToModel(securityIssueDto);
                submitterSecurities.Add(new SubmitterSecurity(security));
                securities.Add(security);
            }
            return submitterSecurities;
        }

        /// <summary>
        /// This method retrieves the list of cusips for an issue from the security master using the given FC issue hash
        /// </summary>
        public List<SecurityIssueDTO> GetSecurityIssueDTOsByIssueHashId(string issueHashId)
        {
            List<SecurityIssueDTO> securityIssues = new List<SecurityIssueDTO>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // With the flag on, the v2 procedure is called; with it off, the older
                    // procedure is called and the rating columns below are read from its rows.
                    cmd.CommandText = _featureSetSwitch.IsEnabled("CsmIssueDetailRating") ? "pkg_issue.sp_get_issue_sm_cusips_dsa_v2" : "pkg_issue.sp_get_issue_sm_cusips_dsa";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_issue_hash", ODT.Varchar2, issueHashId);
                    cmd.AddOutputParameter("p_cusip_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SecurityIssueDTO securityIssue = new SecurityIssueDTO();
                            SetCommonSecurityMasterFields(reader, securityIssue);
                            // Rating fields are filled only in the flag-off case; with the flag on
                            // they keep whatever SecurityIssueDTO sets by default.
                            if (!_featureSetSwitch.IsEnabled("CsmIssueDetailRating"))
                            {
                                securityIssue.FitchRating = reader["fitch_rating_lt"].ToString();
                                securityIssue.FitchRatingValue = ValueParser.ParseInteger(reader["fitch_rating_value"].ToString());
                                securityIssue.SnpRating = reader["snp_rating_lt"].ToString();
                                securityIssue.SnpRatingValue = ValueParser.ParseInteger(reader["snp_rating_value"].ToString());
                                securityIssue.KrollRating = reader["kroll_lt_rating"].ToString();
                                securityIssue.KrollRatingValue = ValueParser.ParseInteger(reader["kroll_lt_rating_code"].ToString());
                                securityIssue.MoodysRating = reader["moodys_lt_rating"].ToString();
                                securityIssue.MoodysRatingValue = ValueParser.ParseInteger(reader["moodys_lt_rating_code"].ToString());
                            }
                            // Marks rows from this hash lookup as security master data, in
                            // contrast to GetSecurityIssueDTOsFromSecurityMasterByIssueId, which
                            // sets true.
                            securityIssue.InSubmission = false;
                            securityIssues.Add(securityIssue);
                        }
                    }
                }
                return securityIssues;
            }
        }

        /// <summary>
        /// Looks up one cusip in the joined submission and security master procedure and returns
        /// null when the cursor is empty.
        /// </summary>
        public static SecurityIssueDTO GetSecurityIssueDTOFromSubmissionAndSMJoin(string cusip9)
        {
            SecurityIssueDTO securityIssueDto = null;
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_cusip.sp_get_full_cusip_detail";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_cusip", ODT.Varchar2, cusip9);
                    cmd.AddOutputParameter("p_cusip_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // Only the first row is read; any further rows the procedure returns are
                        // ignored.
                        if (reader.Read())
                        {
                            // The shared mapper fills the issue-level fields first; the lines
                            // after it add fields found only in this procedure's cursor.
                            securityIssueDto = GetSecurityIssueFromReader(reader);
                            securityIssueDto.ClosingDate = ValueParser.ParseDate(reader["closing_date"].ToString());
                            // Cusip is taken from the caller's argument rather than from a column,
                            // so the DTO always carries the cusip that was asked for.
                            securityIssueDto.Cusip = cusip9;
                            securityIssueDto.TransactionId = reader["transaction_id"].ToString();
                            securityIssueDto.SubmissionId = reader["submission_id"].ToString();
                            securityIssueDto.SettledDate = ValueParser.ParseDate(reader["settlement_date"].ToString());
                            securityIssueDto.UnderWrittenStatus = reader["underwritten_status"].ToString();
                            securityIssueDto.OriginalDatedDate = ValueParser.ParseDate(reader["original_dated_date"].ToString());
                            securityIssueDto.IssueType = reader["issue_type"].ToString();
                            // Only the exact string "Y" counts as true; any other value, including
                            // a null column, gives false.
                            securityIssueDto.ChangeInCusipFlag = reader["change_in_cusip_flag"].ToString() == "Y";
                            securityIssueDto.WebAnalytics1 = reader["web_analytics_1"].ToString();
                            securityIssueDto.WebAnalytics2 = reader["web_analytics_2"].ToString();
                            securityIssueDto.WebAnalytics3 = reader["web_analytics_3"].ToString();
                            // A row counts as in submission when the submission-side cusip_issuer
                            // column is not null, the same column whose null makes
                            // GetSecurityIssueFromReader fall back to sm_cusip_issuer.
                            securityIssueDto.InSubmission = reader["cusip_issuer"] != DBNull.Value;
                            securityIssueDto.NiidsInitialOfferingPrice = ValueParser.ParseFloat(reader["niids_initial_offering_price"].ToString());
                            securityIssueDto.NiidsInitialOfferingYield = ValueParser.ParseFloat(reader["niids_initial_offering_yield"].ToString());
                            // These two dates go through DBUtil.GetDateIfFieldPresent instead of
                            // indexing the column directly as the other fields do.
                            securityIssueDto.FormalAwardSaleDateTime = DBUtil.GetDateIfFieldPresent(reader, "subm_formal_award_date");
                            securityIssueDto.FirstExecutionDateAndTime = DBUtil.GetDateIfFieldPresent(reader, "subm_first_execution_date");
                        }
                    }
                }
                return securityIssueDto;
            }
        }
        /// <summary>
        ///  Get the security master cusips based on issue id
        /// </summary>
        /// <param name="issueid"></param>
        /// <returns></returns>
        public static List<SecurityIssueDTO> GetSecurityIssueDTOsFromSecurityMasterByIssueId(string issueid)
        {
            List<SecurityIssueDTO> subm_securities = new List<SecurityIssueDTO>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    // The rows are mapped by SetCommonSecurityMasterFields alone, so issue-level
                    // fields such as IssueHash and LegalIssuerName are not set here.
                    cmd.CommandText = "pkg_issue.sp_get_sm_cusip_detail";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_issue_id", ODT.Varchar2, issueid);
                    cmd.AddOutputParameter("p_cusip_detail", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            SecurityIssueDTO securityIssue = new SecurityIssueDTO();
                            SetCommonSecurityMasterFields(reader, securityIssue);
                            // Set to true for every row from this issue-id lookup, unlike the hash
                            // lookup, which sets false.
                            securityIssue.InSubmission = true;
                            subm_securities.Add(securityIssue);
                        }
                    }
                }
            }
            return subm_securities;
        }

        /// <summary>
        /// Maps the column set shared by the security master procedures; the caller creates the DTO
        /// and sets InSubmission afterwards.
        /// </summary>
        private static void SetCommonSecurityMasterFields(IDataRecord reader, SecurityIssueDTO securityIssueDTO)
        {
            securityIssueDTO.Cusip = reader["cusip"].ToString();
            securityIssueDTO.CusipIssue = reader["cusip_issue"].ToString();
            // Cusip6 is read straight from cusip_issuer here, with no fallback to a security
            // master column as in GetSecurityIssueFromReader.
            securityIssueDTO.Cusip6 = reader["cusip_issuer"].ToString();
            securityIssueDTO.DatedDateKBS = ValueParser.ParseDate(reader["dated_date_kbs"].ToString());
            securityIssueDTO.DatedDateCSB = ValueParser.ParseDate(reader["dated_date_csb"].ToString());
            securityIssueDTO.CouponKBS = ValueParser.ParseDouble(reader["coupon_kbs"].ToString());
            securityIssueDTO.CouponCSB = ValueParser.ParseDouble(reader["coupon_csb"].ToString());
            securityIssueDTO.SettledDate = ValueParser.ParseDate(reader["off_settle_date"].ToString());
            securityIssueDTO.ReofferingPrice = ValueParser.ParseDouble(reader["reoffering_price"].ToString());
            securityIssueDTO.ReofferingYield = ValueParser.ParseDouble(reader["reoffering_yield"].ToString());
            securityIssueDTO.PricedToCallPrice = ValueParser.ParseDouble(reader["priced_to_call_price"].ToString());
            securityIssueDTO.PricedToCallYield = ValueParser.ParseDouble(reader["priced_to_call_yield"].ToString());
            securityIssueDTO.SecurityDescriptionKBS = reader["issue_desc_kbs"].ToString();
            securityIssueDTO.PrincipalAmountSM = ValueParser.ParseDecimal(reader["maturity_principal_amt"].ToString());
            securityIssueDTO.SecurityDescriptionKBS = reader["issue_desc_kbs"].ToString();
            securityIssueDTO.SecurityDescriptionCSB = reader["issue_desc_csb"].ToString();
            securityIssueDTO.MaturityDateKBS = ValueParser.ParseDate(reader["maturity_date_kbs"].ToString());
            securityIssueDTO.MaturityDateCSB = ValueParser.ParseDate(reader["maturity_date_csb"].ToString());
            securityIssueDTO.InterestRateType = reader["interest_type"].ToString();
        }

        /// <summary>
        /// Builds bare Security objects holding just the two cusip values for each cusip the group
        /// procedure returns under the given issuer.
        /// </summary>
        public static List<Security> GetSecuritiesByCusip6ForGroup(string cusip6,string groupId)
        {
            List<Security> securities = new List<Security>();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_cd_submission.sp_get_group_cusips";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_group_id", ODT.Varchar2, groupId);
                    cmd.AddParameter("p_cusip6", ODT.Varchar2, cusip6);
                    cmd.AddOutputParameter("p_cusip_list", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Cusip6 comes from the argument, not the row, so every result carries
                            // the cusip6 that was passed in.
                            var security = new Security()
                            {
                                Cusip9 = reader["cusip"].ToString(),
                                Cusip6 = cusip6
                            };
                            securities.Add(security);
                        }
                    }
                }
            }
            return securities;
        }

        /// <summary>
        /// This method evaluates a List of SecurityIssueDTOs that already in the reader without the
        /// associated Cusips.  It will set on the securityIssuesDTO the cusips. If a valid cusip is
        /// created (based on cusip6, cusip issue and cusip checksum), it will be added to the
        /// securityIssuesDTO, if not the cusip will be left off
        /// </summary>
        /// <param name="reader">the reader that holds the association of security to cusip</param>
        /// <param name="securityIssues">the list of securityIssueDTOs that have been initialized without cusips</param>
        private static void BuildSecurityIssuesFromReader(IDataReader reader, ICollection<SecurityIssueDTO> securityIssues)
        {
            // Reads until the cursor is exhausted, adding one DTO per row; an empty cursor leaves
            // the collection unchanged.
            while (reader.Read())
            {
                var securityIssue = GetSecurityIssueFromReader(reader);
                // The check digit comes from its own column, and Cusip6 and CusipIssue have
                // already been resolved with their security master fallbacks.
                securityIssue.CheckDigit = reader["cusip_check_digit"].ToString();
                // For example, a six-character issuer part, a two-character issue part and a
                // one-character check digit concatenate into a nine-character candidate.
                var testCusip = string.Format("{0}{1}{2}", securityIssue.Cusip6, securityIssue.CusipIssue, securityIssue.CheckDigit);
                // A candidate that fails IsValidCusip9 is dropped and Cusip stays null; the other
                // fields of the row are still filled and the DTO is still added.
                securityIssue.Cusip = CusipValidator.IsValidCusip9(testCusip, true) ? testCusip : null;
                // CouponCSB is assigned again from the same column that GetSecurityIssueFromReader
                // already read.
                securityIssue.CouponCSB = ValueParser.ParseDouble(reader["coupon_csb"].ToString());
                securityIssue.OriginalCusip9OfRefundedSecurity = reader["refunded_original_cusip"].ToString();
                securityIssue.NewCusip9OfRefundedSecurity = reader["refunded_new_cusip"].ToString();
                securityIssue.NewCusip9OfUnrefundedBalance = reader["unrefunded_new_cusip"].ToString();
                securityIssues.Add(securityIssue);
            }
        }

        /// <summary>
        /// Builds a DTO from a row that holds both submission-side and security-master-side
        /// columns, preferring the submission value where one exists.
        /// </summary>
        private static SecurityIssueDTO GetSecurityIssueFromReader(IDataRecord reader)
        {
            // The cusip parts and the first and last maturity dates take the submission column
            // when it is not DBNull and otherwise the sm_ column; issuer name and issue
            // description instead fall back when the preferred string is null or empty.
            var securityIssueDTO = new SecurityIssueDTO
            {
                Cusip6 = reader["cusip_issuer"] != DBNull.Value ? reader["cusip_issuer"].ToString() : reader["sm_cusip_issuer"].ToString(),
                CusipIssue = reader["cusip_issue"] != DBNull.Value ? reader["cusip_issue"].ToString() : reader["sm_cusip_issue"].ToString(),
                DatedDateKBS = ValueParser.ParseDate(reader["dated_date_kbs"].ToString()),
                DatedDateCSB = ValueParser.ParseDate(reader["dated_date_csb"].ToString()),
                SecurityType = reader["security_type"].ToString(),
                LegalIssueDescription = reader["legal_issue_desc"].ToString(),
                LegalIssuerName = reader["legal_issuer_name"].ToString(),
                SecurityDescriptionKBS = reader["security_desc_kbs"].ToString(),
                SecurityDescriptionCSB = reader["security_desc_csb"].ToString(),
                InitialMaturityDateIssue = (reader["first_maturity_date_issue"] != DBNull.Value) ? ValueParser.ParseDate(reader["first_maturity_date_issue"].ToString()) : ValueParser.ParseDate(reader["first_maturity_date_sm_issue"].ToString()),
                FinalMaturityDateIssue = (reader["last_maturity_date_issue"] != DBNull.Value) ? ValueParser.ParseDate(reader["last_maturity_date_issue"].ToString()) : ValueParser.ParseDate(reader["last_maturity_date_sm_issue"].ToString()),
                IssueId = (reader["issue_id"] == DBNull.Value) ? null : reader["issue_id"].ToString(),
                IssueHash = reader["issue_hash"].ToString(),
                MaturityDateUser = ValueParser.ParseDate(reader["maturity_date_user"].ToString()),
                MaturityDateKBS = ValueParser.ParseDate(reader["maturity_date_kbs"].ToString()),
                MaturityDateCSB = ValueParser.ParseDate(reader["maturity_date_csb"].ToString()),
                InterestRate = ValueParser.ParseDouble(reader["interest_rate"].ToString()),
                InterestRateType = reader["interest_type"].ToString(),
                CouponKBS = ValueParser.ParseDouble(reader["coupon_kbs"].ToString()),
                CouponCSB = ValueParser.ParseDouble(reader["coupon_csb"].ToString()),
                PrincipalAmountSM = ValueParser.ParseDecimal(reader["principal_amt"].ToString()),
                MaturityPrincipalAmountUser = ValueParser.ParseDecimal(reader["maturity_principal_amt"].ToString()),
                InitialOfferingPriceUser = ValueParser.ParseDouble(reader["initial_offering_price"].ToString()),
                ReofferingPrice = ValueParser.ParseDouble(reader["reoffering_price"].ToString()),
                ReofferingYield = ValueParser.ParseDouble(reader["reoffering_yield"].ToString()),
                PricedToCallPrice = ValueParser.ParseDouble(reader["priced_to_call_price"].ToString()),
                PricedToCallYield = ValueParser.ParseDouble(reader["priced_to_call_yield"].ToString()),
                StateCSB = reader["state_csb"].ToString(),
                StateUser = reader["state_user"].ToString(),
                IssuerNameSM = string.IsNullOrEmpty(reader["sm_issuer_name"].ToString()) ? reader["issuer_name_csb"].ToString() : reader["sm_issuer_name"].ToString(),
                IssueDescriptionSM = string.IsNullOrEmpty(reader["sm_issue_desc"].ToString()) ? reader["rollup_issue_desc"].ToString() : reader["sm_issue_desc"].ToString()
            };
            // Must run after SecurityType is set, because SetDatedDate chooses its source columns
            // from that value.
            SetDatedDate(securityIssueDTO, reader);
            return securityIssueDTO;
        }

        /// <summary>
        /// Sets DatedDateIssue from a column chosen by security type.
        /// </summary>
        private static void SetDatedDate(SecurityIssueDTO securityIssueDTO, IDataRecord reader)
        {
            switch (securityIssueDTO.SecurityType)
            {
                // For "CUSIP6" and "NONCUSIP" rows the user-entered issue dated date is taken,
                // with no security master fallback.
                case "CUSIP6":
                case "NONCUSIP":
                    securityIssueDTO.DatedDateIssue = ValueParser.ParseDate(reader["dated_date_user_issue"].ToString());
                    break;
                default:
                    // Every other type, including an empty SecurityType, uses sm_dated_date when
                    // it is not DBNull and otherwise dated_date_sm_issue.
                    securityIssueDTO.DatedDateIssue = reader["sm_dated_date"] != DBNull.Value ? ValueParser.ParseDate(reader["sm_dated_date"].ToString()) : ValueParser.ParseDate(reader["dated_date_sm_issue"].ToString());
                    break;
            }
        }

        /// <summary>
        /// Get NIIDS or NSMS Security Master Data based on a list of Cusip9
        /// DO NOT use rollup maintained client data like dated_date, MaturityDate, IssueDesc, IssuerName,
        /// ReofferingPrice, ReofferingYield, SaleDateAndTime, FirstExecutionDateAndTime
        /// </summary>
        /// <param name="cusip9s"></param>
        /// <param name="splitCusipBatch"></param>
        /// <returns></returns>
        public List<PPNiidsDataDTO> GetNiidsSecuritiesWithoutNiidsRollup(List<string> cusip9s, int splitCusipBatch = 300)
        {
            // One connection and one command serve every batch; only the cusip list parameter
            // changes between executions.
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_niids.sp_get_niids_cusips_norollup";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    // Created with a null value only so that the parameter exists; each batch
                    // assigns the real value before executing.
                    cmd.AddParameter("p_cusip_list", ODT.Varchar2, null);
                    cmd.AddOutputParameter("p_data", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    var dtos = new List<PPNiidsDataDTO>();
                    // splitCusipBatch must be positive for i to advance; an empty cusip9s list
                    // skips the loop and returns an empty list without running the procedure.
                    for (var i = 0; i < cusip9s.Count; i += splitCusipBatch)
                    {
                        // With 650 cusips and the default of 300, i takes 0, 300 and 600, giving
                        // pipe-joined batches of 300, 300 and 50 values.
                        var batch_val = string.Join("|", cusip9s.Skip(i).Take(splitCusipBatch));
                        ((IDbDataParameter)cmd.Parameters["p_cusip_list"]).Value = batch_val;
                        // The procedure runs once per batch, and each reader is disposed before
                        // the next batch reuses the command.
                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var dto = new PPNiidsDataDTO();
                                // The as casts give null for DBNull or for a column of another
                                // type, so absent values become null fields rather than
                                // exceptions.
                                dto.Cusip9 = reader["cusip9"] as string;
                                dto.MaturityDate = reader["maturity_date"] as DateTime?;
                                dto.InitialOfferingPricePercent = reader["initial_offering_price_percent"] as decimal?;
                                dto.InitialOfferingYield = reader["initial_offering_yield"] as decimal?;
                                dto.FormalAwardDateTime = reader["formal_award_date_time"] as DateTime?;
                                dto.FirstTradeExecDateTime = reader["first_trade_exec_date_time"] as DateTime?;
                                dtos.Add(dto);
                            }
                        }
                    }

                    // Sorting by Cusip9 makes the result order independent of the batch split and
                    // of the order the procedure returns rows in.
                    return dtos.OrderBy(c => c.Cusip9).ToList();
                }
            }
        }

        /// <summary>
        /// Reports three availability flags for one security identifier, read from the first row of
        /// the result.
        /// </summary>
        public ArsVrdoArdAvailability GetHasArsHasVrdoHasArd(string securityId)
        {
            var result = new ArsVrdoArdAvailability();
            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_get_has_ars_has_vrdo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    cmd.AddParameter("p_cusip", ODT.Varchar2, securityId);
                    cmd.AddOutputParameter("p_data", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        // When no row comes back, the result is returned with the flags left as
                        // ArsVrdoArdAvailability initialises them.
                        if (reader.Read())
                        {
                            // Each flag is true only for the exact string "Y"; any other value or
                            // a null column gives false.
                            result.HasArs = reader["has_ars"].ToString() == "Y";
                            result.HasVrdo = reader["has_vrdo"].ToString() == "Y";
                            result.HasArd = reader["has_ard"].ToString() == "Y";
                        }
                    }
                }
            }
            return result;
        }

    }
}
