using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.Domain;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Issue details by CUSIP-9, issue id or issue hash (Domain.IssueDetailBuilder).
    public class IssueDetailBuilderTests
    {
        /// <summary>
        /// The hash is shared with SecurityDaoTests so both suites find the same master issue.
        /// </summary>
        private const string Hash = SecurityDaoTests.Hash;
        private const string IssueColumns = "state, issue_type, security_type, issue_desc, issuer_name, cusip6, issue_id, issue_hash, transaction_id, submission_id";
        private const string SubmissionCusipColumns = "underwritten_status, rollup_flag, cusip_id, transaction_id, cusip, cusip_issuer, cusip_issue, cusip_check_digit, maturity_date_kbs, maturity_date_user, initial_offering_price, maturity_principal_amt, security_desc, first_execution_date_time, first_execution_time_zone, coupon_kbs, dated_date_kbs, dated_date_user, interest_type, principal_amt, principal_amt_ind, putable_flag, settlement_date, formal_award_date_time, formal_award_time_zone, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip, par_value_underwritten, interest_rate, niids_initial_offering_price, niids_initial_offering_yield, retail_order_period_ind, serial_term_type, security_status, original_issuing_price, original_issuing_price_yield, fitch_rating_lt, fitch_rating_value, snp_rating_lt, snp_rating_value, kroll_lt_rating, kroll_lt_rating_code, moodys_lt_rating, moodys_lt_rating_code";
        private const string SmSubmissionCusipColumns = "underwritten_status, rollup_flag, cusip_id, transaction_id, cusip, cusip_issuer, cusip_issue, cusip_check_digit, maturity_date_kbs, maturity_date_user, reoffering_price, reoffering_yield, priced_to_call_price, priced_to_call_yield, maturity_principal_amt, security_desc, first_execution_date_time, first_execution_time_zone, coupon_kbs, dated_date_kbs, dated_date_user, interest_type, principal_amt, principal_amt_ind, putable_flag, settlement_date, formal_award_date_time, formal_award_time_zone, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip, par_value_underwritten, interest_rate";

        private static void AnswerDsa()
        {
            Database.Instance.Answer("emma.pkg_dsa_queries.sp_get_issue_info", Database.Table("issue_desc, secondary_issue_desc, short_issue_desc, issue_type, state", new object[] { "DSA desc", "Second", "Short", "GO", "NY" }));
        }

        private static void AnswerSubmittedIssue()
        {
            var db = Database.Instance;
            // The row's issue_id is "IGNORED" and its state blank; the asserts show the requested
            // id "E1" wins and the state "NY" comes from another answer.
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Kit.Named(IssueColumns, Kit.R("state", "", "security_type", "CUSIP9", "issue_desc", "Bonds", "issue_id", "IGNORED", "transaction_id", "TR1")));
            db.Answer("emma.pkg_submission.sp_get_submission_cusips", Kit.Named(SubmissionCusipColumns,
                Kit.R("cusip", "037833100", "cusip_issuer", "037833", "transaction_id", "TR1", "underwritten_status", "UW", "security_desc", "2030", "initial_offering_price", "99.5"),
                Kit.R("cusip", "594918104", "cusip_issuer", "594918", "transaction_id", "TR1", "maturity_principal_amt", "10")));
            // Only the first submitted CUSIP has a master row, so only it takes master values; the
            // second keeps its submitted principal of 10.
            db.Answer("pkg_issue.sp_get_sm_cusip_detail", Kit.Named(SecurityDaoTests.MasterColumns,
                Kit.R("cusip", "037833100", "maturity_principal_amt", "700", "reoffering_yield", "4.1", "issue_desc_csb", "2030 serial")));
            // Keyed by cusip6 "037833", the first submitted security's cusip_issuer, as the
            // asserts below check.
            db.Answer("pkg_issuer.sp_get_sm_issuer_detail", Database.Table("issuer_name, state, cusip6", new object[] { "City of X", "NY", "037833" }));
            AnswerDsa();
        }

        [Fact]
        public void AnIssueByIdLoadsItsSubmittedSecuritiesMergesTheMasterAndAddsTheDsaDescription()
        {
            // Pins the culture before text values such as "99.5" are read.
            Kit.EnUs();
            var db = Database.Instance;
            // Database.Instance is shared by every test, so answers and recorded calls are cleared
            // first.
            db.Reset();
            AnswerSubmittedIssue();

            var issue = new IssueDetailBuilder().GetIssueDetailByIssueIdOrIssueHashId("E1");

            // Source 1 marks an issue built from the submission.
            Assert.Equal(new object[] { "E1", 1, "TR1", "NY" }, new object[] { issue.IssueId, issue.Source, issue.TransactionId, issue.State });
            Assert.Equal(new[] { "DSA desc", "Second", "Short", "GO", "NY" }, new[] { issue.DsaIssueDesc, issue.DsaSecondaryIssueDesc, issue.DsaShortIssueDesc, issue.DsaIssueType, issue.DsaState });
            var first = issue.SubmitterSecurities[0];
            // The submitter security wraps the very object in Securities rather than a copy, so a
            // master merge shows through both.
            Assert.Same(issue.Securities[0], first.Security);
            Assert.Equal("UW", first.CusipStatus);
            // Master principal 700 fills a value the submission left empty.
            Assert.Equal(700m, first.Security.MaturityPrincipalAmount);
            // The submitted offering price 99.5 stays; the master reoffering_yield 4.1 does not
            // replace it on this path.
            Assert.Equal(99.5, first.Security.InitialOfferingPrice);
            // The master description "2030 serial" replaces the submitted "2030".
            Assert.Equal("2030 serial", first.Security.MaturityDescription);
            Assert.Equal(10m, issue.SubmitterSecurities[1].Security.MaturityPrincipalAmount);
            var cusipsSent = db.SentTo("emma.pkg_submission.sp_get_submission_cusips")[0];
            // The CUSIP query gets both the transaction id from the issue row and the requested
            // issue id.
            Assert.Equal(new object[] { "TR1", "E1" }, new[] { cusipsSent["p_transaction_id"], cusipsSent["p_issue_id"] });
            Assert.Equal("E1", db.SentTo("pkg_issue.sp_get_sm_cusip_detail")[0]["p_issue_id"]);
            Assert.Equal("037833", db.SentTo("pkg_issuer.sp_get_sm_issuer_detail")[0]["p_cusip6"]);
            Assert.Equal("E1", db.SentTo("emma.pkg_dsa_queries.sp_get_issue_info")[0]["p_issue_id"]);
        }

        [Fact]
        public void WithoutLoadingTheMasterOnlyTheSubmittedValuesStay()
        {
            var db = Database.Instance;
            db.Reset();
            AnswerSubmittedIssue();

            // Passing false skips the master merge, so no master call is made and the empty
            // principal stays null.
            var issue = new IssueDetailBuilder().GetIssueDetailByIssueIdOrIssueHashId("E1", false);

            Assert.Null(issue.SubmitterSecurities[0].Security.MaturityPrincipalAmount);
            Assert.Empty(db.SentTo("pkg_issue.sp_get_sm_cusip_detail"));
        }

        [Fact]
        public void AnIssueByHashIsTheMasterIssueWithItsSecuritiesAndZeroCouponPrincipalCleared()
        {
            var db = Database.Instance;
            db.Reset();
            // The security type is blank here, and the assert shows it defaults to "CUSIP9".
            db.Answer("pkg_issue.sp_get_sm_issue_detail", Kit.Named(IssueColumns, Kit.R("state", "NY", "security_type", "", "issue_hash", Hash, "issue_desc", "Master bonds")));
            db.Answer("pkg_issue.sp_get_issue_sm_cusips_dsa", Kit.Named(SecurityDaoTests.MasterColumns,
                Kit.R("cusip", "037833100", "interest_type", "z", "maturity_principal_amt", "5"), Kit.R("cusip", "594918104", "interest_type", "F", "maturity_principal_amt", "6")));
            AnswerDsa();

            // The same entry point takes a hash and then reads the master tables instead of the
            // submission.
            var issue = new IssueDetailBuilder().GetIssueDetailByIssueIdOrIssueHashId(Hash);

            Assert.Equal(new[] { "CUSIP9", "Master bonds", "DSA desc" }, new[] { issue.SecurityType, issue.IssueName, issue.DsaIssueDesc });
            Assert.Equal(new decimal?[] { null, 6m }, issue.Securities.Select(s => s.MaturityPrincipalAmount));
            Assert.Equal(Hash, db.SentTo("pkg_issue.sp_get_issue_sm_cusips_dsa")[0]["p_issue_hash"]);
        }

        [Fact]
        public void ACusip9FindsItsIssueByIdThenByHashAndItsRollupByHash()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_cusip.sp_get_full_cusip_detail", Kit.Named(SecurityDaoTests.FullDetailColumns, SecurityDaoTests.FullDetailRow()));
            // An empty submission answer forces the fallback to the master issue by hash.
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Database.Table(IssueColumns));
            db.Answer("pkg_issue.sp_get_sm_issue_detail", Kit.Named(IssueColumns, Kit.R("state", "NY", "issue_hash", Hash)));
            db.Answer("pkg_issue.sp_get_issue_sm_cusips_dsa", Database.Table(SecurityDaoTests.MasterColumns));
            AnswerDsa();
            var builder = new IssueDetailBuilder();

            Assert.Equal(Hash, builder.GetIssueDetailsByCusip9("037833100").IssueHashId);
            // "E1" is the issue id in the full CUSIP row; the rollup lookup never asks the
            // submission.
            Assert.Equal(new object[] { "E1" }, db.SentTo("pkg_issue.sp_get_submission_issue_detail").Select(s => s["p_issue_id"]));
            Assert.Equal(Hash, builder.GetRollupIssueByCusip9("037833100").IssueHashId);
            // One master issue request per builder call.
            Assert.Equal(2, db.SentTo("pkg_issue.sp_get_sm_issue_detail").Count);
        }

        [Fact]
        public void PartialMasterDataTakesThePriceFromTheReofferingYield()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_issue.sp_get_submission_issue_detail", Kit.Named(IssueColumns, Kit.R("state", "NY", "security_type", "CUSIP6", "transaction_id", "TR1")));
            // The second row has no reoffering yield, so its price falls back to
            // priced_to_call_yield.
            db.Answer("pkg_submission.sp_get_submission_sm_cusips", Kit.Named(SmSubmissionCusipColumns,
                Kit.R("cusip", "037833100", "reoffering_yield", "4.1"), Kit.R("cusip", "594918104", "priced_to_call_yield", "3.3")));

            var issue = new IssueDetailBuilder().GetIssueDetailByIssueIdWithPartialSecurityMasterData("E1");

            Assert.Equal(new double?[] { 4.1, 3.3 }, issue.Securities.Select(s => s.InitialOfferingPrice));
            Assert.All(issue.Securities, s => Assert.True(s.InSubmission));
        }

        [Fact]
        public void SubmittedSecuritiesOnlyFillTheStateOfACusip9Issue()
        {
            var db = Database.Instance;
            db.Reset();
            AnswerSubmittedIssue();
            // State starts as "CA" so the overwrite to "NY" is visible.
            var issue = new Issue { IssueId = "E1", TransactionId = "TR1", SecurityType = "CUSIP9", State = "CA" };

            new IssueDetailBuilder().PopulateSubmitterSecuritiesFromSubmissionOnly(issue);

            Assert.Equal(2, issue.SubmitterSecurities.Count);
            Assert.Equal("NY", issue.State);
            Assert.Empty(db.SentTo("pkg_issue.sp_get_sm_cusip_detail"));
        }

        /// <summary>
        /// Maturity dates fall by one year per position (2040, 2039, 2038). In the first case
        /// "2031" and "2029" tie at four characters and the earlier 2038 maturity picks "2029". In
        /// the second the empty description is skipped, so "2030 A" wins over "2030-2035". When
        /// nothing has text the result is null.
        /// </summary>
        [Theory]
        [InlineData("2030-2035", "2031", "2029", "2029")]
        [InlineData("2030-2035", "", "2030 A", "2030 A")]
        [InlineData("", null, "", null)]
        public void TheShortestMaturityDescriptionWinsAndTheEarlierMaturityBreaksTies(string first, string second, string third, string expected)
        {
            var descriptions = new[] { first, second, third };
            var issue = new Issue
            {
                SubmitterSecurities = descriptions.Select((d, i) => new SubmitterSecurity(new Security { MaturityDescription = d, MaturityDate = Kit.D(2040 - i, 1, 1) })).ToList()
            };

            Assert.Equal(expected, new IssueDetailBuilder().GetShortestSecurityDescFromAnyCusip(issue));
        }
    }
}
