/*
 * Reads ARS and VRDO rate-reset data from stored procedures in the pkg_avts package and maps the
 * returned rows into model objects. Each query method opens its own read connection, builds a
 * stored-procedure command with named input values and output cursor parameters, runs
 * ExecuteReader and copies every cursor row into a new object, so no state is shared between
 * calls. ArsVrdoSearch turns paired Begin/End form strings into low/high bounds through
 * FirstOrSecond followed by AsDecimal or AsDateTime. GetArsOrderInfo goes through
 * GetArsOrderInformationDictionary, which groups the flat list from GetArsOrderInformation by
 * control number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using Emma.Config;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Instance members implement IRateResetDao; the static members in the region below are called
    /// directly and have no instance state to depend on.
    /// </summary>
    public class RateResetDAO : IRateResetDao
    {
        /// <summary>
        /// Returns one RateReset per cursor row, or an empty list when the procedure yields no
        /// rows. Which extra columns each row fills depends on the requested indicator and on the
        /// row's own ars_vrdo_ind, so rows from one call can be mapped differently.
        /// </summary>
        public List<RateReset> GetRateResetsByCusipAndResetTypeIndicator(string cusip, List<string> securityIds, string arsVRDOIndicator)
        {

            // Returned as-is even when no rows come back, so callers get an empty list rather than
            // null.
            var cs = new List<RateReset>();

            // The using blocks dispose the reader, command and connection in reverse order,
            // including when a parse or database call throws.
            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    //special case:   ars vrdo (search by cusip base9) may need to trigger a search for ars/vrdo/ty (ty means that issue has variable rate and then converts to fixed rate)
                    //                ars (search by security id) will search by ars
                    var firstArsVrdoInd="";

                    cmd.CommandText = "pkg_avts.sp_get_avts_data_by_ars_vrdo";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);
                    
                    cmd.AddParameter("p_cusip",ODT.VARCHAR2 , cusip);
                    // The ids are sent as one comma-separated string, e.g. ["A1","B2"] becomes
                    // "A1,B2" and an empty list becomes "". string.Join throws
                    // ArgumentNullException if securityIds is null, before the command runs.
                    cmd.AddParameter("p_cusip_list",ODT.VARCHAR2 , string.Join(",", securityIds));
                    cmd.AddParameter("p_ars_vrdo_ind", ODT.VARCHAR2, arsVRDOIndicator);
                    // Rows are read from this ref cursor output; the procedure fills it and
                    // ExecuteReader exposes it as the reader's result set.
                    cmd.AddOutputParameter("p_avts_data_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    
                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Null database columns come back as DBNull, whose ToString is an
                            // empty string, so every ValueParser call here may receive "" rather
                            // than null.
                            var rateReset = new RateReset
                            {
                                Cusip = reader["cusip"].ToString(),
                                EncryptedCusip = CusipNumberEncryptor.EncryptCusip(reader["cusip"].ToString()),
                                InterestRate = ValueParser.ParseFloat(reader["interest_rate"].ToString()),
                                RateType = reader["rate_type"].ToString(),
                                ResetDateTime = ValueParser.ParseDate(reader["reset_date_time"].ToString())
                            };
                            
                            // Reassigned on every row, so at the check below it holds the current
                            // row's indicator, not the first row's.
                            firstArsVrdoInd = reader["ars_vrdo_ind"].ToString();
                            
                            // If the caller asked for ARS, every row takes the ARS columns;
                            // otherwise each row decides by its own indicator. Example: a VRDO
                            // request whose cursor returns one ARS-flagged row and one
                            // VRDO-flagged row maps the first with auction columns and the second
                            // with remarketing columns.
                            if (arsVRDOIndicator == ARSVRDOIndicator.ARS || firstArsVrdoInd == ARSVRDOIndicator.ARS) //true if id was searched for ars and we only should display ars rows or if we have a ty row searched by cusip
                            {
                                // ARS rows take par from par_amount_auc and carry bid-to-cover and
                                // control number; RateEffectiveDate and the two aggregate par
                                // amounts keep their defaults.
                                rateReset.ParAmount = ValueParser.ParseInteger(reader["par_amount_auc"].ToString());
                                rateReset.BidToCoverRatio = ValueParser.ParseFloat(reader["ars_bid_to_cover_ratio"].ToString());
                                rateReset.RtrsControlNumber = reader["rtrs_control_num"].ToString();
                            } else
                            {
                                // Non-ARS rows take par from par_amount_rem instead, and
                                // BidToCoverRatio and RtrsControlNumber keep their defaults.
                                rateReset.ParAmount = ValueParser.ParseInteger(reader["par_amount_rem"].ToString());
                                rateReset.RateEffectiveDate = ValueParser.ParseDate(reader["int_rate_eff_date"].ToString());
                                rateReset.AggParAmountBankBonds = ValueParser.ParseDouble(reader["par_amount_bank_bond"].ToString());
                                rateReset.AggParAmountInvestorsRA = ValueParser.ParseDouble(reader["par_amount_investors"].ToString());
                            }

                            cs.Add(rateReset);
                        }//no records returned but not an error
                    }
                }
            }

            return cs;
        }

        /// <summary>
        /// Detail for most recent ARS/VRDO
        /// </summary>
        public ArsVrdoMostRecentDetail GetArsVrdoMostRecentDetailByCusipAndType(string cusip, string indicator)
        {
            // Stays null when the first cursor has no row, so callers must handle a null result
            // rather than an empty detail.
            ArsVrdoMostRecentDetail detail = null;
            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {

                    // The wrapper returns four cursors, read below in the order they are declared:
                    // main data, dealers, liquidity facilities and tender agents.
                    cmd.CommandText = "pkg_avts.sp_get_avts_data_wrapper";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip", ODT.VARCHAR2, cusip);
                    cmd.AddParameter("p_ars_vrdo_ind", ODT.VARCHAR2, indicator);
                    cmd.AddOutputParameter("p_avts_data_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_avts_dealers_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_avts_liquidity_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_avts_tender_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    
                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first row of the first result set is mapped; any further rows
                        // in that set are skipped when the reader moves on.
                        if (reader.Read())
                        {
                            // Cusip is taken from the argument rather than the row. The three
                            // lists start empty so callers can iterate them even when the later
                            // result sets hold no rows.
                            detail = new ArsVrdoMostRecentDetail
                            {
                                Cusip = cusip,
                                MaximumRate = ValueParser.ParseFloat(reader["max_rate"].ToString()),
                                MinimumRate = ValueParser.ParseFloat(reader["min_rate"].ToString()),
                                MinimumDenomination = ValueParser.ParseInteger(reader["min_denom"].ToString()),
                                NotificationPeriod = ValueParser.ParseInteger(reader["notification_period"].ToString()),
                                ResetPeriod = ValueParser.ParseInteger(reader["reset_period"].ToString()),
                                InterestRate = ValueParser.ParseFloat(reader["interest_rate"].ToString()),
                                RtrsControlNumber = reader["rtrs_control_num"].ToString(),
                                Dealers = new List<string>(),
                                LiquidityFacilities = new List<LiquidityFacility>(),
                                TenderAgents =  new List<TenderAgent>()
                            };
                        }

                        //if we get ANY resultset back without an error,
                        //we must pull all result sets even if they don't have results  
                        if (detail != null && detail.RtrsControlNumber != null) //don't walk if we don't have a row at all.  if we have a row, we are ok to walk, even if rtrs is null as it true for some legacy ars non-ty.  
                        {
                            //resultset #2
                            reader.NextResult();
                            // The guard above passes whenever a row was read: rtrs_control_num
                            // goes through ToString, so a database null becomes "" and not null.
                            // The three following result sets must be consumed in this exact
                            // order, because each NextResult moves to the next cursor.
                            while (reader.Read())
                            {
                                // Dealer names are appended in cursor order; duplicates are kept.
                                detail.Dealers.Add(reader["dealer_name"].ToString());
                            }
                            //resultset #3
                            reader.NextResult();
                            while (reader.Read())
                            {
                                // One LiquidityFacility per row of the third result set; an empty
                                // expiration column reaches ParseDate as "".
                                detail.LiquidityFacilities.Add(new LiquidityFacility
                                {
                                    LiquidityFacilityCode = reader["liquid_facility_type"].ToString(),
                                    ExpirationDate = ValueParser.ParseDate(reader["liquid_facility_exp_date"].ToString()),
                                    LiquidityFacilityProviderIdentity = reader["liquid_facility_provider"].ToString()
                                });
                            }
                            //resultset #4
                            reader.NextResult();
                            while (reader.Read())
                            {
                                // Each tender agent keeps its own row's control number, which can
                                // differ from the detail's RtrsControlNumber.
                                detail.TenderAgents.Add(new TenderAgent
                                {
                                    RtrsControlNumber = reader["rtrs_control_num"].ToString(),
                                    Name = reader["tender_agent"].ToString()
                                });
                            }
                        }
                        
                    }//no cusips returned but not an error
                       
                }
                
            }
            // Either null, when there was no main row, or a detail whose lists hold whatever the
            // later cursors returned.
            return detail;
        }


        #region Extracted from AvtService.cs

        /// <summary>
        /// Returns first unless it is null or empty. Calling it with the pair swapped for the high
        /// bound fills a missing end of a range from the other end: Begin "1.5" and End "" give low
        /// 1.5 and high 1.5, and both empty gives "" for each bound, which the converters turn into
        /// null.
        /// </summary>
        public static string FirstOrSecond(string first, string second)
        {
            if (!string.IsNullOrEmpty(first))
                return first;

            return second;
        }

        /// <summary>
        /// Null or empty input gives null, which leaves that bound open. Other text goes to
        /// DateTime.Parse with the current culture, so whitespace or an unparseable value throws
        /// FormatException before the query runs.
        /// </summary>
        public static DateTime? AsDateTime(string val)
        {
            if (string.IsNullOrEmpty(val))
                return null;

            return DateTime.Parse(val);

        }
        /// <summary>
        /// Same contract as AsDateTime, using decimal.Parse with the current culture; "abc" throws
        /// FormatException.
        /// </summary>
        public static decimal? AsDecimal(string val)
        {
            if (string.IsNullOrEmpty(val))
                return null;

            return decimal.Parse(val);
        }

        /// <summary>
        /// Runs the ARS or VRDO search procedure with the form's filters and maps every returned
        /// row; an empty result gives an empty list.
        /// </summary>
        public static List<RateResetMarketActivity> ArsVrdoSearch(ArsVrdoSearchCriteriaForm criteria)
        {
            
            var cs = new List<RateResetMarketActivity>();
            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                // Only ArsVrdoSearchType.ARS selects the ARS procedure; any other search type runs
                // the VRDO search.
                var sql = (criteria.SearchType == ArsVrdoSearchType.ARS) ?
                    "pkg_avts.sp_ars_search" : "pkg_avts.sp_vrdo_search";

                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    //search arguments
                    cmd.AddParameter("p_cusip", ODT.VARCHAR2, criteria.Cusip);
                    // Cusip and State are passed through unchanged, including null or empty
                    // values.
                    cmd.AddParameter("p_state", ODT.VARCHAR2, criteria.State);
                    

                    // Uses the same condition that chose the procedure, so each procedure receives
                    // only its own filter parameters.
                    if (criteria.SearchType == ArsVrdoSearchType.ARS)
                    {
                        cmd.AddParameter("p_set_by_auction_type", ODT.VARCHAR2, criteria.SetByAuctionRateType);
                        cmd.AddParameter("p_all_hold_rate_type", ODT.VARCHAR2, criteria.AllHoldRateRateType);
                        // Bid-to-cover bounds are converted to decimals before binding, so a
                        // non-numeric entry throws here instead of reaching the database.
                        cmd.AddParameter("p_bid_to_cover_low", ODT.VARCHAR2, AsDecimal(FirstOrSecond(criteria.BidToCoverRatioBegin, criteria.BidToCoverRatioEnd)));
                        cmd.AddParameter("p_bid_to_cover_high", ODT.VARCHAR2, AsDecimal(FirstOrSecond(criteria.BidToCoverRatioEnd, criteria.BidToCoverRatioBegin)));

                        
                        // Checked participant boxes send "Y" and unchecked ones send null, so an
                        // unchecked box does not add that filter value.
                        cmd.AddParameter("p_auction_dealer", ODT.VARCHAR2, criteria.AuctionParticipantDealer ? "Y" : null);
                        cmd.AddParameter("p_auction_issuer", ODT.VARCHAR2, criteria.AuctionParticipantIssuer ? "Y" : null);
                        cmd.AddParameter("p_auction_investor", ODT.VARCHAR2, criteria.AuctionParticipantCustomer ? "Y" : null);



                    } else //VRDO
                    {
                        // The rate-type filters pass the form strings through unchanged.
                        cmd.AddParameter("p_set_by_agent_type", ODT.VARCHAR2, criteria.SetByAgentRateType);
                        cmd.AddParameter("p_set_by_formula_type", ODT.VARCHAR2, criteria.SetByFormulaRateType);

                        // The liquidity facility checkboxes follow the same "Y"-or-null rule as
                        // the auction participant flags.
                        cmd.AddParameter("p_lf_standby_bond", ODT.VARCHAR2, criteria.LiquidityFacilityStandbyBondPurchaseAgreement ? "Y" : null);
                        cmd.AddParameter("p_lf_letter_of_credit", ODT.VARCHAR2, criteria.LiquidityFacilityLetterOfCredit ? "Y" : null);
                        cmd.AddParameter("p_lf_self_liquidity", ODT.VARCHAR2, criteria.LiquidityFacilitySelfLiquidity ? "Y" : null);

                        // Example: only an end date of "2/1" filled gives that date for both low
                        // and high, so the filter matches that single expiry date.
                        cmd.AddParameter("p_lf_exp_date_low", ODT.Date, AsDateTime(FirstOrSecond(criteria.LiquidityFacilityExpirationDateBegin, criteria.LiquidityFacilityExpirationDateEnd)));
                        cmd.AddParameter("p_lf_exp_date_high", ODT.Date, AsDateTime(FirstOrSecond(criteria.LiquidityFacilityExpirationDateEnd, criteria.LiquidityFacilityExpirationDateBegin)));

                        cmd.AddParameter("p_lf_identity_string", ODT.VARCHAR2, criteria.LiquidityFacilityProviderIdentity);
                        
                        // Rate effective date bounds use the same fill-from-the-other-end rule as
                        // every other range.
                        cmd.AddParameter("p_rate_eff_date_low", ODT.Date, AsDateTime(FirstOrSecond(criteria.RateEffectiveDateBegin, criteria.RateEffectiveDateEnd)));
                        cmd.AddParameter("p_rate_eff_date_high", ODT.Date, AsDateTime(FirstOrSecond(criteria.RateEffectiveDateEnd, criteria.RateEffectiveDateBegin)));
                    }

                    //common
                    cmd.AddParameter("p_maximum_rate_type", ODT.VARCHAR2, criteria.MaximumRateRateType);
                    // The form's auction date range becomes the reset date bounds for both ARS and
                    // VRDO searches.
                    cmd.AddParameter("p_reset_date_low", ODT.Date, AsDateTime(FirstOrSecond(criteria.AuctionDateBegin, criteria.AuctionDateEnd)));
                    cmd.AddParameter("p_reset_date_high", ODT.Date, AsDateTime(FirstOrSecond(criteria.AuctionDateEnd, criteria.AuctionDateBegin)));
                    
                    

                    cmd.AddParameter("p_maturity_date_low", ODT.Date, AsDateTime(FirstOrSecond(criteria.MaturityDateBegin, criteria.MaturityDateEnd)));
                    cmd.AddParameter("p_maturity_date_high", ODT.Date, AsDateTime(FirstOrSecond(criteria.MaturityDateEnd, criteria.MaturityDateBegin)));

                    // The interest, minimum, maximum and reset-period bounds are bound as
                    // ODT.Float but built with AsDecimal, so each string must parse as a decimal.
                    cmd.AddParameter("p_interest_rate_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.InterestRateBegin, criteria.InterestRateEnd)));
                    cmd.AddParameter("p_interest_rate_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.InterestRateEnd, criteria.InterestRateBegin)));

                    cmd.AddParameter("p_minimum_rate_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.MinimumRateBegin, criteria.MinimumRateEnd)));
                    cmd.AddParameter("p_minimum_rate_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.MinimumRateEnd, criteria.MinimumRateBegin)));

                    cmd.AddParameter("p_maximum_rate_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.MaximumRateBegin, criteria.MaximumRateEnd)));
                    cmd.AddParameter("p_maximum_rate_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.MaximumRateEnd, criteria.MaximumRateBegin)));

                    cmd.AddParameter("p_reset_period_low", ODT.Float, AsDecimal(FirstOrSecond(criteria.ResetPeriodBegin, criteria.ResetPeriodEnd)));
                    cmd.AddParameter("p_reset_period_high", ODT.Float, AsDecimal(FirstOrSecond(criteria.ResetPeriodEnd, criteria.ResetPeriodBegin)));
                    


                    // The row window and sort settings pass straight through to the procedure,
                    // which pages and orders the rows itself.
                    cmd.AddParameter("p_row_min", ODT.Int32, criteria.MinRowNum);
                    cmd.AddParameter("p_row_max", ODT.Int32, criteria.MaxRowNum);

                    cmd.AddParameter("p_sort_field", ODT.VARCHAR2, criteria.SortExpression);
                    cmd.AddParameter("p_sort_direction", ODT.VARCHAR2, criteria.SortDirection);

                    //output arguments
                    cmd.AddOutputParameter("p_ars_vrdo_info", ODT.RefCursor);
                    // Declared with a size of 2000 for the returned value.
                    cmd.AddOutputParameter("p_where", ODT.VARCHAR2, 2000);

                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Each row becomes one RateResetMarketActivity; no rows returns an empty
                        // list.
                        while (reader.Read())
                        {

                            // RecordCount unwraps the parsed approx_total with .Value, so every
                            // row must carry a value that ParseInteger accepts.
                            var rateResetMarketActivity = new RateResetMarketActivity
                            {
                                ResetDateTime = ValueParser.ParseDate(reader["reset_date_time"].ToString()),
                                Cusip = reader["cusip"].ToString(),
                                MaturityDescription = reader["maturity_desc"].ToString(),
                                MaturityDateKbs = ValueParser.ParseDate(reader["maturity_date_kbs"].ToString()),
                                MaturityDateCsb = ValueParser.ParseDate(reader["maturity_date_csb"].ToString()),
                                CouponRate = ValueParser.ParseFloat(reader["interest_rate"].ToString()),
                                MaximumRate = ValueParser.ParseFloat(reader["max_rate"].ToString()),
                                MinimumRate = ValueParser.ParseFloat(reader["min_rate"].ToString()),
                                MinimumDenomination = ValueParser.ParseInteger(reader["min_denom"].ToString()),
                                ResetPeriod = ValueParser.ParseInteger(reader["reset_period"].ToString()),
                                RateType = reader["rate_type"].ToString(),
                                RecordCount = ValueParser.ParseInteger(reader["approx_total"].ToString()).Value,
                                IssuerName = reader["issuer_name"].ToString(),
                                State = reader["state"].ToString(),
                                DatedDateKbs = ValueParser.ParseDate(reader["dated_date_kbs"].ToString()),
                                DatedDateCsb = ValueParser.ParseDate(reader["dated_date_csb"].ToString())
                            };


                            // Unlike the first method, the column choice follows the requested
                            // search type for every row, not a per-row indicator.
                            if (criteria.SearchType == ArsVrdoSearchType.ARS) {
                                rateResetMarketActivity.ParAmount = ValueParser.ParseInteger(reader["par_amount_auc"].ToString());
                                rateResetMarketActivity.BidToCoverRatio  = ValueParser.ParseFloat(reader["ars_bid_to_cover_ratio"].ToString());
                            } else {
                                rateResetMarketActivity.NotificationPeriod = ValueParser.ParseInteger(reader["notification_period"].ToString());
                                // A database null arrives as DBNull, not null, so it takes the
                                // ToString path and also yields "".
                                rateResetMarketActivity.RemarketingAgent  = reader["dealer_name"] == null ? "" : reader["dealer_name"].ToString();
                                rateResetMarketActivity.RateEffectiveDate = ValueParser.ParseDate(reader["int_rate_eff_date"].ToString());
                            }

                            cs.Add(rateResetMarketActivity);
                        }//no records returned but not an error
                    }
                }
            }

            return cs;
        }
        /// <summary>
        /// Returns every bidding row for the cusip as a flat list in cursor order; an empty list
        /// means no rows.
        /// </summary>
        public static List<ArsOrderInformation> GetArsOrderInformation(string cusip9)
        {
            
            var cs = new List<ArsOrderInformation>();
            using (var conn = Database.Instance.ReadConnection)
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_get_avts_bidding_by_cusip";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_cusip", ODT.VARCHAR2, cusip9);
                    cmd.AddOutputParameter("p_avts_bidding_info", ODT.RefCursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);
                    
                    //execute the sproc
                    using (var reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            
                            // The numeric order fields go through ParseDouble; text fields become
                            // "" when the column is null.
                            cs.Add(new ArsOrderInformation
                            {
                                RtrsControlNum = reader["rtrs_control_num"].ToString(),
                                OrderType = reader["order_type"].ToString(),
                                OrderEntity = reader["order_entity"].ToString(),
                                OrderIntRate = ValueParser.ParseDouble(reader["order_int_rate"].ToString()),
                                OrderParAmount = ValueParser.ParseDouble(reader["order_par_amount"].ToString()),
                                OrderFilledPar = ValueParser.ParseDouble(reader["order_filled_par"].ToString())
                            });
                        }//no records returned but not an error
                    }
                }
            }
            return cs;
        }

        /// <summary>
        /// Instance entry point for the interface; it adds nothing beyond the static grouping
        /// method.
        /// </summary>
        public Dictionary<string, List<ArsOrderInformation>> GetArsOrderInfo(string cusip)
        {
            return GetArsOrderInformationDictionary(cusip);
        }

        /// <summary>
        /// Organizes into key by RtrsControlNumber
        /// </summary>
        public static Dictionary<string, List<ArsOrderInformation>> GetArsOrderInformationDictionary(string cusip)
        {
            // The rows come back in cursor order, and the grouping below depends on that order.
            var keyValues = GetArsOrderInformation(cusip);

            var dict = new Dictionary<string, List<ArsOrderInformation>>();

            // lastGroupId and myGroup track the group currently being filled; the null check makes
            // the first row open a group even when its control number equals "".
            var lastGroupId = "";
            List<ArsOrderInformation> myGroup=null;

            foreach (var kv in keyValues)
            {
                // The first row always starts a group, even with an empty control number.
                if (myGroup == null || kv.RtrsControlNum != lastGroupId)
                {
                    // A new group opens whenever the control number differs from the previous
                    // row's. Rows with the same number must therefore be adjacent: A,A,B gives {A:
                    // 2 rows, B: 1 row}, but A,B,A makes dict.Add throw ArgumentException on the
                    // third row.
                    lastGroupId = kv.RtrsControlNum;
                    myGroup = new List<ArsOrderInformation>();
                    dict.Add(lastGroupId,myGroup);
                }
                // Each row goes into the open group, so the lists keep cursor order.
                myGroup.Add(kv);
            }

            // No rows gives an empty dictionary.
            return dict;
        }
        #endregion
    }
}
