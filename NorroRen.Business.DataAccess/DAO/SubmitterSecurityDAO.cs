/*
 * Loads submission data for one transaction and issue, with each method calling one stored
 * procedure on a fresh read connection, binding the two ids by name and reading rows from an
 * output cursor. Two methods map each row into a SubmitterSecurity paired with a Security and also
 * return the Security objects as a parallel out list. The instance method reads agency ratings
 * only when the CsmIssueDetailRating switch is off, while the static method takes its initial
 * offering price from security master prices. The other two methods return retail order periods
 * and refunded amounts as sorted lists. Between calls the class keeps no state besides the
 * injected feature switch, so the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Emma.Config;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.ROP;
using NorroRen.Business.DataAccess.DTO;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// Reads the submitted securities of a transaction and issue, their retail order periods and
    /// their refunded amounts, each through its own stored procedure on a read connection.
    /// </summary>
    public class SubmitterSecurityDAO : ISubmitterSecurityDAO
    {
        /// <summary>
        /// Queried by the name "CsmIssueDetailRating" in
        /// GetSubmitterSecuritiesByTransactionIdAndIssueId, both to pick the procedure and to
        /// decide whether rating columns are read. No other method consults it.
        /// </summary>
        private readonly IFeatureSetSwitch _featureSetSwitch;

        /// <summary>
        /// Taking the switch as a parameter lets a caller or test decide which procedure and rating
        /// mapping are used, without changing the database code.
        /// </summary>
        public SubmitterSecurityDAO(IFeatureSetSwitch featureSetSwitch)
        {
            _featureSetSwitch = featureSetSwitch;
        }

        /// <summary>
        /// Builds its own FeatureSetSwitch for callers that create the DAO directly. It is kept out
        /// of coverage because tests use the injecting constructor.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SubmitterSecurityDAO()
            : this(new FeatureSetSwitch())
        {
        }

        /// <summary>
        /// Returns one SubmitterSecurity per cursor row and fills securities in the same order, so
        /// securities[i] is the same object as the Security of the i-th returned item. A
        /// transaction and issue with no rows give two empty lists, not nulls.
        /// </summary>
        public List<SubmitterSecurity> GetSubmitterSecuritiesByTransactionIdAndIssueId(string transactionId,
            string issueId, out List<Security> securities)
        {
            // Both lists are created before the connection opens, so a cursor with no rows still
            // gives the caller two empty, non-null lists.
            var submitterSecurities = new List<SubmitterSecurity>();
            securities = new List<Security>();
            // The nested using blocks dispose the reader, then the command, then the connection,
            // so the connection is released even when mapping a row throws.
            using (var cnn = Database.Instance.ReadConnection)
            {
                cnn.Open();

                using (IDbCommand cmd = cnn.CreateCommand())
                {
                    // The same flag is read again for each row when mapping ratings; the v2
                    // procedure and the skipped rating columns must stay paired, or reading a
                    // column the cursor lacks fails.
                    cmd.CommandText = _featureSetSwitch.IsEnabled("CsmIssueDetailRating")
                        ? "emma.pkg_submission.sp_get_submission_cusips_v2"
                        : "emma.pkg_submission.sp_get_submission_cusips";
                    cmd.CommandType = CommandType.StoredProcedure;

                    // Binding by name lets the output cursor and result parameters be declared in
                    // any order relative to the procedure signature.
                    cmd.BindByName(true);
                    // Both ids go to the procedure as VARCHAR2 strings, so any numeric form of the
                    // ids is passed unchanged as text.
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId);
                    // The reader iterates this ref cursor; the p_db_result value is never read
                    // here, so a failure code reported there does not stop the method.
                    cmd.AddOutputParameter("p_cusip_list", ODT.Cursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            var submitterSecurity = new SubmitterSecurity();
                            // ToString on a database null gives an empty string, so missing text
                            // columns map to "" here and in the lines below, not to null.
                            submitterSecurity.CusipStatus = dataReader["underwritten_status"].ToString();
                            // Only an exact "Y" counts as on rollup; null, empty or lowercase
                            // values all give false.
                            submitterSecurity.OnRollup = dataReader["rollup_flag"].ToString().Equals("Y");
                            // CusipId and TransactionId are kept as text straight from the cursor,
                            // with no parsing or trimming.
                            submitterSecurity.CusipId = dataReader["cusip_id"].ToString();
                            submitterSecurity.TransactionId = dataReader["transaction_id"].ToString();

                            // The nested "SnapshotValues = { ... }" form assigns into the
                            // SnapshotValues object that Security already holds and does not
                            // create a new one. A Security without an existing SnapshotValues
                            // would therefore throw here. The maturity date is read twice: the
                            // _kbs column goes into the snapshot and the _user column onto the
                            // security itself.
                            var security = new Security
                            {
                                Cusip9 = dataReader["cusip"].ToString(),
                                Cusip6 = dataReader["cusip_issuer"].ToString(),
                                CusipIssueCode = dataReader["cusip_issue"].ToString(),
                                CusipCheckDigit = dataReader["cusip_check_digit"].ToString(),
                                SnapshotValues =
                                    {
                                        MaturityDateKbs = ValueParser.ParseDate(dataReader["maturity_date_kbs"].ToString())
                                    },
                                MaturityDate = ValueParser.ParseDate(dataReader["maturity_date_user"].ToString()),
                                InitialOfferingPrice =
                                    ValueParser.ParseDouble(dataReader["initial_offering_price"].ToString()),
                                MaturityPrincipalAmount =
                                    ValueParser.ParseDecimal(dataReader["maturity_principal_amt"].ToString()),
                                MaturityDescription = dataReader["security_desc"].ToString()
                            };

							// The first execution moment is kept as a parsed date plus a separate
							// raw time-zone string. The time zone is not applied to the date.
							security.SnapshotValues.FirstExecutionDateAndTime =
							ValueParser.ParseDate(
								dataReader["first_execution_date_time"].ToString());

							security.SnapshotValues.FirstExecutionTimeZone = dataReader["first_execution_time_zone"].ToString();
                            // Unlike the other _kbs columns, the coupon value is stored on the
                            // security itself and not in SnapshotValues.
                            security.CouponKbs = ValueParser.ParseDouble(dataReader["coupon_kbs"].ToString());
                            security.SnapshotValues.DatedDateKbs = ValueParser.ParseDate(dataReader["dated_date_kbs"].ToString());
                            security.DatedDate = ValueParser.ParseDate(dataReader["dated_date_user"].ToString());
                            security.InterestRateType = dataReader["interest_type"].ToString();
                            // The principal amount is parsed into the snapshot, while its
                            // indicator stays a raw string, which is "" when the column is null.
                            security.SnapshotValues.PrincipalAmount =
                                ValueParser.ParseDecimal((dataReader["principal_amt"].ToString()));
                            security.SnapshotValues.PrincipalAmountInd = dataReader["principal_amt_ind"].ToString();
                            security.PutableFlag = dataReader["putable_flag"].ToString();
                            // The settlement date has only one source column, so it is set
                            // directly on the security with no snapshot counterpart.
                            security.SettlementDate = ValueParser.ParseDate(dataReader["settlement_date"].ToString());
                            security.SnapshotValues.FormalAwardSaleDateTime =
                                ValueParser.ParseDate(dataReader["formal_award_date_time"].ToString());

							security.SnapshotValues.FormalAwardSaleTimeZone = dataReader["formal_award_time_zone"].ToString();
                            // An empty original CUSIP becomes null here, whereas the new-CUSIP
                            // fields below keep empty strings for missing values.
                            security.OriginalCusip9OfRefundedSecurity =
                                String.IsNullOrEmpty(dataReader["refunded_original_cusip"].ToString())
                                    ? null
                                    : dataReader["refunded_original_cusip"].ToString();
                            // These two new-CUSIP fields keep "" for a null column, so callers
                            // must test for empty as well as null.
                            security.NewCusip9OfRefundedSecurity = dataReader["refunded_new_cusip"].ToString();
                            security.NewCusip9OfUnrefundedBalance = dataReader["unrefunded_new_cusip"].ToString();
                            // The underwritten par value is parsed as a decimal, just like the
                            // maturity and snapshot principal amounts above.
                            security.ParValueUnderwritten =
                                ValueParser.ParseDecimal((dataReader["par_value_underwritten"].ToString()));
                            security.InterestRate = ValueParser.ParseDouble(dataReader["interest_rate"].ToString());
                            // The NIIDS price and yield go through ParseFloat, whereas
                            // InitialOfferingPrice uses ParseDouble, so the two prices are held in
                            // different numeric types.
                            security.NiidsInitialOfferingPrice = 
                                ValueParser.ParseFloat(dataReader["niids_initial_offering_price"].ToString());
                            security.NiidsInitialOfferingYield = 
                                ValueParser.ParseFloat(dataReader["niids_initial_offering_yield"].ToString());
                            // Every row loaded through this path came from the submission, so it
                            // is marked as in submission.
                            security.InSubmission = true;
                            // Records that the price came from the submission only when it parsed
                            // to a value; an unparseable or null price leaves the flag untouched.
                            if (security.InitialOfferingPrice.HasValue)
                            {
                                security.InitialOfferingPriceFromSub = true;
                            }

                            // The "as string" cast yields null for a database null, which leaves
                            // RetailOrderPeriodFlag at its default instead of forcing false.
                            string retailOrderPeriodFlag = dataReader["retail_order_period_ind"] as string;
                            if (!string.IsNullOrEmpty(retailOrderPeriodFlag))
                            {
                                security.RetailOrderPeriodFlag = retailOrderPeriodFlag.Equals("Y");
                            }
                            // The "as" casts give null for a database null, or for any value that
                            // is not a string, unlike the ToString calls above that give "".
                            security.SerialTermIndicator = dataReader["serial_term_type"] as String;
                            security.NiidsSecurityStatus = dataReader["security_status"] as string;
                            // The original issue discount price and yield come from the
                            // original_issuing_price columns and are parsed as floats, like the
                            // NIIDS values.
                            security.OriginalIssueDiscountPrice = 
                                ValueParser.ParseFloat(dataReader["original_issuing_price"].ToString());
                            security.OriginalIssueDiscountYield =
                                ValueParser.ParseFloat(dataReader["original_issuing_price_yield"].ToString());

                            // With the flag on, the v2 procedure is used and ratings are left
                            // unset here; with it off, the four agency ratings come from the
                            // cursor with their numeric codes.
                            if (!_featureSetSwitch.IsEnabled("CsmIssueDetailRating"))
                            {
                                // Each agency gives both a rating text and a numeric code parsed
                                // with ParseInteger. The Kroll and Moody's codes come from columns
                                // named *_code, and the Fitch and S&P codes from *_value.
                                security.FitchRating = dataReader["fitch_rating_lt"].ToString();
                                security.FitchRatingValue =
                                    ValueParser.ParseInteger(dataReader["fitch_rating_value"].ToString());
                                security.SnpRating = dataReader["snp_rating_lt"].ToString();
                                security.SnpRatingValue =
                                    ValueParser.ParseInteger(dataReader["snp_rating_value"].ToString());
                                security.KrollRating = dataReader["kroll_lt_rating"].ToString();
                                security.KrollRatingValue =
                                    ValueParser.ParseInteger(dataReader["kroll_lt_rating_code"].ToString());
                                security.MoodysRating = dataReader["moodys_lt_rating"].ToString();
                                security.MoodysRatingValue =
                                    ValueParser.ParseInteger(dataReader["moodys_lt_rating_code"].ToString());
                            }

                            // The same Security instance goes into both the SubmitterSecurity and
                            // the out list, so a change through either is seen by the other.
                            submitterSecurity.Security = security;
                            // Both lists are appended together, so they stay the same length and
                            // in cursor order.
                            submitterSecurities.Add(submitterSecurity);
                            securities.Add(security);
                        }
                    }
                }
            }

            // Rows come back in the order the procedure's cursor produced them; this method does
            // no sorting.
            return submitterSecurities;
        }

        /// <summary>
        /// Retrieves the submitted <see cref="Security">Securities</see> of an issue together with
        /// their security master data.
        /// </summary>
        public static List<SubmitterSecurity> GetSubmitterSecuritiesWithSecurityMasterData(string transactionId, 
            string issueId, out List<Security> securities)
        {
            // Unlike the instance method, this static method never consults the feature switch and
            // reads no ratings, NIIDS values, retail order period flag, serial term or discount
            // fields. It fills the same parallel pair of lists, in cursor order, with both lists
            // empty and not null when no rows return.
            var submitterSecurities = new List<SubmitterSecurity>();
            securities = new List<Security>();
            using (var cnn = Database.Instance.ReadConnection)
            {
                cnn.Open();

                using (IDbCommand cmd = cnn.CreateCommand())
                {
                    // This procedure name carries no schema prefix, unlike the others in this
                    // class, so it resolves against the connection's default schema.
                    cmd.CommandText = "pkg_submission.sp_get_submission_sm_cusips";
                    cmd.CommandType = CommandType.StoredProcedure;

                    // The parameters and output cursor are declared the same way as in the
                    // instance method, so the procedure must accept the same names.
                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId);
                    cmd.AddOutputParameter("p_cusip_list", ODT.Cursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // The SubmitterSecurity fields are mapped exactly as in the instance
                            // method, including the rule that only an exact "Y" sets OnRollup.
                            var submitterSecurity = new SubmitterSecurity
                            {
                                CusipStatus = dataReader["underwritten_status"].ToString(),
                                OnRollup = dataReader["rollup_flag"].ToString().Equals("Y"),
                                CusipId = dataReader["cusip_id"].ToString(),
                                TransactionId = dataReader["transaction_id"].ToString()
                            };

                            // As in the instance method, MaturityDateKbs is written into the
                            // SnapshotValues instance that Security already holds.
                            var security = new Security
                            {
                                Cusip9 = dataReader["cusip"].ToString(),
                                Cusip6 = dataReader["cusip_issuer"].ToString(),
                                CusipIssueCode = dataReader["cusip_issue"].ToString(),
                                CusipCheckDigit = dataReader["cusip_check_digit"].ToString(),
                                SnapshotValues =
                                {
                                    MaturityDateKbs = ValueParser.ParseDate(dataReader["maturity_date_kbs"].ToString())
                                },
                                MaturityDate = ValueParser.ParseDate(dataReader["maturity_date_user"].ToString())
                            };

                            // The SecurityIssueDTO exists only to carry the four reoffering and
                            // priced-to-call values into the mapper. It is not attached to the
                            // returned security.
                            var securityIssue = new SecurityIssueDTO
                            {
                                ReofferingPrice = ValueParser.ParseDouble(dataReader["reoffering_price"].ToString()),
                                ReofferingYield = ValueParser.ParseDouble(dataReader["reoffering_yield"].ToString()),
                                PricedToCallPrice = ValueParser.ParseDouble(dataReader["priced_to_call_price"].ToString())
                            };
                            // The DTO has to be fully filled before the mapper call on the next
                            // line reads it.
                            securityIssue.PricedToCallYield = ValueParser.ParseDouble(dataReader["priced_to_call_yield"].ToString());
                            // The offering price comes from security master data through the
                            // mapper, not from the submission, so InitialOfferingPriceFromSub is
                            // not set.
                            security.InitialOfferingPrice = IssueSecurityTreeMapper.GetInitialOfferingPriceFromSecurityMaster(securityIssue);
                            security.MaturityPrincipalAmount = 
                                ValueParser.ParseDecimal(dataReader["maturity_principal_amt"].ToString());
                            // From here on, the column mapping matches the instance method, apart
                            // from the refunded original CUSIP handling below.
                            security.MaturityDescription = dataReader["security_desc"].ToString();
                            security.SnapshotValues.FirstExecutionDateAndTime =
                                ValueParser.ParseDate(dataReader["first_execution_date_time"].ToString());
                            security.SnapshotValues.FirstExecutionTimeZone = dataReader["first_execution_time_zone"].ToString();
                            security.CouponKbs = ValueParser.ParseDouble(dataReader["coupon_kbs"].ToString());
                            security.SnapshotValues.DatedDateKbs = ValueParser.ParseDate(dataReader["dated_date_kbs"].ToString());
                            security.DatedDate = ValueParser.ParseDate(dataReader["dated_date_user"].ToString());
                            security.InterestRateType = dataReader["interest_type"].ToString();
                            security.SnapshotValues.PrincipalAmount =
                                ValueParser.ParseDecimal((dataReader["principal_amt"].ToString()));
                            security.SnapshotValues.PrincipalAmountInd = dataReader["principal_amt_ind"].ToString();
                            security.PutableFlag = dataReader["putable_flag"].ToString();
                            security.SettlementDate = ValueParser.ParseDate(dataReader["settlement_date"].ToString());
                            security.SnapshotValues.FormalAwardSaleDateTime =
                                ValueParser.ParseDate(dataReader["formal_award_date_time"].ToString());
                            security.SnapshotValues.FormalAwardSaleTimeZone = dataReader["formal_award_time_zone"].ToString();
                            // Here a null or empty refunded original CUSIP stays "", not null, so
                            // the same data can give different values depending on which of the
                            // two methods loaded it.
                            security.OriginalCusip9OfRefundedSecurity = dataReader["refunded_original_cusip"].ToString();
                            security.NewCusip9OfRefundedSecurity = dataReader["refunded_new_cusip"].ToString();
                            security.NewCusip9OfUnrefundedBalance = dataReader["unrefunded_new_cusip"].ToString();
                            security.ParValueUnderwritten =
                                ValueParser.ParseDecimal((dataReader["par_value_underwritten"].ToString()));
                            security.InterestRate = ValueParser.ParseDouble(dataReader["interest_rate"].ToString());
                            // InSubmission is set, but InitialOfferingPriceFromSub is not, because
                            // the price above came from security master data.
                            security.InSubmission = true;

                            // As in the instance method, the one Security instance is shared by
                            // the SubmitterSecurity and the out list.
                            submitterSecurity.Security = security;
                            submitterSecurities.Add(submitterSecurity);
                            securities.Add(security);
                        }
                    }
                }
            }

            return submitterSecurities;
        }

        /// <summary>
        /// Returns the retail order periods of every CUSIP in the issue, sorted by CUSIP and then
        /// by period order, whatever order the cursor returns them in.
        /// </summary>
        public List<G32RetailOrderPeriod> GetSecurityRetailOrderPeriods(string transactionId, string issueId)
        {
            // Periods are collected unsorted and ordered only on return, so the cursor's row order
            // has no effect on the result.
            var retailOrderPeriods = new List<G32RetailOrderPeriod>();

            using (var cnn = Database.Instance.ReadConnection)
            {
                cnn.Open();

                using (IDbCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = "emma.pkg_submission.sp_get_subm_cusip_rtl_ordr_prd";
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId);
                    // This procedure returns its rows through p_data rather than p_cusip_list, so
                    // the output name must match the procedure.
                    cmd.AddOutputParameter("p_data", ODT.Cursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // DateTime.Parse uses the current culture and throws on a null or
                            // unparseable column, so one bad row aborts the whole load.
                            var startTime = DateTime.Parse(dataReader["period_start_dt"].ToString());
                            // Like the start, the end is parsed with DateTime.Parse, so a null end
                            // column gives an empty string that throws and stops the load.
                            var endTime = DateTime.Parse(dataReader["period_end_dt"].ToString());

                            // Order uses Int32.Parse, so a null period_order ("" after ToString)
                            // throws a FormatException. The "HH:mm" format is 24-hour and drops
                            // seconds: a start of 2:30:45 PM gives StartTime "14:30", while
                            // StartDate keeps the full value.
                            retailOrderPeriods.Add(new G32RetailOrderPeriod
                            {
                                Cusip9 = dataReader["cusip9"] as string,
                                Order = Int32.Parse(dataReader["period_order"].ToString()),
                                StartDate = startTime,
                                EndDate = endTime,
                                StartTime = startTime.ToString("HH:mm"),
                                EndTime = endTime.ToString("HH:mm")
                            });
                        }
                    }
                }
            }

            // The default string comparer puts a null Cusip9 before any text and compares CUSIPs
            // culture-sensitively. For example, rows (B,1), (A,2), (A,1) come back as (A,1),
            // (A,2), (B,1).
            return retailOrderPeriods.OrderBy(m => m.Cusip9).ThenBy(m => m.Order).ToList();
        }

        /// <summary>
        /// Returns the advance refunding amount recorded for each submitted CUSIP of the issue, one
        /// entry per cursor row. No grouping is done, so a CUSIP repeated in the cursor appears
        /// more than once.
        /// </summary>
        public List<RefundedSecurity> GetG32RefundedSecurities(string transactionId, string issueId)
        {
            // The list starts empty, so an issue with no refunding rows gives an empty list, not
            // null.
            var refundedSecurities = new List<RefundedSecurity>();

            using (var cnn = Database.Instance.ReadConnection)
            {
                cnn.Open();

                using (IDbCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = "emma.pkg_submission.sp_get_subm_cusip_g32_advrefnd";
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.BindByName(true);
                    cmd.AddParameter("p_transaction_id", ODT.VARCHAR2, transactionId);
                    cmd.AddParameter("p_issue_id", ODT.VARCHAR2, issueId);
                    // As with the retail order periods, the rows come back through p_data, and
                    // p_db_result is declared but never read.
                    cmd.AddOutputParameter("p_data", ODT.Cursor);
                    cmd.AddOutputParameter("p_db_result", ODT.Int32);

                    using (IDataReader dataReader = cmd.ExecuteReader())
                    {
                        while (dataReader.Read())
                        {
                            // "as decimal?" succeeds only when the boxed column value is exactly a
                            // decimal. A database null, or a value that the provider returns as
                            // any other numeric type, gives a null RefundedAmount and raises no
                            // error.
                            refundedSecurities.Add(new RefundedSecurity
                            {
                                Cusip9 = dataReader["cusip9"] as string,
                                RefundedAmount = dataReader["advanced_refunding_amount"] as decimal?
                            });
                        }
                    }
                }
            }

            // Sorted by CUSIP only; rows that share a CUSIP keep the cursor's relative order,
            // because LINQ OrderBy is stable.
            return refundedSecurities.OrderBy(refund => refund.Cusip9).ToList();
        }
    }
}
