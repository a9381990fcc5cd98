/*
 * Searches rate-reset market activity for one of two security kinds, choosing one of two stored
 * procedures by criteria.SearchType and mapping every returned row to a RateResetMarketActivity.
 * Filters are bound in three groups: ones only the ARS procedure takes, ones only the other
 * procedure takes, and a shared set of reset, maturity and rate ranges. Each range arrives as a
 * begin/end string pair; FirstOrSecond fills an empty bound from the other one, and AsDateTime or
 * AsDecimal turns a still-empty value into a null parameter. The row cap comes from configuration
 * at construction and can be replaced through MaxRows before a search.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using Configuration = Emma.Config.Configuration;

namespace NorroRen.Business.DataAccess.DAO
{
    public class ArsVrdoDao : IArsVrdoDao
    {
        /// <summary>
        /// Fallback row cap, used only when the configured SearchMaxRows converts to 0.
        /// </summary>
        private const int MAXROWS = 3000;

        /// <summary>
        /// Row cap sent as p_row_max on every search made by this instance.
        /// </summary>
        private int _maxRows;
        /// <summary>
        /// Write-only; a value set here replaces the configured cap for later searches and is
        /// passed through as is, including 0 or negative values.
        /// </summary>
        public int MaxRows
        {
            set
            {
                _maxRows = value;
            }
        }

        /// <summary>
        /// Uses the global configuration singleton; the other constructor lets a caller supply its
        /// own configuration.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ArsVrdoDao() : this(Configuration.Instance) { }

        public ArsVrdoDao(IConfiguration configuration)
        {
            // Convert.ToInt32 turns a null setting into 0, which the next check replaces with
            // 3000; a non-numeric value throws FormatException here.
            _maxRows = Convert.ToInt32(configuration.Properties["SearchMaxRows"]);
            if (_maxRows == 0)
            {
                _maxRows = MAXROWS;
            }
        }

        /// <summary>
        /// Opens its own read connection, so each call is independent. Row columns and output
        /// columns both differ by search type, so the same SearchType test appears in parameter
        /// binding and again in row mapping.
        /// </summary>
        public List<RateResetMarketActivity> ArsVrdoSearch(ArsVrdoSearchCriteriaForm criteria)
        {
            var list = new List<RateResetMarketActivity>();
            using (IDbConnection connection = Database.Instance.ReadConnection)
            {
                connection.Open();

                string storedProcedure;
                if (criteria.SearchType == ArsVrdoSearchType.ARS)
                    storedProcedure = "pkg_avts.sp_ars_search";
                else
                    storedProcedure = "pkg_avts.sp_vrdo_search_v2";

                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = storedProcedure;
                    command.CommandType = CommandType.StoredProcedure;
                    command.BindByName(true);

                    // pass in all the parameters
                    command.AddParameter("p_cusip", ODT.String, criteria.Cusip);
                    command.AddParameter("p_state", ODT.String, criteria.State);

                    if (criteria.SearchType == ArsVrdoSearchType.ARS)
                    {
                        command.AddParameter("p_set_by_auction_type", ODT.String, criteria.SetByAuctionRateType);
                        command.AddParameter("p_all_hold_rate_type", ODT.String, criteria.AllHoldRateRateType);
                        // Example: Begin "1.5", End "" gives low 1.5 and high 1.5, an exact match.
                        // Both empty gives null for both. Begin "5" and End "2" are not swapped,
                        // so low is 5 and high is 2.
                        command.AddParameter("p_bid_to_cover_low", ODT.String, AsDecimal(FirstOrSecond(criteria.BidToCoverRatioBegin, criteria.BidToCoverRatioEnd)));
                        command.AddParameter("p_bid_to_cover_high", ODT.String, AsDecimal(FirstOrSecond(criteria.BidToCoverRatioEnd, criteria.BidToCoverRatioBegin)));
                        // A checked participant box sends "Y"; an unchecked one sends null rather
                        // than "N".
                        command.AddParameter("p_auction_dealer", ODT.String, criteria.AuctionParticipantDealer ? "Y" : null);
                        command.AddParameter("p_auction_issuer", ODT.String, criteria.AuctionParticipantIssuer ? "Y" : null);
                        command.AddParameter("p_auction_investor", ODT.String, criteria.AuctionParticipantCustomer ? "Y" : null);
                    }
                    else
                    {
                        command.AddParameter("p_set_by_agent_type", ODT.String, criteria.SetByAgentRateType);
                        command.AddParameter("p_set_by_formula_type", ODT.String, criteria.SetByFormulaRateType);

                        command.AddParameter("p_lf_standby_bond", ODT.String, criteria.LiquidityFacilityStandbyBondPurchaseAgreement ? "Y" : null);
                        command.AddParameter("p_lf_letter_of_credit", ODT.String, criteria.LiquidityFacilityLetterOfCredit ? "Y" : null);
                        command.AddParameter("p_lf_self_liquidity", ODT.String, criteria.LiquidityFacilitySelfLiquidity ? "Y" : null);
                        // Dates go through DateTime.Parse with the current culture, so text that
                        // cannot be parsed throws FormatException before the procedure runs.
                        command.AddParameter("p_lf_exp_date_low", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.LiquidityFacilityExpirationDateBegin, criteria.LiquidityFacilityExpirationDateEnd)));
                        command.AddParameter("p_lf_exp_date_high", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.LiquidityFacilityExpirationDateEnd, criteria.LiquidityFacilityExpirationDateBegin)));

                        command.AddParameter("p_lf_identity_string", ODT.String, criteria.LiquidityFacilityProviderIdentity);
                        command.AddParameter("p_rate_eff_date_low", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.RateEffectiveDateBegin, criteria.RateEffectiveDateEnd)));
                        command.AddParameter("p_rate_eff_date_high", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.RateEffectiveDateEnd, criteria.RateEffectiveDateBegin)));
                        command.AddParameter("p_dealer_name", ODT.String, criteria.RemarketingAgent);
                    }
                    // These range and sort parameters are bound for both procedures.
                    command.AddParameter("p_maximum_rate_type", ODT.String, criteria.MaximumRateRateType);
                    command.AddParameter("p_reset_date_low", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.AuctionDateBegin, criteria.AuctionDateEnd)));
                    command.AddParameter("p_reset_date_high", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.AuctionDateEnd, criteria.AuctionDateBegin)));
                    command.AddParameter("p_maturity_date_low", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.MaturityDateBegin, criteria.MaturityDateEnd)));
                    command.AddParameter("p_maturity_date_high", ODT.DateTime, AsDateTime(FirstOrSecond(criteria.MaturityDateEnd, criteria.MaturityDateBegin)));
                    command.AddParameter("p_interest_rate_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.InterestRateBegin, criteria.InterestRateEnd)));
                    command.AddParameter("p_interest_rate_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.InterestRateEnd, criteria.InterestRateBegin)));
                    command.AddParameter("p_minimum_rate_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.MinimumRateBegin, criteria.MinimumRateEnd)));
                    command.AddParameter("p_minimum_rate_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.MinimumRateEnd, criteria.MinimumRateBegin)));
                    command.AddParameter("p_maximum_rate_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.MaximumRateBegin, criteria.MaximumRateEnd)));
                    command.AddParameter("p_maximum_rate_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.MaximumRateEnd, criteria.MaximumRateBegin)));
                    command.AddParameter("p_reset_period_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.ResetPeriodBegin, criteria.ResetPeriodEnd)));
                    command.AddParameter("p_reset_period_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.ResetPeriodEnd, criteria.ResetPeriodBegin)));


                    command.AddParameter("p_row_max", ODT.Float, _maxRows);
                    // Only the ARS procedure receives p_row_min.
                    if (criteria.SearchType == ArsVrdoSearchType.ARS)
                        command.AddParameter("p_row_min", ODT.Float, criteria.MinRowNum);

                    command.AddParameter("p_sort_field", ODT.String, criteria.SortExpression);
                    command.AddParameter("p_sort_direction", ODT.String, criteria.SortDirection);

                    // The cursor output feeds ExecuteReader. The p_where string (sized 2000) and
                    // p_db_result are bound but not read back by this method.
                    command.AddOutputParameter("p_ars_vrdo_info", ODT.Cursor);
                    command.AddOutputParameter("p_where", ODT.String, 2000);
                    command.AddOutputParameter("p_db_result", ODT.Float);

                    using (IDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Unlike the other parsed columns, approx_total is unwrapped with
                            // .Value, so RecordCount holds a plain value that repeats on each row.
                            var rateActivity = new RateResetMarketActivity
                            {
                                ResetDateTime = reader["reset_date_time"].ToString().ParseDate(),
                                Cusip = reader["cusip"].ToString(),
                                MaturityDescription = reader["maturity_desc"].ToString(),
                                MaturityDateKbs = reader["maturity_date_kbs"].ToString().ParseDate(),
                                MaturityDateCsb = reader["maturity_date_csb"].ToString().ParseDate(),
                                CouponRate = reader["interest_rate"].ToString().ParseFloat(),
                                MaximumRate = reader["max_rate"].ToString().ParseFloat(),
                                MinimumRate = reader["min_rate"].ToString().ParseFloat(),
                                MinimumDenomination = reader["min_denom"].ToString().ParseInteger(),
                                ResetPeriod = reader["reset_period"].ToString().ParseInteger(),
                                RateType = reader["rate_type"].ToString(),
                                RecordCount = reader["approx_total"].ToString().ParseInteger().Value,
                                IssuerName = reader["issuer_name"].ToString(),
                                State = reader["state"].ToString(),
                                DatedDateKbs = reader["dated_date_kbs"].ToString().ParseDate(),
                                DatedDateCsb = reader["dated_date_csb"].ToString().ParseDate()
                            };

                            // Columns that only one procedure returns are read after the shared
                            // ones, using the same SearchType test as the binding.
                            if (criteria.SearchType == ArsVrdoSearchType.ARS)
                            {
                                rateActivity.ParAmount = reader["par_amount_auc"].ToString().ParseInteger();
                                rateActivity.BidToCoverRatio = reader["ars_bid_to_cover_ratio"].ToString().ParseFloat();
                            }
                            else
                            {
                                rateActivity.NotificationPeriod = reader["notification_period"].ToString().ParseInteger();
                                rateActivity.RemarketingAgent = reader["dealer_name"] == null ? "" : reader["dealer_name"].ToString();
                                rateActivity.RateEffectiveDate = reader["int_rate_eff_date"].ToString().ParseDate();
                            }

                            list.Add(rateActivity);

                        }
                    }
                }
            }
            // An empty list comes back when the cursor has no rows.
            return list;
        }

        /// <summary>
        /// Returns first unless it is null or empty, otherwise second, which may itself be null or
        /// empty. Example: ("", "10") gives "10"; (null, null) gives null.
        /// </summary>
        public static string FirstOrSecond(string first, string second)
        {
            if (!string.IsNullOrEmpty(first)) return first;
            return second;
        }

        /// <summary>
        /// Null or empty input gives null, which binds as an absent bound. Whitespace is not empty,
        /// so " " reaches DateTime.Parse and throws.
        /// </summary>
        public static DateTime? AsDateTime(string val)
        {
            if (string.IsNullOrEmpty(val)) return null;
            return DateTime.Parse(val);
        }

        /// <summary>
        /// Same contract as AsDateTime. decimal.Parse uses the current culture, so "1,5" and "1.5"
        /// can give different results on different machines.
        /// </summary>
        public static decimal? AsDecimal(string val)
        {
            if (string.IsNullOrEmpty(val)) return null;
            return decimal.Parse(val);
        }
    }
}
