using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Security details and the NIIDS merge (SecurityDAO, IssueSecurityTreeMapper, PublicPortalNiidsDataMerger).
    public class SecurityDaoTests
    {
        // Columns of the joined submission and security master cursors (GetSecurityIssueFromReader).
        internal const string JoinColumns = "cusip_issuer, sm_cusip_issuer, cusip_issue, sm_cusip_issue, dated_date_kbs, dated_date_csb, security_type, legal_issue_desc, legal_issuer_name, security_desc_kbs, security_desc_csb, first_maturity_date_issue, first_maturity_date_sm_issue, last_maturity_date_issue, last_maturity_date_sm_issue, issue_id, issue_hash, maturity_date_user, maturity_date_kbs, maturity_date_csb, interest_rate, interest_type, coupon_kbs, coupon_csb, principal_amt, maturity_principal_amt, initial_offering_price, reoffering_price, reoffering_yield, priced_to_call_price, priced_to_call_yield, state_csb, state_user, sm_issuer_name, issuer_name_csb, sm_issue_desc, rollup_issue_desc, dated_date_user_issue, sm_dated_date, dated_date_sm_issue";
        internal const string FullDetailColumns = JoinColumns + ", closing_date, transaction_id, submission_id, settlement_date, underwritten_status, original_dated_date, issue_type, change_in_cusip_flag, web_analytics_1, web_analytics_2, web_analytics_3, niids_initial_offering_price, niids_initial_offering_yield";
        // Columns of the security master cursors (SetCommonSecurityMasterFields) with the ratings.
        internal const string MasterColumns = "cusip, cusip_issue, cusip_issuer, dated_date_kbs, dated_date_csb, coupon_kbs, coupon_csb, off_settle_date, reoffering_price, reoffering_yield, priced_to_call_price, priced_to_call_yield, issue_desc_kbs, maturity_principal_amt, issue_desc_csb, maturity_date_kbs, maturity_date_csb, interest_type, fitch_rating_lt, fitch_rating_value, snp_rating_lt, snp_rating_value, kroll_lt_rating, kroll_lt_rating_code, moodys_lt_rating, moodys_lt_rating_code";
        /// <summary>
        /// Fixed issue hash passed in, returned through the rows, and compared in the asserts.
        /// </summary>
        internal const string Hash = "0123456789ABCDEF0123456789ABCDEF";

        /// <summary>
        /// Default full-detail row as name and value pairs; the pairs in more are appended after
        /// these defaults.
        /// </summary>
        internal static object[] FullDetailRow(params object[] more)
        {
            return Kit.R("cusip_issuer", "037833", "cusip_issue", "10", "security_type", "CUSIP9", "issue_id", "E1", "issue_hash", Hash,
                "maturity_date_csb", Kit.D(2030, 6, 1), "coupon_csb", 5m, "principal_amt", 1000000m, "reoffering_yield", 4.1m, "state_user", "CA",
                "issuer_name_csb", "City of X", "rollup_issue_desc", "GO Bonds", "security_desc_csb", "2030", "dated_date_sm_issue", Kit.D(2020, 1, 1),
                "underwritten_status", "UW", "transaction_id", "TR1", "submission_id", "S1", "issue_type", "NEWISSUE").Concat(more).ToArray();
        }

        [Fact]
        public void ASecurityIsReadFromTheJoinedDetailAndMergedWithItsMasterValues()
        {
            Kit.EnUs();
            var db = Database.Instance;
            // Database.Instance is shared, so queued answers and recorded calls from other tests
            // are cleared first.
            db.Reset();
            // The kbs maturity date (2030-07-01) and coupon (5.5) are added next to their csb
            // values (2030-06-01, 5) so the asserts show which one wins.
            db.Answer("pkg_cusip.sp_get_full_cusip_detail", Kit.Named(FullDetailColumns, FullDetailRow("maturity_date_kbs", Kit.D(2030, 7, 1), "coupon_kbs", 5.5m, "maturity_principal_amt", 250000m)));

            var security = new SecurityDAO().GetSecurity("037833100");

            // The nine-character CUSIP splits as 037833 / 10 / 0, and the maturity description
            // comes from security_desc_csb.
            Assert.Equal(new object[] { "037833100", "037833", "10", "0", "2030" }, new object[] { security.Cusip9, security.Cusip6, security.CusipIssueCode, security.CusipCheckDigit, security.MaturityDescription });
            Assert.Equal(Kit.D(2030, 7, 1), security.MaturityDate);
            Assert.Equal(5.5, security.InterestRate);
            Assert.Equal(250000m, security.MaturityPrincipalAmount);
            // No reoffering price is given, so the offering price falls to the reoffering yield,
            // 4.1. No user price is given, so it is not flagged as from the submission.
            Assert.Equal(4.1, security.InitialOfferingPrice);
            Assert.False(security.InitialOfferingPriceFromSub);
            Assert.Equal("UW", security.UnderwrittenStatus);
            var issue = security.Issue;
            Assert.Equal(new object[] { "E1", Hash, "CA", "City of X", "GO Bonds", "TR1", "NEWISSUE" }, new object[] { issue.IssueId, issue.IssueHashId, issue.State, issue.IssuerName, issue.IssueName, issue.TransactionId, issue.IssueType });
            // The issue dated date is read from dated_date_sm_issue.
            Assert.Equal(Kit.D(2020, 1, 1), issue.DatedDate);
            Assert.Equal("037833100", db.SentTo("pkg_cusip.sp_get_full_cusip_detail")[0]["p_cusip"]);
        }

        /// <summary>
        /// With the CsmIssueDetailRating switch the v2 procedure is called and the Fitch rating
        /// from the cursor is not taken.
        /// </summary>
        [Theory]
        [InlineData(false, "pkg_issue.sp_get_issue_sm_cusips_dsa", "AA")]
        [InlineData(true, "pkg_issue.sp_get_issue_sm_cusips_dsa_v2", null)]
        public void SecuritiesByIssueHashTakeRatingsOnlyWithoutTheCsmRatingSwitch(bool csmRatings, string procedure, string fitch)
        {
            var db = Database.Instance;
            db.Reset();
            // The maturity principal amount is sent as the string "500" and must still read as
            // 500m.
            db.Answer(procedure, Kit.Named(MasterColumns, Kit.R("cusip", "037833100", "cusip_issuer", "037833", "interest_type", "Z", "fitch_rating_lt", "AA", "fitch_rating_value", "3", "maturity_principal_amt", "500")));
            var dao = csmRatings ? new SecurityDAO(new FeaturesOn("CsmIssueDetailRating")) : new SecurityDAO();

            List<Security> securities;
            var submitted = dao.GetSubmitterSecuritiesByIssueHashId(Hash, out securities).Single();

            // The security in the out list is the same instance the submitter security wraps.
            Assert.Same(securities.Single(), submitted.Security);
            Assert.Equal(fitch, submitted.Security.FitchRating);
            Assert.Equal(500m, submitted.Security.MaturityPrincipalAmount);
            Assert.Equal(Hash, db.SentTo(procedure)[0]["p_issue_hash"]);
        }

        [Fact]
        public void NiidsSecuritiesAreReadInPipeBatchesAndSortedByCusip()
        {
            var db = Database.Instance;
            db.Reset();
            const string columns = "cusip9, maturity_date, initial_offering_price_percent, initial_offering_yield, formal_award_date_time, first_trade_exec_date_time";
            // Answers are served one per call, in order. The first batch answers with C3 and the
            // second with C1, so the sorted result does not depend on batch order.
            db.Answer("pkg_niids.sp_get_niids_cusips_norollup", Kit.Named(columns, Kit.R("cusip9", "C3", "initial_offering_price_percent", 99.5m)));
            db.Answer("pkg_niids.sp_get_niids_cusips_norollup", Kit.Named(columns, Kit.R("cusip9", "C1", "initial_offering_yield", 3.2m)));

            // A batch size of 2 over three CUSIPs gives two calls: "C1|C2" and then "C3".
            var rows = new SecurityDAO().GetNiidsSecuritiesWithoutNiidsRollup(new List<string> { "C1", "C2", "C3" }, 2);

            Assert.Equal(new object[] { "C1|C2", "C3" }, db.SentTo("pkg_niids.sp_get_niids_cusips_norollup").Select(s => s["p_cusip_list"]));
            Assert.Equal(new[] { "C1", "C3" }, rows.Select(r => r.Cusip9));
            // C2 has no row, so it is missing from the result. C1 has no price, so its price reads
            // null.
            Assert.Equal(new decimal?[] { null, 99.5m }, rows.Select(r => r.InitialOfferingPricePercent));
        }

        [Fact]
        public void ArsVrdoArdFlagsAndGroupSecurities()
        {
            var db = Database.Instance;
            db.Reset();
            // The Y/N flags map to booleans: N, Y, Y becomes false, true, true.
            db.Answer("pkg_avts.sp_get_has_ars_has_vrdo", Database.Table("has_ars, has_vrdo, has_ard", new object[] { "N", "Y", "Y" }));
            db.Answer("pkg_cd_submission.sp_get_group_cusips", Database.Table("cusip", new object[] { "037833100" }));

            var flags = new SecurityDAO().GetHasArsHasVrdoHasArd("037833100");
            var grouped = SecurityDAO.GetSecuritiesByCusip6ForGroup("037833", "G1").Single();

            Assert.Equal(new[] { false, true, true }, new[] { flags.HasArs, flags.HasVrdo, flags.HasArd });
            Assert.Equal("037833100", db.SentTo("pkg_avts.sp_get_has_ars_has_vrdo")[0]["p_cusip"]);
            Assert.Equal(new[] { "037833100", "037833" }, new[] { grouped.Cusip9, grouped.Cusip6 });
            Assert.Equal("G1", db.SentTo("pkg_cd_submission.sp_get_group_cusips")[0]["p_group_id"]);
        }

        [Fact]
        public void RowsGroupIntoIssuesByConsecutiveIdAndHash()
        {
            // Rows 1 to 3 form one issue, because a row with neither id nor hash joins the issue
            // before it. Row 4, with only a hash, starts a new issue. Row 5 repeats E1 but is not
            // consecutive, so it starts a third issue.
            var rows = new List<SecurityIssueDTO>
            {
                new SecurityIssueDTO { Cusip = "037833100", IssueId = "E1" },
                new SecurityIssueDTO { Cusip = "037833118", IssueId = "E1" },
                new SecurityIssueDTO { Cusip = "037833126" },
                new SecurityIssueDTO { Cusip = "594918104", IssueHash = Hash },
                new SecurityIssueDTO { Cusip = "037833134", IssueId = "E1" }
            };

            var issues = IssueSecurityTreeMapper.ToModel(rows);

            Assert.Equal(new[] { "E1", null, "E1" }, issues.Select(i => i.IssueId));
            Assert.Equal(new[] { 3, 1, 1 }, issues.Select(i => i.Securities.Count));
            // Every submitter security carries the guid of the issue it was grouped into.
            Assert.All(issues, i => Assert.All(i.SubmitterSecurities, s => Assert.Equal(i.IssueGuid, s.IssueGuid)));
        }

        /// <summary>
        /// Cases: with nothing supplied, the price falls to the priced-to-call price of 4.0. A
        /// NIIDS price leaves the price null. A user price of 1.5 is taken and flagged as from the
        /// submission. A refunding takes the master reoffering price of 2.0 over the user's 1.5.
        /// </summary>
        [Theory]
        [InlineData(null, null, null, null, 4.0)]
        [InlineData(null, 3.0f, null, 2.0, null)]
        [InlineData(null, null, 1.5, null, 1.5)]
        [InlineData("037833118", null, 1.5, 2.0, 2.0)]
        public void AFreshSecurityTakesTheUserPriceUnlessNiidsOrARefundingDecides(string refundedFrom, float? niidsPrice, double? userPrice, double? reofferingPrice, double? expected)
        {
            var dto = new SecurityIssueDTO { Cusip = "037833100", OriginalCusip9OfRefundedSecurity = refundedFrom, NiidsInitialOfferingPrice = niidsPrice, InitialOfferingPriceUser = userPrice,
                ReofferingPrice = reofferingPrice, PricedToCallPrice = 4.0, PrincipalAmountSM = 10m, MaturityPrincipalAmountUser = 7m };

            var security = IssueSecurityTreeMapper.ToModel(dto);

            Assert.Equal(expected, security.InitialOfferingPrice);
            // The principal is the user's 7 unless the security is a refunding, in which case it
            // is the master's 10.
            Assert.Equal(refundedFrom == null ? 7m : 10m, security.MaturityPrincipalAmount);
            Assert.Equal(userPrice != null && niidsPrice == null && refundedFrom == null, security.InitialOfferingPriceFromSub);
        }

        /// <summary>
        /// Cases: the security's own price of 1.0 is kept. Without one, the master reoffering yield
        /// of 2.0 fills it. A NIIDS price leaves it null.
        /// </summary>
        [Theory]
        [InlineData(null, null, 2.0, 2.0)]
        [InlineData(1.0, null, 2.0, 1.0)]
        [InlineData(null, 3.0f, 2.0, null)]
        public void ASubmittedSecurityKeepsItsOwnValuesAndRatings(double? ownPrice, float? niidsPrice, double? reofferingYield, double? expected)
        {
            var submitted = new Security("037833100") { InitialOfferingPrice = ownPrice, NiidsInitialOfferingPrice = niidsPrice, MaturityPrincipalAmount = 5m, FitchRating = "A" };
            var dto = new SecurityIssueDTO { Cusip = "037833100", ReofferingYield = reofferingYield, PrincipalAmountSM = 9m, FitchRating = "BBB", SnpRating = "AA", IssuerNameSM = "X" };

            var merged = IssueSecurityTreeMapper.MergeSubmittedSecurityWithSecurityMaster(submitted, dto);

            // The submitted instance is changed in place and returned.
            Assert.Same(submitted, merged);
            Assert.Equal(expected, merged.InitialOfferingPrice);
            Assert.Equal(5m, merged.MaturityPrincipalAmount);
            // The submitted Fitch "A" beats the master's "BBB". The missing S&P rating and the
            // issuer name are filled from the master.
            Assert.Equal(new[] { "A", "AA", "X" }, new[] { merged.FitchRating, merged.SnpRating, merged.Issue.IssuerName });
        }

        /// <summary>
        /// Each case nulls one more leading field, showing the fallback order: price, then yield,
        /// then call price, then call yield.
        /// </summary>
        [Theory]
        [InlineData(1.0, 2.0, 3.0, 4.0, 1.0)]
        [InlineData(null, 2.0, 3.0, 4.0, 2.0)]
        [InlineData(null, null, 3.0, 4.0, 3.0)]
        [InlineData(null, null, null, 4.0, 4.0)]
        public void TheMasterOfferingPriceIsTheFirstOfPriceYieldCallPriceCallYield(double? price, double? yield, double? callPrice, double? callYield, double expected)
        {
            Assert.Equal(expected, IssueSecurityTreeMapper.GetInitialOfferingPriceFromSecurityMaster(
                new SecurityIssueDTO { ReofferingPrice = price, ReofferingYield = yield, PricedToCallPrice = callPrice, PricedToCallYield = callYield }));
        }

        [Fact]
        public void NiidsDataFillsIssueTimesAndSecurityPricesUnlessTheSubmissionGaveThem()
        {
            var db = Database.Instance;
            db.Reset();
            const string columns = "cusip9, maturity_date, initial_offering_price_percent, initial_offering_yield, formal_award_date_time, first_trade_exec_date_time";
            var award = new DateTime(2024, 4, 1, 10, 0, 0);
            // The first call answers for the issue's two securities. Only the second row's award
            // time, award, and its first-trade time end up on the issue; the first row's award
            // time is a day earlier.
            db.Answer("pkg_niids.sp_get_niids_cusips_norollup", Database.Table(columns,
                new object[] { "037833100", Kit.D(2030, 1, 1), 99.5m, null, award.AddDays(-1), null },
                new object[] { "594918104", Kit.D(2035, 1, 1), null, 3.25m, award, award.AddHours(1) }));
            // This second answer is only reached by Merge(single) below.
            db.Answer("pkg_niids.sp_get_niids_cusips_norollup", Database.Table(columns, new object[] { "594918104", null, null, 3.25m, null, null }));
            // E2 gets only an award time and E4 only a first-execution time.
            db.Answer("pkg_issue.sp_get_niids_data", Database.Table("issue_id, formal_award_date_time, first_trade_exec_date_time", new object[] { "E2", award, null }, new object[] { "E4", null, award }));
            var plain = new Security("037833100") { InitialOfferingPrice = 101 };
            var submitted = new Security("594918104") { InSubmission = true, InitialOfferingPrice = 100, InitialOfferingPriceFromSub = true };
            var issue = new Issue { Securities = new List<Security> { plain, submitted } };
            var merger = new PublicPortalNiidsDataMerger();

            merger.Merge(issue);

            Assert.Equal(award, issue.FormalAwardDateTime);
            Assert.Equal(award.AddHours(1), issue.FirstExecutionDateTime);
            Assert.Equal(99.5f, plain.NiidsInitialOfferingPrice);
            // The NIIDS price replaces the plain security's own price of 101, which becomes null.
            Assert.Null(plain.InitialOfferingPrice);
            // The submitted security's price came from the submission, so it is kept and no NIIDS
            // yield is set on it.
            Assert.Equal(100, submitted.InitialOfferingPrice);
            Assert.Null(submitted.NiidsInitialOfferingYield);

            // E1 already has both times and is left out of the query. E4 is queried because its
            // first-execution time is missing, but it keeps its own award time (award plus two
            // days). E3 has no row and stays null.
            var issues = new List<Issue> { new Issue { IssueId = "E1", FormalAwardDateTime = award, FirstExecutionDateTime = award }, new Issue { IssueId = "E2" }, new Issue { IssueId = "E3" }, new Issue { IssueId = "E4", FormalAwardDateTime = award.AddDays(2) } };
            merger.Merge(issues);
            Assert.Equal("E2|E3|E4", db.SentTo("pkg_issue.sp_get_niids_data")[0]["p_issue_ids"]);
            Assert.Equal(new DateTime?[] { award, award, null, award.AddDays(2) }, issues.Select(i => i.FormalAwardDateTime));
            Assert.Equal(award, issues[3].FirstExecutionDateTime);

            var single = new Security("594918104");
            merger.Merge(single);
            merger.Merge(submitted);
            Assert.Equal(3.25f, single.NiidsInitialOfferingYield);
            // Only Merge(issue) and Merge(single) call the procedure; Merge(submitted) sends
            // nothing.
            Assert.Equal(2, db.SentTo("pkg_niids.sp_get_niids_cusips_norollup").Count);
        }
    }
}
