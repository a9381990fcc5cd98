using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // ARS/VRDO (AVTS) data ingest, the write side (ShortSubscriptionDAO).
    public class ShortSubscriptionDaoTests
    {
        /// <summary>
        /// The record maps straight onto the insert call, except for two things. The rate fields
        /// are text and are parsed to numbers. A field the record leaves unset still goes out, as
        /// DBNull.
        /// </summary>
        [Fact]
        public void SaveRecord_SendsEveryFieldWithTheRatesParsed()
        {
            var db = Fresh();
            db.Answer("pkg_avts.sp_avts_data_insert").WithOutput("p_db_result", 0m);
            var record = new AvtsDataRecord
            {
                SequenceNum = 12m, AvtsCtrlNum = "R100", Cusip9 = "030370AB1", ArsVrdoInd = "VRDO", Canceled = 0m,
                PublishDateTime = new DateTime(2024, 5, 1, 9, 0, 0), ResetDateTime = new DateTime(2024, 5, 1), InterestRate = 3.1m,
                RateType = "DAILY", MinRate = " nc ", MaxRate = "12.5", ParAmountRemarketed = 5000000m, IntRateEffDate = new DateTime(2024, 5, 2)
            };

            ShortSubscriptionDAO.SaveAVTSDataRecord(record);

            var sent = Sent("pkg_avts.sp_avts_data_insert");
            Assert.Equal(new object[] { 12m, "R100", "030370AB1", "VRDO", 0m, 3.1m, "DAILY", 5000000m, new DateTime(2024, 5, 2) },
                new[] { sent["p_sequence_num"], sent["p_rtrs_control_num"], sent["p_cusip"], sent["p_ars_vrdo_ind"], sent["p_canceled"], sent["p_interest_rate"], sent["p_rate_type"], sent["p_par_amount_rem"], sent["p_int_rate_eff_date"] });
            // The padded " nc " is recognised after trimming and sent as 999.99, not parsed as a
            // number.
            Assert.Equal(999.99m, sent["p_min_rate"]);
            Assert.Equal(12.5m, sent["p_max_rate"]);
            // ParAmountAuctioned is never set on the record, so it goes as DBNull rather than
            // zero.
            Assert.Equal(DBNull.Value, sent["p_par_amount_auc"]);
            // Exactly 22 inputs go out. Adding or dropping a parameter in the DAO changes this
            // count, which keeps the call in step with the procedure.
            Assert.Equal(22, sent.Parameters.Count(p => p.Direction == System.Data.ParameterDirection.Input));
        }

        [Fact]
        public void SaveRecord_SendsNoRateForABlankOne_AndFailsOnRateText()
        {
            var db = Fresh();
            db.Answer("pkg_avts.sp_avts_data_insert").WithOutput("p_db_result", 0m);

            // Whitespace-only and null rate text both mean no rate and are sent as DBNull.
            ShortSubscriptionDAO.SaveAVTSDataRecord(new AvtsDataRecord { MinRate = "  ", MaxRate = null });
            Assert.Equal(DBNull.Value, Sent("pkg_avts.sp_avts_data_insert")["p_min_rate"]);
            // Text that is neither blank nor the marker is parsed as a decimal. "N/A" throws
            // FormatException before anything is sent.
            Assert.Throws<FormatException>(() => ShortSubscriptionDAO.SaveAVTSDataRecord(new AvtsDataRecord { MinRate = "N/A" }));
            // Only the first save reached the database, because the failing one threw while its
            // parameters were being built.
            Assert.Single(db.SentTo("pkg_avts.sp_avts_data_insert"));
        }

        [Fact]
        public void ChildRows_GoUnderTheRecordsControlNumber()
        {
            var db = Fresh();
            foreach (var p in new[] { "pkg_avts.sp_avts_dealer_insert", "pkg_avts.sp_avts_liq_insert", "pkg_avts.sp_avts_tender_insert", "pkg_avts.sp_avts_bidding_insert" })
            {
                db.Answer(p).WithOutput("p_db_result", 0m);
            }

            ShortSubscriptionDAO.SaveDealers("R100", "Dealer A");
            ShortSubscriptionDAO.SaveLiquidityFacilities("R100", "LOC", new DateTime(2026, 1, 1), "Bank B");
            ShortSubscriptionDAO.SaveTenderAgents("R100", "Agent C");
            ShortSubscriptionDAO.SaveBiddingInformation("R100", "BUY", "DEALER", "NC", "1000", "500");

            // Every child insert is keyed by the parent record's control number, passed as the
            // first argument.
            Assert.All(db.Sent, c => Assert.Equal("R100", c["p_rtrs_control_num"]));
            Assert.Equal("Dealer A", Sent("pkg_avts.sp_avts_dealer_insert")["p_dealer_name"]);
            var liquidity = Sent("pkg_avts.sp_avts_liq_insert");
            Assert.Equal(new object[] { "LOC", new DateTime(2026, 1, 1), "Bank B" }, new[] { liquidity["p_facility_type"], liquidity["p_facility_date"], liquidity["p_facility_provider"] });
            Assert.Equal("Agent C", Sent("pkg_avts.sp_avts_tender_insert")["p_tender_agent"]);
            var bid = Sent("pkg_avts.sp_avts_bidding_insert");
            // Bidding values pass through as strings, unlike the record's rates, so "NC" here is
            // not turned into 999.99.
            Assert.Equal(new object[] { "BUY", "DEALER", "NC", "1000", "500" },
                new[] { bid["p_order_type"], bid["p_order_entity"], bid["p_order_int_rate"], bid["p_order_par_amount"], bid["p_order_filled_par"] });
        }

        /// <summary>
        /// Only a result of 0 is success. A result of 1, or no result at all, makes every write
        /// throw DAOException.
        /// </summary>
        [Theory]
        [InlineData(1)]
        [InlineData(null)]
        public void EveryWrite_FailsOnANonZeroOrMissingResult(int? rc)
        {
            var db = Fresh();
            foreach (var p in new[] { "pkg_avts.sp_avts_data_insert", "pkg_avts.sp_avts_dealer_insert", "pkg_avts.sp_avts_liq_insert", "pkg_avts.sp_avts_tender_insert", "pkg_avts.sp_avts_bidding_insert", "pkg_avts.sp_avts_get_sequence" })
            {
                db.Answer(p).WithOutput("p_db_result", (decimal?)rc);
            }

            Assert.Throws<DAOException>(() => ShortSubscriptionDAO.SaveAVTSDataRecord(new AvtsDataRecord()));
            Assert.Throws<DAOException>(() => ShortSubscriptionDAO.SaveDealers("R", "D"));
            Assert.Throws<DAOException>(() => ShortSubscriptionDAO.SaveLiquidityFacilities("R", "T", DateTime.MinValue, "P"));
            Assert.Throws<DAOException>(() => ShortSubscriptionDAO.SaveTenderAgents("R", "A"));
            Assert.Throws<DAOException>(() => ShortSubscriptionDAO.SaveBiddingInformation("R", null, null, null, null, null));
            // The sequence read checks p_db_result the same way the inserts do.
            Assert.Throws<DAOException>(() => ShortSubscriptionDAO.GetSequenceNumber());
        }

        [Fact]
        public void SequenceNumber_ComesFromTheOutput()
        {
            var db = Fresh();
            // The sequence arrives as a decimal output and is returned as an int, so 4711m becomes
            // 4711.
            db.Answer("pkg_avts.sp_avts_get_sequence").WithOutput("p_max_sequence", 4711m).WithOutput("p_db_result", 0m);

            Assert.Equal(4711, ShortSubscriptionDAO.GetSequenceNumber());
        }
    }
}
