using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Continuing-disclosure submission read for the public portal, and its audit trail.
    public class CdSubmissionReadTests
    {
        /// <summary>
        /// Rows name only some of these columns. cusip9_workflow_path is never named, so the
        /// asserted "KNOWCUSIP9" path comes from the DAO's own default.
        /// </summary>
        private const string SubmissionColumns = "transaction_id, submission_type, submission_status, transaction_method, continuing_disclosure_type, principal_torroto_id, update_date_time, cd_associated_security_type, cp_message_override_flag, cusip9_workflow_path, user_torroto_id, orig_submission_date, updated_flag";

        /// <summary>
        /// Without CDAudit, updated_flag "Y" still reads as not modified, and with it the same "Y"
        /// gives IsModified true. A null type reads as None here, whereas
        /// MapDatabaseTextToDisclosureType turns null into Undisclosed.
        /// </summary>
        [Theory]
        [InlineData(false, "EVENT", ContinuingDisclosureType.Event, false)]
        [InlineData(true, null, ContinuingDisclosureType.None, true)]
        public void ASubmissionIsReadWithItsTypeAndUnderCdAuditItsModifiedFlag(bool cdAudit, string type, ContinuingDisclosureType expectedType, bool modified)
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_cd_submission.sp_get_cd_submission", Kit.Named(SubmissionColumns, Kit.R("transaction_id", "T1", "submission_status", "PUBLISHED",
                "continuing_disclosure_type", type, "principal_torroto_id", "P1", "update_date_time", Kit.D(2024, 2, 3), "cp_message_override_flag", "Y",
                "user_torroto_id", "U1", "orig_submission_date", Kit.D(2024, 1, 1), "updated_flag", "Y")));
            // CDAudit reaches the DAO only through the features given to its constructor; the
            // parameterless constructor behaves as if it were off.
            var dao = cdAudit ? new ContinuingDisclosureSubmissionDAO(new FeaturesOn("CDAudit")) : new ContinuingDisclosureSubmissionDAO();

            var submission = dao.GetSubmissionBySubmissionId("S1");

            // SubmissionId is not a column: it echoes the argument "S1".
            // CommercialPaperAcknowledgment is true because cp_message_override_flag is "Y".
            Assert.Equal(new object[] { "S1", "T1", "PUBLISHED", "P1", "U1", "KNOWCUSIP9", expectedType, modified, true },
                new object[] { submission.SubmissionId, submission.TransactionId, submission.Status, submission.SubmittingPrincipalTorrotoId, submission.UserTorrotoId,
                    submission.Cusip9WorkflowPath, submission.DisclosureType, submission.IsModified, submission.CommercialPaperAcknowledgment });
            Assert.Equal(Kit.D(2024, 2, 3), submission.UpdateDate);
            Assert.Equal(Kit.D(2024, 1, 1), submission.OriginalPublishDate);
            Assert.Equal("S1", db.SentTo("pkg_cd_submission.sp_get_cd_submission")[0]["p_submission_id"]);
        }

        [Fact]
        public void AMissingSubmissionIsNull()
        {
            Database.Instance.Reset();
            // A result with columns but no rows yields null, not an empty submission.
            Database.Instance.Answer("pkg_cd_submission.sp_get_cd_submission", Database.Table(SubmissionColumns));

            Assert.Null(new ContinuingDisclosureSubmissionDAO().GetSubmissionBySubmissionId("S9"));
        }

        [Fact]
        public void SecuritiesCategoriesAndSubcategoriesOfASubmission()
        {
            Kit.EnUs();
            var db = Database.Instance;
            db.Reset();
            // MaturityDate prefers maturity_date_kbs and falls back to maturity_date_csb. Row one
            // has no kbs date and gets 2030-01-01 from csb; row two gets its kbs 2031-01-01 and
            // ignores csb 2032-01-01.
            db.Answer("pkg_submission.sp_get_cusips_by_submission_id", Database.Table("cusip, cusip_issuer, maturity_date_kbs, maturity_date_csb",
                new object[] { "037833100", "037833", null, Kit.D(2030, 1, 1) }, new object[] { "594918104", "594918", Kit.D(2031, 1, 1), Kit.D(2032, 1, 1) }));
            // The second row names no period_desc and reads as a null PeriodType, so a missing
            // period stays null rather than taking a default.
            db.Answer("pkg_cd_submission.sp_get_disclosure_category", Kit.Named("period_desc, PERIOD_AS_OF_DATE, PERIOD_FROM_DATE, PERIOD_TO_DATE, DOCUMENT_DATED_DATE, VOLUNTARY_SUBMISSION_FLAG, OTHER_DESC, DISCLOSURE_CATEGORY, DISCLOSURE_CATEGORY_TEXT, DISCLOSURE_CATEGORY_SHORT, ACTIVE_TO_DATE",
                Kit.R("period_desc", "MONTH_BEGIN", "PERIOD_FROM_DATE", Kit.D(2024, 1, 1), "VOLUNTARY_SUBMISSION_FLAG", "Y", "DISCLOSURE_CATEGORY", "INTERIM", "DISCLOSURE_CATEGORY_TEXT", "Interim report"),
                Kit.R("DISCLOSURE_CATEGORY", "OTHER_EVENT", "OTHER_DESC", "Note")));
            // display_order arrives as a decimal and is read as the int 2.
            db.Answer("pkg_cd_submission.sp_get_subm_disc_subcats_v2", Database.Table("disclosure_category_code, subcategory_type_code, subcategory_type_desc, subcategory_code, subcategory_desc, display_order",
                new object[] { "FIN_OBLIG_INCURRENCE", "T", "Type", "A", "Loan", 2m }));

            var cusips = new ContinuingDisclosureSubmissionDAO().GetContinuingDisclosureCusipsBySubmissionId("S1");
            var categories = ContinuingDisclosureSubmissionDAO.GetContinuingDisclosureData("S1");
            var subcategory = ContinuingDisclosureSubmissionDAO.GetCdSubcategories("T1").Single();

            Assert.Equal(new DateTime?[] { Kit.D(2030, 1, 1), Kit.D(2031, 1, 1) }, cusips.Select(c => c.MaturityDate));
            Assert.Equal("037833", cusips[0].Cusip6);
            Assert.Equal(new List<ContinuingDisclosureSubType> { ContinuingDisclosureSubType.Interim, ContinuingDisclosureSubType.OtherEvent }, categories.Select(c => c.DisclosureSubType));
            Assert.Equal(new ContinuingDisclosurePeriodType?[] { ContinuingDisclosurePeriodType.monthBeginning, null }, categories.Select(c => c.PeriodType));
            Assert.Equal(new object[] { true, Kit.D(2024, 1, 1), "Interim report", "Note" }, new object[] { categories[0].VoluntaryDisclosureFlag, categories[0].BeginDate, categories[0].DisclosureSubTypeText, categories[1].OtherText });
            Assert.Equal(new object[] { "FIN_OBLIG_INCURRENCE", "Type", "Loan", 2 }, new object[] { subcategory.DisclosureCategoryCode, subcategory.SubcategoryTypeDesc, subcategory.SubcategoryDesc, subcategory.DisplayOrder });
        }

        [Fact]
        public void RecentSubmissionsOfPrincipalsListTheirCategoriesAsShortText()
        {
            var db = Database.Instance;
            db.Reset();
            // disclosure_category_list is a comma-separated list of codes. Each is looked up among
            // the map's values, and "GONE", found in none, gets the not-reported text.
            db.Answer("pkg_cd_submission.sp_get_recent_submissions", Database.Table("submission_id, update_date_time, principal_torroto_id, user_id, disclosure_category_list",
                new object[] { "S1", Kit.D(2024, 5, 1), "P1", "u1", "BOND_CALL,GONE" }));
            var map = new Dictionary<string, SortedList<string, string>> { { "EVENT", new SortedList<string, string> { { "Bond Call", "BOND_CALL" } } } };

            var submission = new ContinuingDisclosureSubmissionDAO().GetRecentSubmissionsByPrincipalTorrotoIds(new List<string> { "P1", "P2" }, map, 5).Single();

            Assert.Equal(new object[] { "S1", "P1", "u1", Kit.D(2024, 5, 1) }, new object[] { submission.SubmissionId, submission.SubmittingPrincipalTorrotoId, submission.UpdateUser, submission.UpdateDate });
            Assert.Equal(new[] { "Bond Call", "&lt;Disclosure category not reported&gt" }, submission.DisclosureOptions.Select(o => o.DisclosureSubTypeShortText));
            var sent = db.SentTo("pkg_cd_submission.sp_get_recent_submissions")[0];
            // The principal ids go out joined with "|", and the row limit passes through
            // unchanged.
            Assert.Equal(new object[] { "P1|P2", 5 }, new[] { sent["p_torroto_id_list"], sent["p_return_row_count"] });
        }

        [Fact]
        public void IssuersSecuritiesAndTheSubmittersContactOfATransaction()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_cd_submission.sp_get_cd_submission_issuers", Database.Table("cusip6, legal_issuer_name, issuer_name, state", new object[] { "037833", "Legal X", "X", "NY" }));
            // issue_hash is never named and reads as "", while the unnamed maturity_date stays
            // null.
            db.Answer("pkg_cd_submission.sp_get_cd_submission_cusips", Kit.Named("cusip, maturity_date, interest_rate, maturity_principal_amt, issue_id, issue_hash, legal_issue_desc, issue_desc, issue_dated_date, first_maturity_date, last_maturity_date",
                Kit.R("cusip", "037833100", "interest_rate", 5.125m, "maturity_principal_amt", 1000m, "issue_id", "E1", "issue_dated_date", Kit.D(2020, 1, 1))));
            db.Answer("pkg_cd_submission.sp_get_contact_detail", Kit.Named("user_organization_name, user_first_name, user_last_name, user_address1, user_address2, user_city, user_state, user_postal_code, user_phone, user_extension, user_email_address, user_torroto_id",
                Kit.R("user_organization_name", "Org", "user_first_name", "Ann", "user_phone", "2125550100", "user_torroto_id", "U1")));
            var dao = new CDSubmissionDAO();

            var issuer = dao.GetIssuers("T1").Single();
            var security = dao.GetSecuritiesAndIssues("T1").Single();
            // TransactionId echoes the argument, and the contact type is Submitter.
            var contact = new SubmissionContactDAO().GetSubmitterContactRecordFromTransactionTable("T1");

            Assert.Equal(new[] { "037833", "Legal X", "X", "NY" }, new[] { issuer.Cusip6, issuer.LatestLegalIssuerName, issuer.IssuerName, issuer.State });
            Assert.Equal(new object[] { "037833100", 5.125m, 1000m, "E1", "", Kit.D(2020, 1, 1), null }, new object[] { security.Cusip9, security.InterestRate, security.MaturityPrincipalAmount, security.IssueId, security.IssueHash, security.IssueDatedDate, security.MaturityDate });
            Assert.Equal(new object[] { "Org", "Ann", "2125550100", "U1", "T1", ContactType.Submitter }, new object[] { contact.OrganizationName, contact.FirstName, contact.PhoneNumber, contact.TorrotoId, contact.TransactionId, contact.SubmissionContactType });
            Assert.Equal("T1", db.SentTo("pkg_cd_submission.sp_get_cd_submission_cusips")[0]["p_transaction_id"]);
        }

        [Fact]
        public void TheAuditTrailFormatsTheTransactionTime()
        {
            Kit.EnUs();
            var db = Database.Instance;
            db.Reset();
            // The time comes back as text, month first, on a 12-hour clock with AM/PM: 14:05:06
            // reads as 02:05:06 PM under the en-US setting the test makes.
            db.Answer("emma.pkg_cd_audit.sp_get_audit_trail", Database.Table("transaction_date_time, submission_object, action_taken, audit_detail, user_id, transaction_id",
                new object[] { new DateTime(2024, 3, 9, 14, 5, 6), "Document", "Replaced", "file.pdf", "u1", "T2" }));

            var entry = new CdAuditDao().GetCdAuditTrailBySubmissionId("S1").Single();

            Assert.Equal(new[] { "03/09/2024 02:05:06 PM", "Document", "Replaced", "file.pdf", "u1", "T2" },
                new[] { entry.TransactionDateTime, entry.SubmissionObject, entry.ActionTaken, entry.AuditDetail, entry.UserId, entry.TransactionId });
            Assert.Equal("S1", db.SentTo("emma.pkg_cd_audit.sp_get_audit_trail")[0]["p_submission_id"]);
        }
    }
}
