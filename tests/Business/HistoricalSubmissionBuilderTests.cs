using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.Domain.HistoricalDataProducts;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;
using Cd = NorroRen.Tests.Business.CdSubmissionBuilderTests;

namespace NorroRen.Tests.Business
{
    // Historical data products: archived CD and primary-market submissions by transaction id.
    public class HistoricalSubmissionBuilderTests
    {
        /// <summary>
        /// This is the full column set of the procedure. Rows below fill only the columns a test
        /// checks.
        /// </summary>
        private const string SubmissionCusipColumns = "underwritten_status, rollup_flag, cusip_id, transaction_id, cusip, cusip_issuer, cusip_issue, cusip_check_digit, maturity_date_kbs, maturity_date_user, initial_offering_price, maturity_principal_amt, security_desc, first_execution_date_time, first_execution_time_zone, coupon_kbs, dated_date_kbs, dated_date_user, interest_type, principal_amt, principal_amt_ind, putable_flag, settlement_date, formal_award_date_time, formal_award_time_zone, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip, par_value_underwritten, interest_rate, niids_initial_offering_price, niids_initial_offering_yield, retail_order_period_ind, serial_term_type, security_status, original_issuing_price, original_issuing_price_yield, fitch_rating_lt, fitch_rating_value, snp_rating_lt, snp_rating_value, kroll_lt_rating, kroll_lt_rating_code, moodys_lt_rating, moodys_lt_rating_code";
        private const string ContactColumns = "contact_type, organization_name, first_name, last_name, title, address, city, state, postal_code, phone_number, extension, email_address, transaction_id";

        /// <summary>
        /// Answers the procedures shared by the CD and primary-market builds: the document, its
        /// file, the submitting user, the contacts, the issues and empty G-32 issue attributes.
        /// Only the contacts vary per test.
        /// </summary>
        private static void DocumentsAndContacts(Database db, params object[][] contacts)
        {
            db.Answer("pkg_table_subscription.sp_get_submission_doc", Named("document_type, document_status, submission_id, posting_date_time, document_id, transaction_id, parent_document_id, document_order, document_desc",
                R("document_type", "CDD", "document_id", "D1", "transaction_id", "T7")));
            db.Answer("pkg_table_subscription.sp_get_submission_file", Named("transaction_id, file_id, document_id, file_name, file_path, file_order, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, update_user, file_desc, file_status, file_posting_date_time, source_file",
                R("file_id", "F1", "document_id", "D1")));
            db.Answer("pkg_table_subscription.sp_get_contact_detail", Named("user_organization_name, user_first_name, user_last_name, user_address1, user_address2, user_city, user_state, user_postal_code, user_phone, user_extension, user_email_address, user_torroto_id",
                R("user_organization_name", "Agent", "user_torroto_id", "U1")));
            db.Answer("pkg_table_subscription.sp_get_submission_contacts", Named(ContactColumns, contacts));
            db.Answer("pkg_submission.sp_get_submission_issues", Named("issue_id, issue_desc, issuer_name, state, issue_type, security_type, closing_date, retail_order_period_flag", R("issue_id", "E1", "issue_type", "NEWISSUE")));
            // The advance-refunding test answers this procedure again, with a row, after calling
            // this helper.
            db.Answer("emma.pkg_submission.sp_get_subm_issues_g32_attr", Named("distribution_type, sale_method_type, advanced_refunding_method, minimum_denom, multiple_denom, change_orig_min_denom_ind, restriction_on_issue_ind"));
        }

