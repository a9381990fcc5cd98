using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Historical data products and subscription feeds (pkg_table_subscription, daily transactions,
    // transaction ids by posting time, waiver windows).
    public class HistoricalSubscriptionDaoTests
    {
        [Fact]
        public void PrimaryMarketSubmission_ByTransactionId_MapsTheFirstRow()
        {
            var db = Fresh();
            // Reuses the shared submission row from SubmissionDaoTests, so the expected values
            // follow that row. Its decimal and Y/N columns come out as decimal and bool.
            db.Answer("pkg_table_subscription.sp_get_pm_submission", Database.Table(SubmissionDaoTests.SubmissionColumns, SubmissionDaoTests.SubmissionRow()));

            var s = HistoricalPMSubmissionDAO.GetSubmissionByTransactionId("T7");

            Assert.Equal(new[] { "ignored", "T7", "NEWISSUE", "PUBLISHED", "P123" }, new[] { s.SubmissionId, s.TransactionId, s.Type, s.Status, s.SubmittingPrincipalTorrotoId });
            Assert.Equal(1.25m, s.UnderwriterSpread);
            Assert.True(s.MunicipalFundSecurityExemptionFlag);
            Assert.False(s.OfferingLessThan1000000ExemptionFlag);
            Assert.True(s.IssuerVoluntaryFlag);
            Assert.Equal("T7", Sent("pkg_table_subscription.sp_get_pm_submission")["p_transaction_id"]);
        }

        [Fact]
        public void G32Declarations_ParseTheProviderType_IssuerReplacesAndObligatedPersonsAccumulate()
        {
            var db = Fresh();
            var columns = "filing_on_day, filing_on_month, fiscal_year_end_day, fiscal_year_end_month, filing_after_fiscal_count, filing_after_fiscal_units, disclosure_provider_text, provider_type";
            // There is one ISSUER, one PERSON and one OTHER row. The issuer row fills
            // IssuerCDUndertakingInfo, PERSON rows are added to ObligatedPersonCDUndertakingInfo,
            // and OTHER is not kept.
            db.Answer("pkg_table_subscription.sp_get_pm_g32_declaration", Database.Table(columns,
                R(null, null, 30m, 6m, 180m, "DAYS", "County", "ISSUER"),
                R(null, null, 31m, 12m, 9m, "MONTHS", "Hospital", "PERSON"),
                R(15m, 1m, null, null, null, null, "Other", "OTHER")));
            var issue = new Issue { IssueId = "I1" };

            HistoricalPMSubmissionDAO.BindCDUndertakingDetailsWithIssue("T7", issue);

            Assert.Equal("County", issue.IssuerCDUndertakingInfo.Name);
            Assert.Equal(180, issue.IssuerCDUndertakingInfo.FilingAfterFiscalCount);
            Assert.Equal(6, issue.IssuerCDUndertakingInfo.FiscalYearEndMonth);
            var person = issue.ObligatedPersonCDUndertakingInfo.Single();
            Assert.Equal(CDUndertakingProviderType.PERSON, person.ProviderType);
            Assert.Equal("MONTHS", person.FilingAfterFiscalUnits);
            var sent = Sent("pkg_table_subscription.sp_get_pm_g32_declaration");
            // The issue id for the query comes from the issue passed in.
            Assert.Equal(new[] { "T7", "I1" }, new[] { sent["p_transaction_id"], sent["p_issue_id"] });
        }

        [Fact]
        public void ArdRefundingIssues_GoOnTheDocument_AndOnTheSubmissionOnlyOnce()
        {
            var db = Fresh();
            // Two refunding issues come back, each with its own transaction id, and I2 is already
            // on the submission.
            db.Answer("pkg_table_subscription.sp_get_pm_submission_doc_issue", Database.Table("issue_id, transaction_id, state, issue_type, security_type",
                R("I1", "T1", "IA", "NEWISSUE", "CUSIP9"), R("I2", "T2", "IA", "NEWISSUE", "CUSIP9")));
            db.Answer("pkg_table_subscription.sp_get_pm_submission_cusip", Named("cusip, underwritten_status, rollup_flag, cusip_id, transaction_id, cusip_issuer, cusip_issue, cusip_check_digit, maturity_date_kbs, maturity_date_user, initial_offering_price, maturity_principal_amt, security_desc, first_execution_date_time, first_execution_time_zone, coupon_kbs, dated_date_kbs, dated_date_user, interest_type, principal_amt, principal_amt_ind, putable_flag, settlement_date, formal_award_date_time, formal_award_time_zone, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip, par_value_underwritten, interest_rate",
                R("cusip", "030370AB1", "rollup_flag", "Y", "initial_offering_price", 101m)));
            var document = new Document { DocumentId = "D1", TransactionId = "T9" };
            var submission = new Submission();
            submission.RefundingIssues.Add(new Issue { IssueId = "I2" });

            HistoricalPMSubmissionDAO.LoadAndAssociateARDRefundingIssueRelationships(document, submission);

            // The document gets every issue in returned order. The submission only gains issues
            // whose id it lacks, appended after its own, so I2 is not added twice.
            Assert.Equal(new[] { "I1", "I2" }, document.RefundingIssues.Select(i => i.IssueId));
            Assert.Equal(new[] { "I2", "I1" }, submission.RefundingIssues.Select(i => i.IssueId));
            Assert.Equal("030370AB1", document.RefundingIssues[0].Securities.Single().Cusip9);
            // A decimal price of 101m must come through as the double 101.0.
            Assert.Equal(101.0, document.RefundingIssues[0].SubmitterSecurities.Single().Security.InitialOfferingPrice);
            // CUSIPs are fetched once per issue, using that issue's transaction id (T1, T2) rather
            // than the document's T9.
            Assert.Equal(new[] { "T1/I1", "T2/I2" }, db.SentTo("pkg_table_subscription.sp_get_pm_submission_cusip").Select(c => c["p_transaction_id"] + "/" + c["p_issue_id"]));
            Assert.Equal(new object[] { "D1", "T9" }, new[] { Sent("pkg_table_subscription.sp_get_pm_submission_doc_issue")["p_document_id"], Sent("pkg_table_subscription.sp_get_pm_submission_doc_issue")["p_transaction_id"] });
        }

        [Fact]
        public void CusipLists_NotUnderwrittenRemarketedAndArdRelations()
        {
            var db = Fresh();
            db.Answer("pkg_table_subscription.sp_get_pm_notuw_related_cusip", Database.Table("cusip", R("A"), R("B")));
            db.Answer("pkg_table_subscription.sp_get_pm_remarketing_cusip", Database.Table("cusip", R("R")));
            db.Answer("pkg_table_subscription.sp_get_pm_submission_doc_cusip", Database.Table("cusip", R("OLD1")));
            // The two doc-cusip answers are consumed in call order: refunded originals first, then
            // refunding securities.
            db.Answer("pkg_table_subscription.sp_get_pm_submission_doc_cusip", Database.Table("cusip", R("NEW1"), R("NEW2")));
            var document = new Document { DocumentId = "D1", TransactionId = "T7" };

            Assert.Equal(new[] { "A", "B" }, new HistoricalPMSubmissionDAO().GetNotUnderwrittenCusipsByTransactionId("T7"));
            Assert.Equal(new[] { "R" }, HistoricalPMSubmissionDAO.GetRemarketedCusips("I1", "T7"));
            HistoricalPMSubmissionDAO.LoadAndAssociateARDDocCusipRelationships(document);

            Assert.Equal(new[] { "OLD1" }, document.OriginalCUSIP9OfRefundedSecurities);
            Assert.Equal(new[] { "NEW1", "NEW2" }, document.OriginalCUSIP9OfRefundingSecurities);
            // Each list is filled by the call with the matching type code, in this order.
            Assert.Equal(new[] { "REFUNDED_ORIGINAL", "REFUNDING" }, db.SentTo("pkg_table_subscription.sp_get_pm_submission_doc_cusip").Select(c => (string)c["p_cusip_type"]));
            Assert.Equal("I1", Sent("pkg_table_subscription.sp_get_pm_remarketing_cusip")["p_issue_id"]);
        }

        [Theory]
        [InlineData("PM", "pkg_table_subscription.sp_get_pm_transactions")]
        [InlineData("CD", "pkg_table_subscription.sp_get_cd_transactions")]
        [InlineData("CD+ABS", "pkg_table_subscription.sp_get_cd_transactions_v1")]
        public void TransactionIdsForADay(string product, string procedure)
        {
            var db = Fresh();
            db.Answer(procedure, Database.Table("TRANSACTION_ID", R("T1"), R("T2")));
            var day = new DateTime(2024, 5, 1);

            // For CD the flag picks the procedure: true uses sp_get_cd_transactions and false the
            // _v1 procedure.
            var ids = product == "PM" ? HistoricalPMSubmissionDAO.GetTransactionsForDay(day)
                : HistoricalCDSubmissionDAO.GetTransactionsForDay(day, product == "CD");

            Assert.Equal(new[] { "T1", "T2" }, ids);
            Assert.Equal(day, Sent(procedure)["p_submission_date"]);
        }

        [Theory]
        [InlineData("FR", "pkg_financial_report.sp_get_transactions_for_date")]
        [InlineData("PS", "pkg_presale.sp_get_transactions_for_date")]
        [InlineData("AV", "pkg_short.sp_get_transactions_for_date")]
        public void SubscriptionTransactionsForADay(string product, string procedure)
        {
            var db = Fresh();
            // UPDATE_DATE_TIME maps to PostingDate.
            db.Answer(procedure, Database.Table("SUBMISSION_ID, TRANSACTION_ID, UPDATE_DATE_TIME", R("S1", "T1", new DateTime(2024, 5, 1, 10, 0, 0))));
            var day = new DateTime(2024, 5, 1);

            var list = product == "FR" ? FinancialReportingSubmissionDAO.GetTransactionsForDay(day)
                : product == "PS" ? PreSaleSubmissionDAO.GetTransactionsForDay(day) : ShortSubmissionDAO.GetTransactionsForDay(day);

            var t = list.Single();
            Assert.Equal(new object[] { "S1", "T1", new DateTime(2024, 5, 1, 10, 0, 0) }, new object[] { t.SubmissionId, t.TransactionId, t.PostingDate });
            Assert.Equal(day, Sent(procedure)["p_subscription_date"]);
        }

        [Theory]
        [InlineData("FR", "pkg_table_subscription.sp_get_fnclrpt_transaction", "pkg_table_subscription.sp_get_fr_trans_date_range")]
        [InlineData("PS", "pkg_table_subscription.sp_get_presale_transaction", "pkg_table_subscription.sp_get_ps_trans_date_range")]
        [InlineData("AV", "pkg_table_subscription.sp_get_short_transaction", "pkg_table_subscription.sp_get_av_trans_date_range")]
        public void TransactionId_TriesTheExactPostingTime_ThenAWindowAroundIt(string product, string exact, string range)
        {
            var db = Fresh();
            db.Answer(exact, Database.Table("transaction_id", R("T-EXACT")));
            // The exact lookup answers once with a row and then with nothing, so the second call
            // falls back to the range.
            db.Answer(exact, Database.Table("transaction_id"));
            db.Answer(range, Database.Table("transaction_id", R("T-RANGE")));
            var posted = new DateTime(2024, 5, 1, 10, 15, 30, 742);
            Func<string> get = () => product == "FR" ? FinancialReportingSubmissionDAO.GetTransactionId("S1", posted)
                : product == "PS" ? PreSaleSubmissionDAO.GetTransactionId("S1", posted) : ShortSubmissionDAO.GetTransactionId("S1", posted);

            Assert.Equal("T-EXACT", get());
            // A hit on the exact time must skip the range query entirely.
            Assert.Empty(db.SentTo(range));
            Assert.Equal("T-RANGE", get());

            // The exact lookup sends the posting time with its milliseconds intact.
            Assert.Equal(posted, db.SentTo(exact)[1]["p_update_date_time"]);
            var sent = Sent(range);
            // FR allows a second or two of clock skew; PS and AV only make up for the lost milliseconds.
            var skew = product == "FR" ? 2 : 0;
            // For a post at 10:15:30.742, PS and AV send 10:15:30 to 10:15:31, and FR sends
            // 10:15:28 to 10:15:33.
            Assert.Equal(new object[] { "S1", new DateTime(2024, 5, 1, 10, 15, 30 - skew), new DateTime(2024, 5, 1, 10, 15, 31 + skew) },
                new[] { sent["p_submission_id"], sent["p_update_date_time_from"], sent["p_update_date_time_to"] });
        }

        [Fact]
        public void CdSubmission_ByTransactionId_DefaultsTheTypeAndWorkflowPathWhenNull()
        {
            var db = Fresh();
            var columns = "submission_id, transaction_id, submission_type, submission_status, continuing_disclosure_type, principal_torroto_id, update_date_time, cd_associated_security_type, cp_message_override_flag, cusip9_workflow_path";
            db.Answer("pkg_table_subscription.sp_get_cd_submission", Database.Table(columns, R("S1", "T7", "CD", "PUBLISHED", "EVENT", "P1", new DateTime(2024, 5, 1), "CUSIP9", "Y", "NOCUSIP9")));
            // The second row has a null disclosure type and a null workflow path, to show the
            // defaults.
            db.Answer("pkg_table_subscription.sp_get_cd_submission", Database.Table(columns, R("S2", "T8", "CD", "PUBLISHED", null, "P1", new DateTime(2024, 5, 1), "CUSIP6", "N", null)));

            var first = HistoricalCDSubmissionDAO.GetSubmissionByTransactionId("T7");
            var second = HistoricalCDSubmissionDAO.GetSubmissionByTransactionId("T8");

            // EVENT parses to Event, and the Y override flag becomes true. A stored workflow path
            // is kept as it is.
            Assert.Equal(ContinuingDisclosureType.Event, first.DisclosureType);
            Assert.Equal("NOCUSIP9", first.Cusip9WorkflowPath);
            Assert.True(first.CommercialPaperAcknowledgment);
            Assert.Equal(new[] { "S1", "T7", "P1", "CUSIP9" }, new[] { first.SubmissionId, first.TransactionId, first.SubmittingPrincipalTorrotoId, first.AssociatedSecurityType });
            // A null type gives None and a null path gives KNOWCUSIP9, even for a CUSIP6 security.
            Assert.Equal(ContinuingDisclosureType.None, second.DisclosureType);
            Assert.Equal("KNOWCUSIP9", second.Cusip9WorkflowPath);
        }

        [Fact]
        public void CdDisclosureDataSubcategoriesAndCusips_ByTransactionId()
        {
            var db = Fresh();
            // Row 2 has no period and an unknown category code.
            db.Answer("pkg_table_subscription.sp_get_disclosure_category", Database.Table(
                "period_desc, PERIOD_AS_OF_DATE, PERIOD_FROM_DATE, PERIOD_TO_DATE, DOCUMENT_DATED_DATE, VOLUNTARY_SUBMISSION_FLAG, OTHER_DESC, DISCLOSURE_CATEGORY, DISCLOSURE_CATEGORY_TEXT, DISCLOSURE_CATEGORY_SHORT, ACTIVE_TO_DATE",
                R("YEAR_END", null, null, new DateTime(2023, 12, 31), null, "Y", null, "BUDGET", "Budget", "Bud", null),
                R(null, null, null, null, null, "N", "x", "NOPE", "?", "?", null)));
            db.Answer("pkg_table_subscription.sp_get_disclosure_subcat", Database.Table("disclosure_category_code, subcategory_code", R("BUDGET", "B1")));
            db.Answer("pkg_table_subscription.sp_get_cd_cusips_by_trans_id", Database.Table("cusip, cusip_issuer, maturity_date_kbs, maturity_date_csb",
                R("A", "030370", new DateTime(2030, 1, 1), new DateTime(2031, 1, 1)), R("B", "030370", null, new DateTime(2032, 1, 1))));

            var data = HistoricalCDSubmissionDAO.GetContinuingDisclosureData("T7");
            var subcategories = HistoricalCDSubmissionDAO.GetCdSubcategories("T7");
            var cusips = HistoricalCDSubmissionDAO.GetContinuingDisclosureCusipsByTransactionId("T7");

            // YEAR_END maps to yearEnded, PERIOD_TO_DATE to EndDate and Y to a true voluntary
            // flag. An unknown category becomes CategoryUnreported, and a null period stays null.
            Assert.Equal(ContinuingDisclosurePeriodType.yearEnded, data[0].PeriodType);
            Assert.Equal(ContinuingDisclosureSubType.Budget, data[0].DisclosureSubType);
            Assert.Equal(new DateTime(2023, 12, 31), data[0].EndDate);
            Assert.True(data[0].VoluntaryDisclosureFlag);
            Assert.Null(data[1].PeriodType);
            Assert.Equal(ContinuingDisclosureSubType.CategoryUnreported, data[1].DisclosureSubType);
            Assert.Equal("BUDGET/B1", subcategories.Single().DisclosureCategoryCode + "/" + subcategories.Single().SubcategoryCode);
            // Maturity takes the KBS date when present, otherwise the CSB date.
            Assert.Equal(new DateTime?[] { new DateTime(2030, 1, 1), new DateTime(2032, 1, 1) }, cusips.Select(c => c.MaturityDate));
        }

        /// <summary>
        /// A dashed ten-digit number splits into area, prefix and suffix, and the extension is
        /// kept. A number in any other format leaves all four parts null, the extension included.
        /// </summary>
        [Theory]
        [InlineData("515-555-0100", "515", "555", "0100", "12")]
        [InlineData("+1 515 555 0100", null, null, null, null)]
        public void CdSubmitterContact_SplitsATenDigitPhone(string phone, string area, string prefix, string suffix, string extension)
        {
            var db = Fresh();
            db.Answer("pkg_table_subscription.sp_get_contact_detail", Database.Table(
                "user_organization_name, user_first_name, user_last_name, user_address1, user_address2, user_city, user_state, user_postal_code, user_phone, user_extension, user_email_address, user_torroto_id",
                R("Bank", "Ann", "Lee", "1 Main", null, "Ames", "IA", "50010", phone, "12", "a@b.c", "U1")));

            var contact = HistoricalCDSubmissionDAO.GetSubmitterContactRecordFromTransactionTable("T7");

            Assert.Equal(new[] { area, prefix, suffix, extension }, new[] { contact.Phone.PhoneAreaCode, contact.Phone.PhonePrefix, contact.Phone.PhoneSuffix, contact.Phone.PhoneExtension });
            Assert.Equal(new[] { "Bank", "Ann", "Lee", "Ames", "a@b.c", "U1" },
                new[] { contact.Organization.Name, contact.UserName.UserFirstName, contact.UserName.UserLastName, contact.Address.City, contact.EmailAddress, contact.TorrotoId });
        }

        [Fact]
        public void HistoricalDocuments_GetTheirFilesPerDocument_AndContactsMapTheirType()
        {
            var db = Fresh();
            // The second document has an empty id and must end up with no files.
            db.Answer("pkg_table_subscription.sp_get_submission_doc", Database.Table(
                "document_type, document_status, submission_id, posting_date_time, document_id, transaction_id, parent_document_id, document_order, document_desc",
                R("OS", "ACTIVE", "S1", new DateTime(2024, 5, 1), "D1", "T7", null, 2m, "Official"),
                R("ARD", "ACTIVE", "S1", new DateTime(2024, 5, 1), "", "T7", null, null, null)));
            db.Answer("pkg_table_subscription.sp_get_submission_file", Database.Table(
                "transaction_id, file_id, document_id, file_name, file_path, file_order, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, update_user, file_desc, file_status, file_posting_date_time, source_file",
                R("T7", "F1", "D1", "os.pdf", "/p", null, 2048m, 1m, null, null, "u", null, null, new DateTime(2024, 5, 1), "src.pdf")));
            db.Answer("pkg_table_subscription.sp_get_submission_contacts", Database.Table(
                "contact_type, organization_name, first_name, last_name, title, address, city, state, postal_code, phone_number, extension, email_address, transaction_id",
                R("MA", "Advisors", "Bo", "Li", null, null, null, null, null, null, null, null, "T7")));

            var docs = HistoricalSubmissionDAO.GetDocumentsByTransactionId("T7");
            var contacts = HistoricalSubmissionDAO.GetSubmissionContacts("T7");

            Assert.Equal(new[] { "D1", "" }, docs.Select(d => d.DocumentId));
            Assert.Equal(2, docs[0].DisplayOrder);
            var file = docs[0].SubmissionFiles.Single();
            // A null file_order becomes 1 and a null file_status becomes CURRENT. IMAGE_T of 1
            // means a thumbnail exists, and a null IMAGE_F means no full-size image.
            Assert.Equal(new object[] { "F1", 1, 2048, true, false, "CURRENT", "src.pdf" },
                new object[] { file.FileId, file.FileOrder, file.FileSize, file.ThumbnailExists, file.FullSizeExists, file.Status, file.SourceFile });
            Assert.Empty(docs[1].SubmissionFiles);
            // Files are queried by both document id and transaction id.
            Assert.Equal(new object[] { "D1", "T7" }, new[] { Sent("pkg_table_subscription.sp_get_submission_file")["p_document_id"], Sent("pkg_table_subscription.sp_get_submission_file")["p_transaction_id"] });
            // Contact type MA maps to MunicipalAdvisor.
            Assert.Equal(ContactType.MunicipalAdvisor, contacts.Single().SubmissionContactType);
        }

        [Theory]
        [InlineData("Y", true)]
        [InlineData("N", false)]
        [InlineData(null, false)]
        public void WaiverWindow_IsOpenOnlyForY(string flag, bool expected)
        {
            var db = Fresh();
            // Both checks read the output flag. Only Y opens the window, so null counts as closed
            // rather than unknown.
            db.Answer("pkg_subscription.sp_is_in_waiver_window").WithOutput("p_waiver_window_flag", flag);
            db.Answer("pkg_subscription.sp_is_file_in_waiver_window").WithOutput("p_waiver_window_flag", flag);

            Assert.Equal(expected, SubscriptionDAO.IsInWaiverWindow("U1", "PM", new DateTime(2024, 5, 1)));
            Assert.Equal(expected, SubscriptionDAO.IsFileInWaiverWindow("U1", "CD", "F1"));
            var sent = Sent("pkg_subscription.sp_is_in_waiver_window");
            // The request date is passed through as given, not truncated or shifted.
            Assert.Equal(new object[] { "U1", "PM", new DateTime(2024, 5, 1) }, new[] { sent["p_subscriber_id"], sent["p_subscription_type"], sent["p_request_date"] });
            Assert.Equal("F1", Sent("pkg_subscription.sp_is_file_in_waiver_window")["p_file_id"]);
        }
    }
}
