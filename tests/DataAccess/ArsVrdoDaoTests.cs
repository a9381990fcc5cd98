using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // ARS/VRDO market-activity search (ArsVrdoDao).
    public class ArsVrdoDaoTests
    {
        /// <summary>
        /// These are the columns both searches return. ARS adds the auction par and bid-to-cover
        /// ratio; VRDO adds the notification period, dealer and rate effective date.
        /// </summary>
        private const string Columns = "reset_date_time, cusip, maturity_desc, maturity_date_kbs, maturity_date_csb, interest_rate, max_rate, min_rate, min_denom, reset_period, rate_type, approx_total, issuer_name, state, dated_date_kbs, dated_date_csb";

        [Fact]
        public void ArsSearch_SendsTheArsFiltersWithOneSidedRangesClosed_AndMapsTheAuctionColumns()
        {
            var db = Fresh();
            db.Answer("pkg_avts.sp_ars_search", Database.Table(Columns + ", par_amount_auc, ars_bid_to_cover_ratio",
                R(new DateTime(2024, 5, 1, 11, 0, 0), "030370AB1", "5% 2030", new DateTime(2030, 7, 1), new DateTime(2030, 7, 2), 2.75m, 12m, null, 25000m, 7m, "AUCTION", 31m, "Ames", "IA", null, new DateTime(2001, 1, 1), 50000m, 1.8m)));
            var criteria = new ArsVrdoSearchCriteriaForm
            {
                SearchType = ArsVrdoSearchType.ARS, Cusip = "030370", State = "IA", BidToCoverRatioBegin = "1.5", AuctionDateEnd = "05/31/2024",
                AuctionParticipantDealer = true, MinimumRateBegin = "0.25", MinimumRateEnd = "1", SortExpression = "cusip", PageNum = 1
            };

            var row = new ArsVrdoDao().ArsVrdoSearch(criteria).Single();

            // Display dates take the _kbs column and fall back to _csb when it is null, so
            // maturity shows 2030-07-01 and dated shows 2001-01-01. approx_total becomes
            // RecordCount.
            Assert.Equal(new object[] { new DateTime(2024, 5, 1, 11, 0, 0), "030370AB1", "5% 2030", new DateTime(2030, 7, 1), 2.75f, 12f, null, 25000, 7, "AUCTION", 31, "Ames", "IA", new DateTime(2001, 1, 1) },
                new object[] { row.ResetDateTime, row.Cusip, row.MaturityDescription, row.DisplayMaturityDate, row.CouponRate, row.MaximumRate, row.MinimumRate, row.MinimumDenomination, row.ResetPeriod, row.RateType, row.RecordCount, row.IssuerName, row.State, row.DisplayDatedDate });
            Assert.Equal(50000f, row.ParAmount);
            Assert.Equal(1.8f, row.BidToCoverRatio);
            var sent = Sent("pkg_avts.sp_ars_search");
            // A range given at one end only is sent with both bounds at that end: 1.5 to 1.5, and
            // 05/31/2024 to 05/31/2024. A true flag sends "Y" and an unset one DBNull. p_row_max
            // is 3000.
            Assert.Equal(new object[] { "030370", "IA", 1.5m, 1.5m, "Y", DBNull.Value, new DateTime(2024, 5, 31), new DateTime(2024, 5, 31), 0.25m, 1m, 3000, criteria.MinRowNum },
                new[] { sent["p_cusip"], sent["p_state"], sent["p_bid_to_cover_low"], sent["p_bid_to_cover_high"], sent["p_auction_dealer"], sent["p_auction_issuer"],
                        sent["p_reset_date_low"], sent["p_reset_date_high"], sent["p_minimum_rate_low"], sent["p_minimum_rate_high"], sent["p_row_max"], sent["p_row_min"] });
            // The dealer name filter is not sent for an ARS search.
            Assert.DoesNotContain(sent.Parameters, p => p.Name == "p_dealer_name");
        }

        [Fact]
        public void VrdoSearch_CallsV2WithTheLiquidityAndAgentFilters_AndMapsTheRemarketingColumns()
        {
            var db = Fresh();
            db.Answer("pkg_avts.sp_vrdo_search_v2", Database.Table(Columns + ", notification_period, dealer_name, int_rate_eff_date",
                R(null, "030370AC9", null, null, null, 3.1m, null, null, null, 1m, "DAILY", 1m, null, null, null, null, 7m, "Agent A", new DateTime(2024, 5, 2)),
                R(null, "030370AD7", null, null, null, null, null, null, null, null, "WEEKLY", 1m, null, null, null, null, null, null, null)));
            var criteria = new ArsVrdoSearchCriteriaForm
            {
                SearchType = ArsVrdoSearchType.VRDO, LiquidityFacilityLetterOfCredit = true, RateEffectiveDateBegin = "05/01/2024", RateEffectiveDateEnd = "05/03/2024",
                RemarketingAgent = "Agent", LiquidityFacilityProviderIdentity = "Bank"
            };

            var rows = new ArsVrdoDao().ArsVrdoSearch(criteria);

            // VRDO rows leave ParAmount null. A null dealer_name, as in the second row, gives an
            // empty RemarketingAgent.
            Assert.Equal(new object[] { 7, "Agent A", new DateTime(2024, 5, 2), null }, new object[] { rows[0].NotificationPeriod, rows[0].RemarketingAgent, rows[0].RateEffectiveDate, rows[0].ParAmount });
            Assert.Equal("", rows[1].RemarketingAgent);
            var sent = Sent("pkg_avts.sp_vrdo_search_v2");
            Assert.Equal(new object[] { "Y", DBNull.Value, new DateTime(2024, 5, 1), new DateTime(2024, 5, 3), "Agent", "Bank" },
                new[] { sent["p_lf_letter_of_credit"], sent["p_lf_self_liquidity"], sent["p_rate_eff_date_low"], sent["p_rate_eff_date_high"], sent["p_dealer_name"], sent["p_lf_identity_string"] });
            // The VRDO call carries neither the row minimum nor the auction dealer filter.
            Assert.DoesNotContain(sent.Parameters, p => p.Name == "p_row_min" || p.Name == "p_auction_dealer");
        }

        [Fact]
        public void Search_RejectsARangeBoundThatIsNotANumber()
        {
            Fresh();

            // A bound that is not a number throws FormatException before any database call.
            Assert.Throws<FormatException>(() => new ArsVrdoDao().ArsVrdoSearch(new ArsVrdoSearchCriteriaForm { InterestRateBegin = "abc" }));
            Assert.Empty(Database.Instance.Sent);
        }
    }
}