        [Fact]
        public void ACdSubmissionIsLoadedWithItsCategoriesSecuritiesDocumentsContactsAndIssues()
        {
            var db = Fresh();
            db.Answer("pkg_table_subscription.sp_get_cd_submission", Named("submission_id, transaction_id, submission_type, submission_status, continuing_disclosure_type, principal_torroto_id, update_date_time, cd_associated_security_type, cp_message_override_flag, cusip9_workflow_path",
                R("submission_id", "S1", "transaction_id", "T7", "continuing_disclosure_type", "FINANCIAL", "update_date_time", D.T("2024-05-01"))));
            db.Answer("pkg_table_subscription.sp_get_disclosure_category", Named(Cd.CategoryColumns, R("DISCLOSURE_CATEGORY", "FIN_OBLIG_INCURRENCE"), R("DISCLOSURE_CATEGORY", "AUDITED")));
            // Subcategories attach to their category by code (A to FIN_OBLIG_INCURRENCE, X to
            // AUDITED). They read back flattened in category order.
            db.Answer("pkg_table_subscription.sp_get_disclosure_subcat", Database.Table("disclosure_category_code, subcategory_code", R("FIN_OBLIG_INCURRENCE", "A"), R("AUDITED", "X")));
            // Both maturity dates are null; the security still loads.
            db.Answer("pkg_table_subscription.sp_get_cd_cusips_by_trans_id", Database.Table("cusip, cusip_issuer, maturity_date_kbs, maturity_date_csb", R("037833100", "037833", null, null)));
            DocumentsAndContacts(db, R("contact_type", "Obligor", "organization_name", "Hospital"));

            var submission = new HistoricalSubmissionBuilder().BuildCDSubmissionByTransactionId("T7");

            Assert.Equal(new[] { "S1", "T7" }, new[] { submission.SubmissionId, submission.TransactionId });
            Assert.Equal(new[] { "A", "X" }, submission.DisclosureOptions.SelectMany(o => o.CdSubcategoryCodes));
            Assert.Equal("037833100", submission.UserAddedSubmitterSecurities.Single().Security.Cusip9);
            Assert.Equal("F1", submission.Documents.Single().SubmissionFiles.Single().FileId);
            // The submitting user's organisation comes from the contact detail ("Agent"), the
            // obligor's from the submission contacts ("Hospital").
            Assert.Equal(new[] { "Agent", "Hospital" }, new[] { submission.EmmaTORROTOUserData.Organization.Name, submission.ObligorContact.OrganizationName });
            // Only an Obligor contact was supplied, so no issuer contact is built.
            Assert.Null(submission.IssuerContact);
            Assert.Equal("E1", submission.Issues.Single().IssueId);
            // CUSIPs are fetched by transaction id, not by submission id.
            Assert.Equal("T7", Sent("pkg_table_subscription.sp_get_cd_cusips_by_trans_id")["p_transaction_id"]);
        }

        [Fact]
        public void AMissingCdSubmissionThrowsWhereAMissingPrimaryMarketOneIsNull()
        {
            var db = Fresh();
            // A column with no rows makes the submission not found.
            db.Answer("pkg_table_subscription.sp_get_cd_submission", Database.Table("submission_id"));
            db.Answer("pkg_table_subscription.sp_get_pm_submission", Database.Table("submission_id"));
            var builder = new HistoricalSubmissionBuilder();

            // The two builds differ here: a missing CD submission throws with the transaction id
            // in the message, while a missing primary-market one returns null. Callers must handle
            // both.
            var error = Assert.Throws<ApplicationException>(() => builder.BuildCDSubmissionByTransactionId("T-none"));
            Assert.Equal("HistoricalSubmissionBuilder.BuildCDSubmissionByTransactionId: No CD Submission found in database for transaction id = T-none", error.Message);
            Assert.Null(builder.BuildPmSubmissionByTransactionId("T-none"));
        }
    
