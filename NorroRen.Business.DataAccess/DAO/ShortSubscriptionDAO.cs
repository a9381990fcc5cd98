/*
 * Writes a data record and its related child rows through pkg_avts stored procedures, and reads a
 * sequence value over the read connection. Each method opens its own connection from
 * Database.Instance, runs one procedure, and disposes both the connection and the command on exit,
 * so no state is kept between calls. Every procedure reports its status in p_db_result, and each
 * method throws DAOException when that value is nonzero or null. Child inserts relate to a record
 * only through the control number they pass as p_rtrs_control_num, the same parameter that
 * SaveAVTSDataRecord fills from AvtsCtrlNum.
 */
using System;
using System.Data;
using Emma.Config;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// All members are static and the class holds no fields, so callers use it without creating an
    /// instance.
    /// </summary>
    public class ShortSubscriptionDAO
    {
        /// <summary>
        /// Returns the p_max_sequence output of pkg_avts.sp_avts_get_sequence as an int, but only
        /// after the status check passes.
        /// </summary>
        public static int GetSequenceNumber()
        {
            int sequenceNumber;
            Decimal? errorCode;

            using (IDbConnection conn = Database.Instance.ReadConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_avts_get_sequence";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    // Both values come back as output parameters, so ExecuteNonQuery is enough,
                    // and they are read only after it returns.
                    var p_sequenceNumber_param = cmd.AddOutputParameter("p_max_sequence", ODT.Generic);
                    var p_errorCode_param = cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    cmd.ExecuteNonQuery();

                    errorCode = p_errorCode_param.AsDecimal();
                    // A null status also fails, because the lifted comparison null != 0 is true.
                    // Example: status 0 passes, and status 1 throws.
                    if (errorCode != 0 || errorCode == null)
                    {
                        // A null status concatenates as an empty string, so the message then ends
                        // with "Oracle error code is .".
                        throw new DAOException("ShortSubscriptionDAO.GetSequenceNumber failed.  Oracle error code is " + errorCode + ".");
                    }

                    // .Value throws InvalidOperationException if the sequence comes back null. The
                    // decimal-to-int cast drops any fraction toward zero, so 12.9 becomes 12, and
                    // it throws OverflowException outside the int range.
                    sequenceNumber = (int)p_sequenceNumber_param.AsDecimal().Value;
                }
            }

            return sequenceNumber;
        }

        /// <summary>
        /// Inserts one record through pkg_avts.sp_avts_data_insert on the write connection. A null
        /// rec throws NullReferenceException at the first property read, before the procedure runs.
        /// </summary>
        public static void SaveAVTSDataRecord(AvtsDataRecord rec)
        {
            Decimal? errorCode;

            using (IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_avts_data_insert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    // Each record property is bound to one input parameter. Only MinRate and
                    // MaxRate are converted first, and the rest are passed as they are.
                    cmd.AddParameter("p_sequence_num", ODT.Generic, rec.SequenceNum);
                    // The child-row methods fill this same parameter from their avtsCtrlNum
                    // argument.
                    cmd.AddParameter("p_rtrs_control_num", ODT.Varchar, rec.AvtsCtrlNum);
                    cmd.AddParameter("p_publish_date_time", ODT.DateTime, rec.PublishDateTime);
                    cmd.AddParameter("p_cusip", ODT.Varchar, rec.Cusip9);
                    cmd.AddParameter("p_ars_vrdo_ind", ODT.Varchar, rec.ArsVrdoInd);
                    cmd.AddParameter("p_canceled", ODT.Generic, rec.Canceled);
                    cmd.AddParameter("p_reset_date_time", ODT.DateTime, rec.ResetDateTime);
                    cmd.AddParameter("p_posting_date_time", ODT.DateTime, rec.PostingDateTime);
                    cmd.AddParameter("p_reset_period", ODT.Generic, rec.ResetPeriod);
                    cmd.AddParameter("p_interest_rate", ODT.Generic, rec.InterestRate);
                    cmd.AddParameter("p_min_denom", ODT.Generic, rec.MinDenomination);
                    cmd.AddParameter("p_rate_type", ODT.Varchar, rec.RateType);
                    cmd.AddParameter("p_par_amount_auc", ODT.Generic, rec.ParAmountAuctioned);
                    cmd.AddParameter("p_par_amount_rem", ODT.Generic, rec.ParAmountRemarketed);
                    cmd.AddParameter("p_notification_period", ODT.Generic, rec.NotificationPeriod);
                    cmd.AddParameter("p_int_rate_eff_date", ODT.DateTime, rec.IntRateEffDate);
                    cmd.AddParameter("p_par_amount_bank_bond", ODT.Generic, rec.ParAmountBankBond);
                    cmd.AddParameter("p_par_amount_investors", ODT.Generic, rec.ParAmountInvestors);
                    // The rate strings go through ParseRate, so a blank value becomes null and NC
                    // becomes 999.99 before binding.
                    cmd.AddParameter("p_min_rate", ODT.Generic, ParseRate(rec.MinRate));
                    cmd.AddParameter("p_max_rate", ODT.Generic, ParseRate(rec.MaxRate));
                    cmd.AddParameter("p_ars_bid_to_cover", ODT.Generic, rec.ArsBidToCover);
                    cmd.AddParameter("p_dealer_count", ODT.Generic, rec.DealerCount);

                    var p_errorCode_param = cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    cmd.ExecuteNonQuery();

                    // Same status rule as GetSequenceNumber: anything other than a non-null zero
                    // throws, and by then the procedure has already run on the write connection.
                    errorCode = p_errorCode_param.AsDecimal();
                    if (errorCode != 0 || errorCode == null)
                    {
                        throw new DAOException("ShortSubscriptionDAO.SaveAVTSDataRecord failed.  Oracle error code is " + errorCode + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Turns a rate string into a nullable decimal. Null, empty or whitespace gives null. NC in
        /// any case, with or without surrounding spaces, gives 999.99. Anything else goes to
        /// Decimal.Parse.
        /// </summary>
        private static Decimal? ParseRate(string val)
        {
            if (String.IsNullOrWhiteSpace(val))
            {
                return null;
            }
            // Example: " nc " trims and upper-cases to NC and returns 999.99.
            if (val.Trim().ToUpper() == "NC")
            {
                return 999.99M;
            }

            // Decimal.Parse uses the current culture, and its default style allows surrounding
            // whitespace, so " 1.25 " gives 1.25. Text such as N/A throws FormatException, which
            // leaves SaveAVTSDataRecord before the procedure runs.
            return Decimal.Parse(val);
        }

        /// <summary>
        /// Inserts one dealer row per call, keyed by the control number. Callers with several
        /// dealers call it once for each dealer.
        /// </summary>
        public static void SaveDealers(string avtsCtrlNum, string dealerName)
        {
            Decimal? errorCode;

            using (IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_avts_dealer_insert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_rtrs_control_num", ODT.Varchar, avtsCtrlNum);
                    cmd.AddParameter("p_dealer_name", ODT.Varchar, dealerName);

                    var p_errorCode_param = cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    cmd.ExecuteNonQuery();

                    errorCode = p_errorCode_param.AsDecimal();
                    if (errorCode != 0 || errorCode == null)
                    {
                        throw new DAOException("ShortSubscriptionDAO.SaveDealers failed.  Oracle error code is " + errorCode + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one liquidity facility row per call. liqFacilityDate is a non-nullable DateTime,
        /// so a date value is always sent.
        /// </summary>
        public static void SaveLiquidityFacilities(string avtsCtrlNum, string liqFacilityType, DateTime liqFacilityDate, string liqProviderIdentity)
        {
            Decimal? errorCode;

            using (IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_avts_liq_insert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_rtrs_control_num", ODT.Varchar, avtsCtrlNum);
                    cmd.AddParameter("p_facility_type", ODT.Varchar, liqFacilityType);
                    cmd.AddParameter("p_facility_date", ODT.DateTime, liqFacilityDate);
                    cmd.AddParameter("p_facility_provider", ODT.Varchar, liqProviderIdentity);

                    var p_errorCode_param = cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    cmd.ExecuteNonQuery();

                    errorCode = p_errorCode_param.AsDecimal();
                    if (errorCode != 0 || errorCode == null)
                    {
                        throw new DAOException("ShortSubscriptionDAO.SaveLiquidityFacilities failed.  Oracle error code is " + errorCode + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one tender agent row per call, keyed by the control number.
        /// </summary>
        public static void SaveTenderAgents(string avtsCtrlNum, string tenderAgent)
        {
            Decimal? errorCode;

            using (IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_avts_tender_insert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_rtrs_control_num", ODT.Varchar, avtsCtrlNum);
                    cmd.AddParameter("p_tender_agent", ODT.Varchar, tenderAgent);

                    var p_errorCode_param = cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    cmd.ExecuteNonQuery();

                    errorCode = p_errorCode_param.AsDecimal();
                    if (errorCode != 0 || errorCode == null)
                    {
                        throw new DAOException("ShortSubscriptionDAO.SaveTenderAgents failed.  Oracle error code is " + errorCode + ".");
                    }
                }
            }
        }

        /// <summary>
        /// Inserts one bidding row per call. The rate and par amounts arrive as strings and are
        /// bound unchanged with the generic type. Unlike the record's rates, they skip ParseRate,
        /// so an NC value is not mapped to 999.99 here.
        /// </summary>
        public static void SaveBiddingInformation(string avtsCtrlNum, string orderType, string orderEntity, string orderInterestRate, string orderParAmount, string orderFilledPar)
        {
            Decimal? errorCode;

            using (IDbConnection conn = Database.Instance.WriteConnection)
            {
                conn.Open();

                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "pkg_avts.sp_avts_bidding_insert";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.BindByName(true);

                    cmd.AddParameter("p_rtrs_control_num", ODT.Varchar, avtsCtrlNum);
                    cmd.AddParameter("p_order_type", ODT.Varchar, orderType);
                    cmd.AddParameter("p_order_entity", ODT.Varchar, orderEntity);
                    cmd.AddParameter("p_order_int_rate", ODT.Generic, orderInterestRate);
                    cmd.AddParameter("p_order_par_amount", ODT.Generic, orderParAmount);
                    cmd.AddParameter("p_order_filled_par", ODT.Generic, orderFilledPar);

                    var p_errorCode_param = cmd.AddOutputParameter("p_db_result", ODT.Generic);

                    cmd.ExecuteNonQuery();

                    errorCode = p_errorCode_param.AsDecimal();
                    if (errorCode != 0 || errorCode == null)
                    {
                        throw new DAOException("ShortSubscriptionDAO.SaveBiddingInformation failed.  Oracle error code is " + errorCode + ".");
                    }
                }
            }
        }
    }
}
