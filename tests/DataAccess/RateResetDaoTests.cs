/*
 * Tests RateResetDAO against a scripted database. Each test takes a Fresh database and uses Answer
 * to queue the result tables a stored procedure will return. It then calls one DAO method and
 * checks the mapped models. It also reads back, through Sent, the parameters the DAO bound. Answer
 * must come before the DAO call and Sent after it, and each test starts over with Fresh so no
 * script or recorded call leaks between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // ARS/VRDO rate resets, most recent detail and auction orders (RateResetDAO).
    public class RateResetDaoTests
    {
        [Fact]
        public void RateResets_FillArsRowsAndVrdoRowsEachTheirWay()
        {
            var db = Fresh();
            // The search asks for VRDO, yet each row is mapped by its own ars_vrdo_ind. The ARS
            // row takes its par from par_amount_auc and keeps the bid-to-cover ratio and control
            // number. The VRDO row takes par_amount_rem, the rate effective date and the bank-bond
            // and investor amounts instead. The 999 and 1 values are decoys that must not be read.
            db.Answer("pkg_avts.sp_get_avts_data_by_ars_vrdo", Database.Table(
                "cusip, interest_rate, rate_type, reset_date_time, ars_vrdo_ind, par_amount_auc, ars_bid_to_cover_ratio, rtrs_control_num, par_amount_rem, int_rate_eff_date, par_amount_bank_bond, par_amount_investors",
                R("030370AB1", 2.75m, "AUCTION", new DateTime(2024, 5, 1, 11, 0, 0), "ARS", 25000m, 1.8m, "R1", 999m, new DateTime(2024, 1, 1), 1m, 1m),
                R("030370AC9", 3.1m, "DAILY", new DateTime(2024, 5, 2), "VRDO", 999m, 9m, "R2", 5000000m, new DateTime(2024, 5, 3), 250000m, 4750000m)));

            var resets = new RateResetDAO().GetRateResetsByCusipAndResetTypeIndicator("030370", new List<string> { "S1", "S2" }, "VRDO");

            var ars = resets[0];
            // Database decimals come back as float for rates and ratios and as int for par, so
            // 2.75m is expected as 2.75f and 25000m as 25000.
            Assert.Equal(new object[] { "030370AB1", 2.75f, "AUCTION", new DateTime(2024, 5, 1, 11, 0, 0), 25000, 1.8f, "R1", null, null },
                new object[] { ars.Cusip, ars.InterestRate, ars.RateType, ars.ResetDateTime, ars.ParAmount, ars.BidToCoverRatio, ars.RtrsControlNumber, ars.RateEffectiveDate, ars.AggParAmountBankBonds });
            // EncryptedCusip must decrypt back to the plain cusip while never equalling it.
            Assert.Equal("030370AB1", ars.EncryptedCusip.DecryptCusip());
            Assert.NotEqual(ars.Cusip, ars.EncryptedCusip);
            var vrdo = resets[1];
            Assert.Equal(new object[] { 5000000, new DateTime(2024, 5, 3), 250000.0, 4750000.0, null, null },
                new object[] { vrdo.ParAmount, vrdo.RateEffectiveDate, vrdo.AggParAmountBankBonds, vrdo.AggParAmountInvestorsRA, vrdo.BidToCoverRatio, vrdo.RtrsControlNumber });
            var sent = Sent("pkg_avts.sp_get_avts_data_by_ars_vrdo");
            // The cusip list is joined with commas into one string parameter, so S1 and S2 become
            // "S1,S2".
            Assert.Equal(new[] { "030370", "S1,S2", "VRDO" }, new[] { sent["p_cusip"], sent["p_cusip_list"], sent["p_ars_vrdo_ind"] });
        }

        [Fact]
        public void RateResets_SearchedAsArs_ReadEveryRowAsArs()
        {
            var db = Fresh();
            // The indicator "TY" is neither ARS nor VRDO, and the interest rate and reset time are
            // null.
            db.Answer("pkg_avts.sp_get_avts_data_by_ars_vrdo", Database.Table("cusip, interest_rate, rate_type, reset_date_time, ars_vrdo_ind, par_amount_auc, ars_bid_to_cover_ratio, rtrs_control_num",
                R("030370AB1", null, "AUCTION", null, "TY", 100m, null, "R1")));

            // Searching as ARS maps every row the ARS way regardless of its indicator, so par
            // comes from par_amount_auc and the control number is kept. The null columns must not
            // throw.
            var reset = new RateResetDAO().GetRateResetsByCusipAndResetTypeIndicator("030370AB1", new List<string>(), ARSVRDOIndicator.ARS).Single();

            Assert.Equal(100, reset.ParAmount);
            Assert.Equal("R1", reset.RtrsControlNumber);
            // An empty cusip list is sent as an empty string.
            Assert.Equal("", Sent("pkg_avts.sp_get_avts_data_by_ars_vrdo")["p_cusip_list"]);
        }

        [Fact]
        public void MostRecentDetail_ReadsTheDataThenDealersLiquidityAndTenderAgents()
        {
            var db = Fresh();
            // The wrapper returns four tables in a fixed order: the detail row, then dealers, then
            // liquidity facilities, then tender agents.
            db.Answer("pkg_avts.sp_get_avts_data_wrapper",
                Database.Table("max_rate, min_rate, min_denom, notification_period, reset_period, interest_rate, rtrs_control_num", R(12m, 0.5m, 5000m, 7m, 1m, 3.25m, "R9")),
                Database.Table("dealer_name", R("Dealer A"), R("Dealer B")),
                Database.Table("liquid_facility_type, liquid_facility_exp_date, liquid_facility_provider", R("LOC", new DateTime(2026, 1, 1), "Bank")),
                Database.Table("rtrs_control_num, tender_agent", R("R9", "Agent")));

            // The data table has no cusip column, so the detail's Cusip comes from the argument.
            var d = new RateResetDAO().GetArsVrdoMostRecentDetailByCusipAndType("030370AB1", "VRDO");

            Assert.Equal(new object[] { "030370AB1", 12f, 0.5f, 5000, 7, 1, 3.25f, "R9" },
                new object[] { d.Cusip, d.MaximumRate, d.MinimumRate, d.MinimumDenomination, d.NotificationPeriod, d.ResetPeriod, d.InterestRate, d.RtrsControlNumber });
            Assert.Equal(new[] { "Dealer A", "Dealer B" }, d.Dealers);
            // Each liquidity row maps type to code, provider to provider identity and the
            // expiration date unchanged.
            Assert.Equal("LOC/Bank/" + new DateTime(2026, 1, 1), d.LiquidityFacilities.Select(l => l.LiquidityFacilityCode + "/" + l.LiquidityFacilityProviderIdentity + "/" + l.ExpirationDate).Single());
            Assert.Equal("R9/Agent", d.TenderAgents.Select(t => t.RtrsControlNumber + "/" + t.Name).Single());
            Assert.Equal("VRDO", Sent("pkg_avts.sp_get_avts_data_wrapper")["p_ars_vrdo_ind"]);
        }

        [Fact]
        public void MostRecentDetail_IsNullWithoutADataRow()
        {
            var db = Fresh();
            // With an empty first table the result is null even though the dealer table has a row.
            db.Answer("pkg_avts.sp_get_avts_data_wrapper", Database.Table("max_rate"), Database.Table("dealer_name", R("Dealer A")));

            Assert.Null(new RateResetDAO().GetArsVrdoMostRecentDetailByCusipAndType("030370AB1", "ARS"));
        }

        [Fact]
        public void AuctionOrders_AreGroupedByControlNumber()
        {
            var db = Fresh();
            // Rows are grouped by rtrs_control_num, and groups keep the order in which their first
            // row appears. A null rate or filled par stays null on the order.
            db.Answer("pkg_avts.sp_get_avts_bidding_by_cusip", Database.Table("rtrs_control_num, order_type, order_entity, order_int_rate, order_par_amount, order_filled_par",
                R("R1", "BUY", "DEALER", 2.5m, 1000m, 1000m), R("R1", "SELL", "ISSUER", null, 500m, 0m), R("R2", "HOLD", "INVESTOR", 2.6m, 200m, null)));

            var orders = new RateResetDAO().GetArsOrderInfo("030370AB1");

            Assert.Equal(new[] { "R1", "R2" }, orders.Keys);
            // Null values print as nothing, so the SELL order with no rate shows two adjacent
            // slashes.
            Assert.Equal(new[] { "BUY/DEALER/2.5/1000/1000", "SELL/ISSUER//500/0" }, orders["R1"].Select(o => o.OrderType + "/" + o.OrderEntity + "/" + o.OrderIntRate + "/" + o.OrderParAmount + "/" + o.OrderFilledPar));
            Assert.Single(orders["R2"]);
            Assert.Equal("030370AB1", Sent("pkg_avts.sp_get_avts_bidding_by_cusip")["p_cusip"]);

            // Older auction-rate orders have no control number; the first row still starts a group.
            Fresh().Answer("pkg_avts.sp_get_avts_bidding_by_cusip", Database.Table("rtrs_control_num, order_type, order_entity, order_int_rate, order_par_amount, order_filled_par",
                R(null, "BUY", "DEALER", 2.5m, 1000m, 1000m), R("R1", "SELL", "ISSUER", null, 500m, 0m)));
            // A null control number is keyed as an empty string.
            Assert.Equal(new[] { "", "R1" }, new RateResetDAO().GetArsOrderInfo("030370AB1").Keys);
        }

        /// <summary>
        /// Each search type calls its own procedure and sends a different checkbox parameter, one
        /// per InlineData row.
        /// </summary>
        [Theory]
        [InlineData(ArsVrdoSearchType.ARS, "pkg_avts.sp_ars_search", "p_auction_dealer")]
        [InlineData(ArsVrdoSearchType.VRDO, "pkg_avts.sp_vrdo_search", "p_lf_letter_of_credit")]
        public void StaticSearch_CallsTheTypesProcedureWithTheCriteriasPage(ArsVrdoSearchType type, string procedure, string checkbox)
        {
            var db = Fresh();
            db.Answer(procedure, Database.Table("reset_date_time, cusip, maturity_desc, maturity_date_kbs, maturity_date_csb, interest_rate, max_rate, min_rate, min_denom, reset_period, rate_type, approx_total, issuer_name, state, dated_date_kbs, dated_date_csb, par_amount_auc, ars_bid_to_cover_ratio, notification_period, dealer_name, int_rate_eff_date",
                R(null, "030370AB1", "2030", null, null, 1.5m, null, null, null, 7m, "AUCTION", 4m, "Ames", "IA", null, null, 100m, 2m, 7m, "Agent", null)));
            // Only InterestRateEnd is set, yet both rate bounds are expected as 1.5.
            // ResetPeriodBegin carries a fraction to show period bounds are not truncated to
            // integers.
            var criteria = new ArsVrdoSearchCriteriaForm { SearchType = type, PageNum = 2, InterestRateEnd = "1.5", ResetPeriodBegin = "12.5", AuctionParticipantDealer = true, LiquidityFacilityLetterOfCredit = true };

            var row = RateResetDAO.ArsVrdoSearch(criteria).Single();

            // RecordCount is read from approx_total, so every row carries the total count of 4.
            Assert.Equal("030370AB1/Ames/4", row.Cusip + "/" + row.IssuerName + "/" + row.RecordCount);
            // par_amount_auc is read only for ARS searches, and dealer_name becomes the
            // remarketing agent only for VRDO, so each type leaves the other field null.
            Assert.Equal(type == ArsVrdoSearchType.ARS ? 100f : (float?)null, row.ParAmount);
            Assert.Equal(type == ArsVrdoSearchType.ARS ? null : "Agent", row.RemarketingAgent);
            var sent = Sent(procedure);
            // The row window comes from the criteria's MinRowNum and MaxRowNum for page 2, and a
            // ticked checkbox is sent as "Y".
            Assert.Equal(new object[] { 1.5m, 1.5m, criteria.MinRowNum, criteria.MaxRowNum, "Y" },
                new[] { sent["p_interest_rate_low"], sent["p_interest_rate_high"], sent["p_row_min"], sent["p_row_max"], sent[checkbox] });
            // Rate and period bounds carry decimals and are bound as ArsVrdoDao binds them; row bounds stay integers.
            Assert.Equal(new[] { ODT.Float, ODT.Float, ODT.Int32 }, new[] { "p_interest_rate_low", "p_reset_period_high", "p_row_min" }.Select(n => sent.Parameters.Single(p => p.Name == n).Type).ToArray());
        }
    }
}