        [Fact]
        public void AnAdvanceRefundingSubmissionKeepsOriginalSecuritiesAndGetsItsIssueDetailsAndDocumentLinks()
        {
            var db = Fresh();
            // Submission type "AR" marks the advance-refunding path that 245 to 257 answer for.
            db.Answer("pkg_table_subscription.sp_get_pm_submission", Named(NorroRen.Tests.DataAccess.SubmissionDaoTests.SubmissionColumns,
                R("submission_id", "S2", "transaction_id", "T7", "submission_type", "AR", "update_date_time", D.T("2024-05-01"))));
            DocumentsAndContacts(db, R("contact_type", "Obligor", "organization_name", "First"), R("contact_type", "Issuer", "organization_name", "Second"));
            db.Answer("emma.pkg_submission.sp_get_subm_issues_g32_attr", Named("distribution_type, sale_method_type, advanced_refunding_method, minimum_denom, multiple_denom, change_orig_min_denom_ind, restriction_on_issue_ind", R("distribution_type", "PUBLIC")));
            // The not-underwritten related CUSIP is reported as the latest-maturity list,
            // 037833209.
            db.Answer("pkg_table_subscription.sp_get_pm_notuw_related_cusip", Database.Table("cusip", R("037833209")));
            // 037833100 is an ordinary CUSIP. 037833209 names another CUSIP as its refunded
            // original and is left out of the issue's securities (264). 037833308 names itself and
            // stays.
            db.Answer("emma.pkg_submission.sp_get_submission_cusips", Named(SubmissionCusipColumns,
                R("cusip", "037833100", "cusip_issuer", "037833"), R("cusip", "037833209", "cusip_issuer", "037833", "refunded_original_cusip", "037833100"),
                R("cusip", "037833308", "cusip_issuer", "037833", "refunded_original_cusip", "037833308")));
            db.Answer("pkg_issue.sp_get_sm_cusip_detail", Named(NorroRen.Tests.DataAccess.SecurityDaoTests.MasterColumns));
            db.Answer("emma.pkg_submission.sp_get_subm_issue_g32_org", Database.Table("org_name, org_type_id, torroto_id", R("Zeta Bank", "LEAD", "Z1")));
            db.Answer("emma.pkg_submission.sp_get_subm_issue_g32_obligors", Database.Table("OBLIGOR_NAME, OBLIGOR_LEI_ID", R("Mercy", "L2")));
            // 594918104 is not in the submission, so its period row attaches to nothing; only
            // 037833100 gets a period (265, 266).
            db.Answer("emma.pkg_submission.sp_get_subm_cusip_rtl_ordr_prd", Database.Table("cusip9, period_order, period_start_dt, period_end_dt",
                R("037833100", 1m, D.T("2024-05-01T08:00"), D.T("2024-05-01T16:00")), R("594918104", 1m, D.T("2024-05-01T08:00"), D.T("2024-05-01T16:00"))));
            // The 5 refunded on 037833100 becomes the issue's single refunded security.
            db.Answer("emma.pkg_submission.sp_get_subm_cusip_g32_advrefnd", Database.Table("cusip9, advanced_refunding_amount", R("037833100", 5m)));
            db.Answer("pkg_table_subscription.sp_get_pm_g32_declaration", Database.Table("filing_on_day, filing_on_month, fiscal_year_end_day, fiscal_year_end_month, filing_after_fiscal_count, filing_after_fiscal_units, disclosure_provider_text, provider_type"));
            db.Answer("pkg_table_subscription.sp_get_pm_submission_doc_issue", Database.Table("issue_id, transaction_id, state, issue_type, security_type"));
            // This procedure is called twice, first for refunded originals and then for refundings
            // (271). The 037833100 answer is what 270 reads as the document's original CUSIP.
            db.Answer("pkg_table_subscription.sp_get_pm_submission_doc_cusip", Database.Table("cusip", R("037833100")));

            var submission = new HistoricalSubmissionBuilder().BuildPmSubmissionByTransactionId("T7");

            // A submission loaded from the archive is marked as existing.
            Assert.Equal(SubmissionInitializationResult.ExistingSubmission, submission.SubmissionInitializationResult);
            Assert.Equal(new[] { "037833209" }, submission.ListOfCusip9OfLatestMaturityWhenNotUnderwritten);
            var issue = submission.Issues.Single();
            Assert.Equal(new[] { "037833100", "037833308" }, issue.SubmitterSecurities.Select(s => s.Security.Cusip9));
            Assert.Single(issue.SubmitterSecurities[0].Security.RetailOrderPeriods);
            Assert.Empty(issue.SubmitterSecurities[1].Security.RetailOrderPeriods);
            Assert.Equal(new[] { "Zeta Bank", "Mercy" }, new[] { issue.NiidsIssueData.SyndicateManagers.Single().Name, issue.NiidsIssueData.ObligorOrganizations.Single().Name });
            Assert.Equal(5m, issue.RefundedSecurities.Single().RefundedAmount);
            // With both an Obligor ("First") and an Issuer ("Second") contact, the document
            // contact is the obligor.
            Assert.Equal("First", submission.SubmissionDocumentContact.OrganizationName);
            Assert.Equal(new[] { "037833100" }, submission.Documents.Single().OriginalCUSIP9OfRefundedSecurities);
            Assert.Equal(new object[] { "REFUNDED_ORIGINAL", "REFUNDING" }, db.SentTo("pkg_table_subscription.sp_get_pm_submission_doc_cusip").Select(c => c["p_cusip_type"]));
        }
}
}
