using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.ROP;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Primary-market submission read (SubmissionDAO, SubmitterSecurityDAO, SubmissionContactDAO,
    // HistoricalSubmissionDAO's issue and G-32 reads).
    public class SubmissionDaoTests
    {
        /// <summary>
        /// SubmissionRow gives one value per name here, in the same order. Reordering one without
        /// the other shifts every mapped field.
        /// </summary>
        internal const string SubmissionColumns = "submission_id, transaction_id, update_date_time, submission_type, submission_status, offering_type, os_availability_status, pos_availability_status, document_availability_contact, uw_spread, uw_spread_disclosure_ind, fee_exempt_mfs_flag, fee_exempt_lo_flag, fee_exempt_under_1mm_flag, fee_exempt_putable_9mth_flag, fee_exempt_mature_9mth_flag, fee_discount_mature_2yr_flag, fee_discount_putable_2yr_flag, PRINCIPAL_TORROTO_ID, update_user, cp_message_override_flag, initial_submission_date, document_disclosure_option, exclude_refunded_issue_flag, exclude_refunding_issue_flag, ISSUER_VOLUNTARY_FLAG";

        /// <summary>
        /// The flag values mix "Y", "N", a lowercase "y" and null on purpose. submission_id holds
        /// "ignored" because the DAO takes the id from its argument.
        /// </summary>
        internal static object[] SubmissionRow()
        {
            return R("ignored", "T7", new DateTime(2024, 5, 1, 9, 0, 0), "NEWISSUE", "PUBLISHED", "NEGOTIATED", null, "AVAILABLE", "Jo", 1.25m, "Y",
                "Y", "N", "y", null, "Y", "N", "Y", "P123", "user1", "Y", new DateTime(2024, 4, 1), null, "N", "Y", "Y");
        }

        private const string CusipColumns = "underwritten_status, rollup_flag, cusip_id, transaction_id, cusip, cusip_issuer, cusip_issue, cusip_check_digit, maturity_date_kbs, maturity_date_user, initial_offering_price, maturity_principal_amt, security_desc, first_execution_date_time, first_execution_time_zone, coupon_kbs, dated_date_kbs, dated_date_user, interest_type, principal_amt, principal_amt_ind, putable_flag, settlement_date, formal_award_date_time, formal_award_time_zone, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip, par_value_underwritten, interest_rate, niids_initial_offering_price, niids_initial_offering_yield, retail_order_period_ind, serial_term_type, security_status, original_issuing_price, original_issuing_price_yield";
        private const string RatingColumns = ", fitch_rating_lt, fitch_rating_value, snp_rating_lt, snp_rating_value, kroll_lt_rating, kroll_lt_rating_code, moodys_lt_rating, moodys_lt_rating_code";

        [Fact]
        public void SubmissionById_MapsTheFirstRow()
        {
            var db = Fresh();
            db.Answer("pkg_submission.sp_get_submission", Database.Table(SubmissionColumns, SubmissionRow()));

            // The id comes back as "E1", taken from the argument, even though the row's
            // submission_id says otherwise.
            var s = new SubmissionDAO().GetSubmissionBySubmissionId("E1");

            Assert.Equal(new[] { "E1", "T7", "NEWISSUE", "PUBLISHED", "NEGOTIATED", "AVAILABLE", "P123", "user1" },
                new[] { s.SubmissionId, s.TransactionId, s.Type, s.Status, s.OfferingType, s.PosAvailabilityStatus, s.SubmittingPrincipalTorrotoId, s.UpdateUser });
            Assert.Null(s.OsAvailabilityStatus);
            Assert.Null(s.DocumentDisclosureOption);
            Assert.Equal(1.25m, s.UnderwriterSpread);
            Assert.Equal(new DateTime(2024, 5, 1, 9, 0, 0), s.UpdateDate);
            // FirstTransactionUpdateDate is read from initial_submission_date, not
            // update_date_time.
            Assert.Equal(new DateTime(2024, 4, 1), s.FirstTransactionUpdateDate);
            // Only an uppercase "Y" is true. The lowercase "y" in fee_exempt_under_1mm_flag and
            // the null putable flag both read as false.
            Assert.Equal(new[] { true, false, false, false, true, false, true, true, false, true, true },
                new[] { s.MunicipalFundSecurityExemptionFlag, s.OfferingExemptFromSECRule15c212UnderSectionD1iExemptionFlagLimitedOffering,
                        s.OfferingLessThan1000000ExemptionFlag, s.SecuritiesPutableLessThan9MonthsExemptionFlag, s.SecuritiesMatureLessThan9MonthsExemptionFlag,
                        s.SecuritiesMatureLessThan2YearsDiscountFlag, s.SecuritiesPutableLessThan2YearsDiscountFlag, s.CommercialPaperAcknowledgment,
                        s.ExcludeRefundedIssueFlag, s.ExcludeRefundingIssueFlag, s.IssuerVoluntaryFlag });
            Assert.Equal("E1", Sent("pkg_submission.sp_get_submission")["p_submission_id"]);
        }

        [Fact]
        public void SubmissionIssues_BuildEachIssueWithItsRetailOrderPeriodFlag()
        {
            var db = Fresh();
            db.Answer("pkg_submission.sp_get_submission_issues", Database.Table(
                "issue_id, issue_desc, issuer_name, state, issue_type, security_type, closing_date, retail_order_period_flag",
                R("I1", "Series A", "Ames", "IA", "NEWISSUE", "CUSIP9", new DateTime(2024, 6, 1), "N"),
                R("I2", "Series B", "Ames", "IA", "NEWISSUE", "CUSIP9", null, null)));

            var issues = new SubmissionDAO().GetSubmissionIssuesByTransactionId("T7");

            Assert.Equal(new[] { "I1", "I2" }, issues.Select(i => i.IssueId));
            Assert.Equal("Series A", issues[0].IssueName);
            // A non-null closing_date marks ClosingDateExistedOnIssue. A null one clears it.
            Assert.True(issues[0].ClosingDateExistedOnIssue);
            // A retail_order_period_flag of "N" still builds a RetailOrderPeriod, with
            // RetailOrderPeriodExists false.
            Assert.False(issues[0].RetailOrderPeriod.RetailOrderPeriodExists);
            Assert.False(issues[1].ClosingDateExistedOnIssue);
            // A null flag leaves RetailOrderPeriod null, so callers must check it before use.
            Assert.Null(issues[1].RetailOrderPeriod);
            Assert.Equal("T7", Sent("pkg_submission.sp_get_submission_issues")["p_transaction_id"]);
        }

        /// <summary>
        /// The other-MFS flag takes precedence over the 529 flag. The commercial paper flag gives
        /// CUSIP6 even when the non-CUSIP flag is also set. With all type flags off, the submission
        /// type NEWISSUE is kept. A result of 100 does not throw.
        /// </summary>
        [Theory]
        [InlineData("Y", "Y", "N", "N", 0, "OTHERMFS", "CUSIP9")]
        [InlineData("Y", "N", "Y", "Y", 100, "529", "CUSIP6")]
        [InlineData("N", "N", "N", "Y", 0, "NEWISSUE", "NONCUSIP")]
        public void VerifySubmission_DerivesIssueAndSecurityTypeFromTheFlags(string f529, string otherMfs, string cp, string nonCusip, int rc, string issueType, string securityType)
        {
            var db = Fresh();
            db.Answer("pkg_submission.sp_verify_submission_id")
              .WithOutput("p_submission_id", "E1").WithOutput("p_submission_status", "DRAFT").WithOutput("p_submission_type", "NEWISSUE")
              .WithOutput("p_529_flag", f529).WithOutput("p_othermfs_flag", otherMfs)
              .WithOutput("p_commercial_paper_flag", cp).WithOutput("p_noncusip_flag", nonCusip).WithOutput("p_db_result", (decimal)rc);

            var s = SubmissionDAO.VerifySubmissionBySubmissionIdAndTorrotoId("E1", "P1");

            // The principal id is echoed from the argument, not read from an output.
            Assert.Equal(new[] { "E1", "DRAFT", "P1" }, new[] { s.SubmissionId, s.Status, s.SubmittingPrincipalTorrotoId });
            Assert.Equal(issueType, s.Issues.Single().IssueType);
            Assert.Equal(securityType, s.Issues.Single().SecurityType);
            Assert.Equal("P1", Sent("pkg_submission.sp_verify_submission_id")["p_torroto_id"]);
        }

        [Fact]
        public void VerifySubmission_GivesNullWithoutIdsAndThrowsOnAnotherResult()
        {
            var db = Fresh();
            // Answers for one procedure are queued and used in call order.
            db.Answer("pkg_submission.sp_verify_submission_id").WithOutput("p_db_result", 0m);
            db.Answer("pkg_submission.sp_verify_submission_id").WithOutput("p_db_result", 1m);

            // A 0 result with no submission outputs yields null, not an empty submission.
            Assert.Null(SubmissionDAO.VerifySubmissionBySubmissionIdAndTorrotoId("E1", "P1"));
            // Any result other than 0 or 100 throws.
            Assert.Throws<DAOException>(() => SubmissionDAO.VerifySubmissionBySubmissionIdAndTorrotoId("E1", "P1"));
        }

        /// <summary>
        /// The arguments are column-name and value pairs for Named. Extra pairs are appended so a
        /// test can add rating or pricing columns.
        /// </summary>
        private static object[] CusipRow(params object[] extra)
        {
            return R("underwritten_status", "UW", "rollup_flag", "Y", "cusip_id", "C1", "transaction_id", "T7", "cusip", "030370AB1",
                "cusip_issuer", "030370", "cusip_issue", "AB", "cusip_check_digit", "1", "maturity_date_user", new DateTime(2030, 7, 1),
                "initial_offering_price", 99.5m, "maturity_principal_amt", 1000000m, "security_desc", "5% 2030", "interest_rate", 5m,
                "retail_order_period_ind", "Y", "niids_initial_offering_yield", 3.25m).Concat(extra).ToArray();
        }

        [Fact]
        public void SubmitterSecurities_MapTheCusipRowsWithTheirRatings()
        {
            var db = Fresh();
            db.Answer("emma.pkg_submission.sp_get_submission_cusips", Named(CusipColumns + RatingColumns,
                CusipRow("fitch_rating_lt", "AA", "fitch_rating_value", 3m, "moodys_lt_rating", "Aa2", "moodys_lt_rating_code", 4m)));

            var subs = new SubmitterSecurityDAO().GetSubmitterSecuritiesByTransactionIdAndIssueId("T7", "I1", out var securities);

            var s = subs.Single();
            // Each row's Security is the same instance placed in the out list, not a copy.
            Assert.Same(securities.Single(), s.Security);
            Assert.Equal(new[] { "UW", "C1", "T7" }, new[] { s.CusipStatus, s.CusipId, s.TransactionId });
            Assert.True(s.OnRollup);
            var sec = s.Security;
            Assert.Equal("030370AB1", sec.Cusip9);
            Assert.Equal(new DateTime(2030, 7, 1), sec.MaturityDate);
            // The decimal 99.5m is read as a double. On this read the price always counts as
            // coming from the submission.
            Assert.Equal(99.5, sec.InitialOfferingPrice);
            Assert.True(sec.InitialOfferingPriceFromSub);
            Assert.Equal(1000000m, sec.MaturityPrincipalAmount);
            // The yield is read as a float, so 3.25m becomes 3.25f.
            Assert.Equal(3.25f, sec.NiidsInitialOfferingYield);
            Assert.True(sec.RetailOrderPeriodFlag);
            Assert.True(sec.InSubmission);
            // A missing refunded original CUSIP stays null here. The security-master read gives ""
            // instead.
            Assert.Null(sec.OriginalCusip9OfRefundedSecurity);
            // Rating values arrive as decimals and are read as ints.
            Assert.Equal(new object[] { "AA", 3, "Aa2", 4 }, new object[] { sec.FitchRating, sec.FitchRatingValue, sec.MoodysRating, sec.MoodysRatingValue });
            var sent = Sent("emma.pkg_submission.sp_get_submission_cusips");
            Assert.Equal("I1", sent["p_issue_id"]);
        }

        [Fact]
        public void SubmitterSecurities_UnderCsmIssueDetailRating_CallV2AndReadNoRatingColumns()
        {
            var db = Fresh();
            db.Answer("emma.pkg_submission.sp_get_submission_cusips_v2", Named(CusipColumns, CusipRow()));

            // The feature switch belongs to the instance. Building another DAO afterwards does not
            // reset it.
            var dao = new SubmitterSecurityDAO(new FeaturesOn("CsmIssueDetailRating"));
            new SubmitterSecurityDAO();   // another instance, with the configured switch (off), leaves this one's alone

            var subs = dao.GetSubmitterSecuritiesByTransactionIdAndIssueId("T7", "I1", out _);

            // The v2 procedure has no rating columns, so the ratings stay null.
            Assert.Null(subs.Single().Security.FitchRating);
        }

        /// <summary>
        /// Reoffering price wins, then reoffering yield, then the priced-to-call values. With
        /// (null, 2.5, 101.5, 7.0) the price field gets 2.5, and with only 7.0 present it gets 7.0.
        /// </summary>
        [Theory]
        [InlineData(null, 2.5, 101.5, 7.0, 2.5)]
        [InlineData(null, null, null, 7.0, 7.0)]
        [InlineData(100.0, 2.5, null, null, 100.0)]
        public void SecuritiesWithSecurityMasterData_TakeTheFirstOfReofferingPriceYieldAndPricedToCall(double? price, double? yield, double? ptcPrice, double? ptcYield, double expected)
        {
            var db = Fresh();
            db.Answer("pkg_submission.sp_get_submission_sm_cusips", Named(CusipColumns + ", reoffering_price, reoffering_yield, priced_to_call_price, priced_to_call_yield",
                CusipRow("reoffering_price", (decimal?)price, "reoffering_yield", (decimal?)yield, "priced_to_call_price", (decimal?)ptcPrice, "priced_to_call_yield", (decimal?)ptcYield)));

            var sec = SubmitterSecurityDAO.GetSubmitterSecuritiesWithSecurityMasterData("T7", "I1", out _).Single().Security;

            Assert.Equal(expected, sec.InitialOfferingPrice);
            // Security-master rows never count as coming from the submission, and a missing
            // refunded CUSIP becomes "".
            Assert.False(sec.InitialOfferingPriceFromSub);
            Assert.Equal("", sec.OriginalCusip9OfRefundedSecurity);
        }

        [Fact]
        public void RetailOrderPeriodsAndRefundedAmounts_ComeBackSortedByCusip()
        {
            var db = Fresh();
            // Rows are fed out of order. The result is sorted by CUSIP and then by period order,
            // giving A1, B1, B2.
            db.Answer("emma.pkg_submission.sp_get_subm_cusip_rtl_ordr_prd", Database.Table("cusip9, period_order, period_start_dt, period_end_dt",
                R("B", 2m, new DateTime(2024, 5, 2, 9, 0, 0), new DateTime(2024, 5, 2, 17, 30, 0)),
                R("A", 1m, new DateTime(2024, 5, 1, 8, 15, 0), new DateTime(2024, 5, 1, 16, 0, 0)),
                R("B", 1m, new DateTime(2024, 5, 1, 9, 0, 0), new DateTime(2024, 5, 1, 12, 0, 0))));
            db.Answer("emma.pkg_submission.sp_get_subm_cusip_g32_advrefnd", Database.Table("cusip9, advanced_refunding_amount", R("Z", 5m), R("A", null)));
            var dao = new SubmitterSecurityDAO();

            var periods = dao.GetSecurityRetailOrderPeriods("T7", "I1");
            var refunded = dao.GetG32RefundedSecurities("T7", "I1");

            Assert.Equal(new[] { "A1", "B1", "B2" }, periods.Select(p => p.Cusip9 + p.Order));
            // Times are formatted on a 24-hour clock, so 4 PM shows as "16:00".
            Assert.Equal(new[] { "08:15", "16:00" }, new[] { periods[0].StartTime, periods[0].EndTime });
            Assert.Equal(new DateTime(2024, 5, 2, 17, 30, 0), periods[2].EndDate);
            Assert.Equal(new[] { "A", "Z" }, refunded.Select(r => r.Cusip9));
            // Refunded amounts are sorted by CUSIP too, and a null amount stays null rather than
            // 0.
            Assert.Equal(new decimal?[] { null, 5m }, refunded.Select(r => r.RefundedAmount));
            Assert.Equal("I1", Sent("emma.pkg_submission.sp_get_subm_cusip_g32_advrefnd")["p_issue_id"]);
        }

        [Fact]
        public void SubmissionContacts_MapTheContactTypeText()
        {
            var db = Fresh();
            db.Answer("pkg_submission.sp_get_submission_contacts", Database.Table(
                "contact_type, organization_name, first_name, last_name, title, address, city, state, postal_code, phone_number, extension, email_address, transaction_id",
                R("Obligor", "Hospital", "Ann", "Lee", "CFO", "1 Main", "Ames", "IA", "50010", "5155550100", null, "a@h.org", "T7"),
                R("??", "X", null, null, null, null, null, null, null, null, null, null, "T7")));

            var contacts = new SubmissionContactDAO().GetSubmissionContacts("T7");

            // Contact type text is parsed to the enum. Unknown text such as "??" gives null
            // instead of throwing.
            Assert.Equal(new ContactType?[] { ContactType.Obligor, null }, contacts.Select(c => c.SubmissionContactType));
            // A null extension reads as "", while other absent fields are not shown defaulting.
            Assert.Equal(new[] { "Hospital", "Ann", "Lee", "1 Main", "50010", "a@h.org", "" },
                new[] { contacts[0].OrganizationName, contacts[0].FirstName, contacts[0].LastName, contacts[0].Address1, contacts[0].ZipCode, contacts[0].Email, contacts[0].PhoneNumberExtension });
            Assert.Equal("T7", Sent("pkg_submission.sp_get_submission_contacts")["p_transaction_id"]);
        }

        [Theory]
        [InlineData("Y", true)]
        [InlineData("N", false)]
        public void PriorTransactionIssuesAndArdAvailability(string hasArd, bool expected)
        {
            var db = Fresh();
            db.Answer("pkg_issue.sp_get_prior_transaction_info", Database.Table("issue_id, submission_id", R("I1", "E1"), R("I2", "E1")));
            db.Answer("pkg_issue.sp_get_has_ard", Database.Table("has_ard", R(hasArd)));
            var dao = new IssueDAO();

            var issues = dao.GetSubmissionIssuesFromPreviousTransaction("T7");
            var ard = dao.GetHasArd("I1", "T7");

            Assert.Equal(new[] { "I1/E1", "I2/E1" }, issues.Select(i => i.IssueId + "/" + i.SubmissionId));
            // Only "Y" in has_ard reads as true.
            Assert.Equal(expected, ard.HasArd);
            Assert.Equal("T7", Sent("pkg_issue.sp_get_prior_transaction_info")["p_transaction_id"]);
            Assert.Equal("I1/T7", Sent("pkg_issue.sp_get_has_ard")["p_issue_id"] + "/" + Sent("pkg_issue.sp_get_has_ard")["p_transaction_id"]);
        }

        [Fact]
        public void HistoricalSubmissionIssues_LoadPeriodDatesOnlyWhereAPeriodExists_ThenNiidsDataPerIssue()
        {
            var db = Fresh();
            // I1 has a retail order period ("Y") and I2 does not ("N"). The period dates procedure
            // is called for I1 only.
            db.Answer("pkg_submission.sp_get_submission_issues", Database.Table("issue_id, state, issue_type, security_type, retail_order_period_flag",
                R("I1", "IA", "NEWISSUE", "CUSIP9", "Y"), R("I2", "IA", "NEWISSUE", "CUSIP9", "N")));
            db.Answer("pkg_submission.sp_get_submission_rop", Database.Table("begin_date, end_date", R(new DateTime(2024, 5, 1), new DateTime(2024, 5, 2))));
            db.Answer("emma.pkg_submission.sp_get_subm_issues_g32_attr", Database.Table(
                "distribution_type, sale_method_type, advanced_refunding_method, minimum_denom, multiple_denom, change_orig_min_denom_ind, restriction_on_issue_ind",
                R("PUBLIC", "COMPETITIVE", null, 5000m, 1000m, "Y", "N")));
            // The second issue's attribute call gets an empty table, which leaves its NIIDS data
            // null.
            db.Answer("emma.pkg_submission.sp_get_subm_issues_g32_attr", Database.Table("distribution_type"));

            var issues = new HistoricalSubmissionDAO().GetSubmissionIssuesByTransactionId("T7");

            Assert.Equal(new DateTime(2024, 5, 2), issues[0].RetailOrderPeriod.PeriodDates.Single().EndDate);
            // Unlike the SubmissionDAO read, an "N" issue gets an empty period list, not null.
            Assert.Empty(issues[1].RetailOrderPeriod.PeriodDates);
            Assert.Equal("I1", Sent("pkg_submission.sp_get_submission_rop")["p_issue_id"]);
            var niids = issues[0].NiidsIssueData;
            Assert.Equal(new[] { "PUBLIC", "COMPETITIVE" }, new[] { niids.DistributionType, niids.SaleMethod });
            // minimum_denom 5000m is read as a double. The "Y" and "N" indicators become true and
            // false.
            Assert.Equal(5000.0, niids.MinimumDenomination);
            Assert.True(niids.ChangeInOriginalMinimumDenominationAllowedFlag);
            Assert.False(niids.RestrictionOnNewIssueFlag);
            Assert.Null(issues[1].NiidsIssueData);
            // The attribute procedure is called once per issue, in issue order.
            Assert.Equal(new[] { "I1", "I2" }, db.SentTo("emma.pkg_submission.sp_get_subm_issues_g32_attr").Select(c => (string)c["p_issue_id"]));
        }

        [Fact]
        public void SyndicateManagersAndObligors_ComeBackSortedByName()
        {
            var db = Fresh();
            db.Answer("emma.pkg_submission.sp_get_subm_issue_g32_org", Database.Table("org_name, org_type_id, torroto_id", R("Zeta Bank", "LEAD", "Z1"), R("Alpha Co", "CO", "A1")));
            db.Answer("emma.pkg_submission.sp_get_subm_issue_g32_obligors", Database.Table("OBLIGOR_NAME, OBLIGOR_LEI_ID", R("Mercy", "L2"), R("Baptist", "L1")));
            var dao = new HistoricalSubmissionDAO();

            var managers = dao.GetSyndicateManagers("T7", "I1");
            var obligors = dao.GetObligors("T7", "I1");

            // Results are sorted by name, not returned in row order.
            Assert.Equal(new[] { "Alpha Co/CO/A1", "Zeta Bank/LEAD/Z1" }, managers.Select(m => m.Name + "/" + m.Type + "/" + m.Id));
            Assert.Equal(new[] { "Baptist/L1", "Mercy/L2" }, obligors.Select(m => m.Name + "/" + m.Id));
        }
    }
}
