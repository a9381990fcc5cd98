/*
 * Checks ContinuingDisclosureSubmissionBuilder and the two submission mappers against a scripted
 * database. Each test registers canned result sets per stored-procedure name with db.Answer, calls
 * one load or helper, then checks the assembled model and, through Sent, the parameters passed.
 * Submission() scripts the procedures both submission loads share, and each load test adds the
 * issuer and CUSIP procedures its own path reads. Helpers that need no database, such as the
 * CUSIP6 listing, the unknown-issue bucket and the categories map, are fed in-memory objects built
 * with Ss and IssueOf.
 */
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.Business.Domain;
using NorroRen.Business.Domain.RegulatoryEvent;
using NorroRen.BusinessModel.Model;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;
using Docs = NorroRen.Tests.DataAccess.SecurityDocumentDaoTests;

namespace NorroRen.Tests.Business
{
    // Continuing-disclosure submission building and loading.
    public class CdSubmissionBuilderTests
    {
        private const string SubmissionColumns = "transaction_id, submission_type, submission_status, transaction_method, continuing_disclosure_type, principal_torroto_id, update_date_time, cd_associated_security_type, cp_message_override_flag, cusip9_workflow_path, user_torroto_id, orig_submission_date, updated_flag";
        /// <summary>
        /// Internal rather than private so other test classes in the assembly can build category
        /// rows of the same shape.
        /// </summary>
        internal const string CategoryColumns = "period_desc, PERIOD_AS_OF_DATE, PERIOD_FROM_DATE, PERIOD_TO_DATE, DOCUMENT_DATED_DATE, VOLUNTARY_SUBMISSION_FLAG, OTHER_DESC, DISCLOSURE_CATEGORY, DISCLOSURE_CATEGORY_TEXT, DISCLOSURE_CATEGORY_SHORT, ACTIVE_TO_DATE";
        internal const string SubcategoryColumns = "disclosure_category_code, subcategory_type_code, subcategory_type_desc, subcategory_code, subcategory_desc, display_order";
        private const string CdCusipColumns = "cusip, maturity_date, interest_rate, maturity_principal_amt, issue_id, issue_hash, legal_issue_desc, issue_desc, issue_dated_date, first_maturity_date, last_maturity_date";
        private const string ContactColumns = "contact_type, organization_name, first_name, last_name, title, address, city, state, postal_code, phone_number, extension, email_address, transaction_id";
        /// <summary>
        /// The shared security join columns plus the four extra columns that sp_get_issuer_cusips
        /// returns.
        /// </summary>
        private const string IssuerCusipColumns = NorroRen.Tests.DataAccess.SecurityDaoTests.JoinColumns + ", cusip_check_digit, refunded_original_cusip, refunded_new_cusip, unrefunded_new_cusip";

        /// <summary>The submission, its categories, documents, contacts and issues, as both load paths read them.</summary>
        private static Database Submission()
        {
            // Fresh gives a new scripted database, so the answers below never leak between tests.
            var db = Fresh();
            // The submission row carries transaction id T1, and the final assertion of the portal
            // test expects T1, not the requested S1, as the CUSIP procedure's p_transaction_id. So
            // later reads are keyed by this row's transaction id.
            db.Answer("pkg_cd_submission.sp_get_cd_submission", Named(SubmissionColumns, R("transaction_id", "T1", "submission_status", "PUBLISHED", "continuing_disclosure_type", "EVENT", "update_date_time", D.T("2024-02-03"))));
            // Two categories in this order: the first receives the subcategories below, and the
            // second ends up with an empty CdSubcategories list.
            db.Answer("pkg_cd_submission.sp_get_disclosure_category", Named(CategoryColumns, R("DISCLOSURE_CATEGORY", "FIN_OBLIG_INCURRENCE"), R("DISCLOSURE_CATEGORY", "BOND_CALL")));
            // Both subcategory rows name FIN_OBLIG_INCURRENCE, so only that category gets codes, A
            // then B, following display_order 1 and 2.
            db.Answer("pkg_cd_submission.sp_get_subm_disc_subcats_v2", Database.Table(SubcategoryColumns,
                new object[] { "FIN_OBLIG_INCURRENCE", "T", "Type", "A", "Loan", 1m }, new object[] { "FIN_OBLIG_INCURRENCE", "T", "Type", "B", "Lease", 2m }));
            db.Answer("pkg_submission.sp_get_submission_docs", Docs.Docs(Docs.Doc("D1", "F1", "CDD")));
            db.Answer("pkg_submission.sp_get_document_files", Named(Docs.DocumentFileColumns));
            // D1 has a CURRENT file F1 and a NOTCURRENT file F0, and the portal test expects both,
            // in row order. So the file status does not filter the list.
            db.Answer("pkg_submission.sp_get_all_document_files", Named("transaction_id, file_id, document_id, file_name, file_path, file_order, file_size, IMAGE_T, IMAGE_F, received_from_issuer_date, update_user, file_desc, file_status, file_posting_date_time, source_file",
                R("file_id", "F1", "document_id", "D1", "file_status", "CURRENT"), R("file_id", "F0", "document_id", "D1", "file_status", "NOTCURRENT")));
            // The submitter contact comes from this procedure, with organization "Agent".
            db.Answer("pkg_cd_submission.sp_get_contact_detail", Named("user_organization_name, user_first_name, user_last_name, user_address1, user_address2, user_city, user_state, user_postal_code, user_phone, user_extension, user_email_address, user_torroto_id",
                R("user_organization_name", "Agent", "user_torroto_id", "U1")));
            // The other two contacts are told apart by contact_type: "Issuer" fills IssuerContact
            // and "Obligor" fills ObligorContact.
            db.Answer("pkg_submission.sp_get_submission_contacts", Named(ContactColumns, R("contact_type", "Obligor", "organization_name", "Hospital"), R("contact_type", "Issuer", "organization_name", "City")));
            db.Answer("pkg_submission.sp_get_submission_issues", Named("issue_id, issue_desc, issuer_name, state, issue_type, security_type, closing_date, retail_order_period_flag", R("issue_id", "E9")));
            return db;
        }

        [Fact]
        public void ThePublicPortalLoadsASubmissionWithItsIssuerTreeDocumentsAndContacts()
        {
            var db = Submission();
            // The issuers arrive with 594918 first, yet the test expects 037833 first, so issuers
            // are ordered by CUSIP6. The null legal name checks that a missing value is accepted.
            db.Answer("pkg_cd_submission.sp_get_cd_submission_issuers", Database.Table("cusip6, legal_issuer_name, issuer_name, state",
                new object[] { "594918", null, "Other", "WA" }, new object[] { "037833", "Legal X", "X", "NY" }));
            // The rows are out of order on purpose: E2 comes before E1, and AA5 before AA1 within
            // E1. The 111111 CUSIP has no issuer row, and since only two issuers come back, that
            // CUSIP is dropped.
            db.Answer("pkg_cd_submission.sp_get_cd_submission_cusips", Named(CdCusipColumns,
                R("cusip", "037833BB2", "issue_id", "E2", "issue_desc", "Series B"), R("cusip", "037833AA5", "issue_id", "E1", "issue_desc", "Series A", "interest_rate", 5m),
                R("cusip", "037833AA1", "issue_id", "E1", "issue_desc", "Series A"), R("cusip", "111111AA1", "issue_id", "E3")));

            var submission = new ContinuingDisclosureSubmissionBuilder().GetSubmissionBySubmissionIdForPublicPortal("S1");

            // 037833 gets E1 then E2, and within E1 AA1 then AA5. Issuer 594918 has no CUSIP rows,
            // so its issue list stays empty.
            Assert.Equal(new[] { "037833", "594918" }, submission.Issuers.Select(i => i.Cusip6));
            var issues = submission.Issuers[0].IssueList;
            Assert.Equal(new[] { "E1", "E2" }, issues.Select(i => i.IssueId));
            Assert.Equal(new[] { "037833AA1", "037833AA5" }, issues[0].SubmitterSecurities.Select(s => s.Security.Cusip9));
            // The decimal interest_rate 5 reaches the model as the double 5.0 on AA5, which is
            // second after sorting.
            Assert.Equal(5.0, issues[0].SubmitterSecurities[1].Security.InterestRate);
            Assert.True(issues[0].AreAnySecuritiesSelectedForContinuingDisclosure);
            Assert.Empty(submission.Issuers[1].IssueList);
            Assert.Equal(new[] { "A", "B" }, submission.DisclosureOptions[0].CdSubcategoryCodes);
            Assert.Empty(submission.DisclosureOptions[1].CdSubcategories);
            Assert.Equal(new[] { "F1", "F0" }, submission.Documents.Single().SubmissionFiles.Select(f => f.FileId));
            Assert.Equal(new[] { "Agent", "City", "Hospital" }, new[] { submission.SubmitterContact.OrganizationName, submission.IssuerContact.OrganizationName, submission.ObligorContact.OrganizationName });
            Assert.Equal("E9", submission.Issues.Single().IssueId);
            Assert.Equal("T1", Sent("pkg_cd_submission.sp_get_cd_submission_cusips")["p_transaction_id"]);
        }

        /// <summary>
        /// Scripts the submitter-side issuer lookup. sp_get_submission_issuer_info returns no rows,
        /// so the name "X" can only come from sp_get_sm_issuer_detail. Each CUSIP9 is issuer +
        /// issue + check digit: 037833 + 10 + 0 gives 037833100 and 037833 + 20 + 9 gives
        /// 037833209, both under E1, while 037833 + 30 + 8 gives 037833308 under E2.
        /// </summary>
        private static void IssuerAndItsIssues(Database db)
        {
            db.Answer("pkg_issuer.sp_get_submission_issuer_info", Database.Table("cusip6, issuer_name, sm_issuer_name, legal_issuer_name, state"));
            db.Answer("pkg_issuer.sp_get_sm_issuer_detail", Database.Table("cusip6, issuer_name, state", new object[] { "037833", "X", "NY" }));
            db.Answer("pkg_issuer.sp_get_issuer_cusips", Named(IssuerCusipColumns,
                R("cusip_issuer", "037833", "cusip_issue", "10", "cusip_check_digit", "0", "issue_id", "E1"),
                R("cusip_issuer", "037833", "cusip_issue", "20", "cusip_check_digit", "9", "issue_id", "E1"),
                R("cusip_issuer", "037833", "cusip_issue", "30", "cusip_check_digit", "8", "issue_id", "E2")));
        }

        [Fact]
        public void TheSubmittersPathBuildsTheIssuerTreeFromTheStoredCusipsWithAnUnknownIssueBucket()
        {
            var db = Submission();
            // Two stored CUSIPs: 037833100 belongs to E1, and 037833ZZ9 matches no issuer CUSIP,
            // so it must land in the unknown-issue bucket.
            db.Answer("pkg_submission.sp_get_cusips_by_submission_id", Database.Table("cusip, cusip_issuer, maturity_date_kbs, maturity_date_csb",
                new object[] { "037833100", "037833", null, null }, new object[] { "037833ZZ9", "037833", null, null }));
            IssuerAndItsIssues(db);

            var submission = new ContinuingDisclosureSubmissionBuilder().GetSubmissionBySubmissionId("S1");

            var issuer = submission.Issuers.Single();
            Assert.Equal("037833", issuer.Cusip6);
            // Two issues, E1 and the bucket. E2 has no stored CUSIP and is left out.
            Assert.Equal(2, issuer.IssueList.Count);
            var known = issuer.IssueList.Single(i => !i.IssueNotFound);
            // E1 lists both of its CUSIPs, but only the stored 037833100 is selected.
            Assert.Equal(new[] { true, false }, known.SubmitterSecurities.Select(s => s.SelectedForContinuingDisclosure));
            var bucket = issuer.IssueList.Single(i => i.IssueNotFound).SubmitterSecurities.Single();
            Assert.Equal(new object[] { "037833ZZ9", true }, new object[] { bucket.Security.Cusip9, bucket.SelectedForContinuingDisclosure });
            Assert.Equal("037833", Sent("pkg_issuer.sp_get_issuer_cusips")["p_cusip6"]);
        }
    
        [Fact]
        public void AGroupKeepsOnlyItsSelectedSecuritiesWhereChosenSecuritiesKeepTheirWholeIssue()
        {
            var db = Fresh();
            IssuerAndItsIssues(db);
            // The group holds only 037833100, although E1 also has 037833209.
            db.Answer("pkg_cd_submission.sp_get_group_cusips", Database.Table("cusip", new object[] { "037833100" }));
            var builder = new ContinuingDisclosureSubmissionBuilder();

            // For a group, the issue keeps only the group's own CUSIPs, and its Securities list
            // stays empty.
            var group = ContinuingDisclosureSubmissionBuilder.GetIssuesByCusip6ForGroup("037833", "G1").Single();
            // With 037833209 chosen and the flag true, the whole E1 issue comes back: 037833100
            // unselected, then 037833209 selected. E2, which has no chosen CUSIP, is not returned.
            var issuer = builder.BuildIssuers(new[] { "037833" }, new List<SubmitterSecurity> { Ss("037833209") }, true).Single();
            // This builds issuers from the CUSIP6 prefixes alone and fills no issues; null input
            // gives an empty list.
            var withoutIssues = builder.GetIssuersFromSecurityList(new List<SubmitterSecurity> { Ss("037833209") }).Single();

            Assert.Equal(new[] { "037833100" }, group.SubmitterSecurities.Select(s => s.Security.Cusip9));
            Assert.Empty(group.Securities);
            Assert.Equal(new object[] { "X", "E1" }, new object[] { issuer.IssuerName, issuer.IssueList.Single().IssueId });
            Assert.Equal(new[] { false, true }, issuer.IssueList[0].SubmitterSecurities.Select(s => s.SelectedForContinuingDisclosure));
            Assert.Equal(new object[] { "037833", 0 }, new object[] { withoutIssues.Cusip6, withoutIssues.IssueList.Count });
            Assert.Empty(builder.GetIssuersFromSecurityList(null));
            Assert.Equal("G1", Sent("pkg_cd_submission.sp_get_group_cusips")["p_group_id"]);
        }

        [Fact]
        public void TheCategoriesMapsComeFromTheCatalogueProcedures()
        {
            var db = Fresh();
            // The same rows answer both catalogue procedures, so the instance and static readers
            // can be checked with identical expectations. Each map is keyed by disclosure_type and
            // then by short text, and gives the category code.
            var rows = Database.Table("disclosure_category_code, disclosure_category_text, disclosure_category_short, disclosure_type, rule_15c2_12_indicator, display_order",
                new object[] { "BOND_CALL", "Bond call", "Call", "EVENT", "Y", 3m }, new object[] { "BUDGET", "Budget", "Budget", "FINANCIAL", "N", 7m });
            db.Answer("pkg_cd_submission.sp_all_disclosure_cats_v2", rows);
            db.Answer("pkg_cd_submission.sp_get_disclosure_categories", rows);

            foreach (var map in new[] { new ContinuingDisclosureSubmissionBuilder().GetAllDisclosureCategories(), ContinuingDisclosureSubmissionBuilder.GetAvailableDisclosureCategories() })
            {
                Assert.Equal("BOND_CALL", map["EVENT"]["Call"]);
                Assert.Equal("BUDGET", map["FINANCIAL"]["Budget"]);
            }
        }

        /// <summary>
        /// Selected by default, because most tests only need chosen securities.
        /// </summary>
        private static SubmitterSecurity Ss(string cusip9, bool selected = true)
        {
            return new SubmitterSecurity(new Security(cusip9)) { SelectedForContinuingDisclosure = selected };
        }

        private static Issue IssueOf(params SubmitterSecurity[] securities)
        {
            return new Issue { SubmitterSecurities = securities.ToList() };
        }

        [Fact]
        public void AVerifiedIdPairLoadsTheSubmissionAndAnUnverifiedOneGivesNull()
        {
            var db = Submission();
            // A p_db_result of 0 means the submission and id pair did not verify.
            db.Answer("pkg_submission.sp_verify_submission_id").WithOutput("p_db_result", 0m);

            Assert.Null(ContinuingDisclosureSubmissionBuilder.GetContinuingDisclosureSubmissionBySubmissionIdAndTorrotoId("S1", "P1"));
            // The lookup stops at the verification: the submission procedure is never called.
            Assert.Empty(db.SentTo("pkg_cd_submission.sp_get_cd_submission"));
        }

        [Fact]
        public void Cusip6PrefixesComeOutOnceInOrderAndTheInputIsSortedInPlace()
        {
            var securities = new List<SubmitterSecurity> { Ss("594918104"), Ss("037833AB6"), Ss("037833100") };

            // 037833100 sorts before 037833AB6 because digits order before letters, so the
            // prefixes come out as 037833 then 594918, once each.
            var cusip6s = ContinuingDisclosureSubmissionBuilder.GetUniqueCusip6ListFromSecurities(securities);

            Assert.Equal(new[] { "037833", "594918" }, cusip6s);
            // The caller's list itself ends up sorted by CUSIP9.
            Assert.Equal(new[] { "037833100", "037833AB6", "594918104" }, securities.Select(s => s.Security.Cusip9));
        }

        [Fact]
        public void OnlyCusipsOfTheIssuerWithNoEightCharacterMatchGoIntoOneUnknownIssueBucket()
        {
            // The existing issue holds 037833100, with its first eight characters 03783310.
            var issues = new List<Issue> { IssueOf(Ss("037833100", false)) };

            // 037833109 shares those eight characters and so belongs to the known issue. 594918104
            // is another issuer and is ignored. ZZ9 and YY1 match nothing and go to the bucket.
            foreach (var cusip9 in new[] { "037833109", "594918104", "037833ZZ9", "037833YY1" })
            {
                ContinuingDisclosureSubmissionBuilder.ProcessSecurityForUndefinedBucket("037833", cusip9, issues);
            }

            // Both unmatched CUSIPs share one bucket, appended after the existing issue instead of
            // a bucket being made for each.
            Assert.Equal(2, issues.Count);
            Assert.True(issues[1].IssueNotFound);
            Assert.Equal(new[] { "037833ZZ9", "037833YY1" }, issues[1].SubmitterSecurities.Select(s => s.Security.Cusip9));
            Assert.All(issues[1].SubmitterSecurities, s => Assert.Equal(issues[1].IssueGuid, s.IssueGuid));
            // Four securities over three issues, one of them unselected and ZZ9 appearing twice,
            // give a count of 2. A null list gives 0.
            Assert.Equal(2, ContinuingDisclosureSubmissionBuilder.GetCusipCountFromIssueList(issues.Concat(new[] { IssueOf(Ss("037833ZZ9")) }).ToList()));
            Assert.Equal(0, ContinuingDisclosureSubmissionBuilder.GetCusipCountFromIssueList(null));
        }

        [Fact]
        public void TheCategoriesMapHasItsFiveKeysAndFilesOptionsByTypeUnderTheirShortText()
        {
            var options = new List<ContinuingDisclosureData>
            {
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.Annual, DisclosureSubTypeShortText = "Budget", DisclosureSubTypeCode = "BUDGET" },
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.Annual, DisclosureSubTypeShortText = "Audited", DisclosureSubTypeCode = "AUDITED" },
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.BANKLOAN, DisclosureSubTypeShortText = "Loan", DisclosureSubTypeCode = "BANK_LOAN" },
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.None, DisclosureSubTypeShortText = "None", DisclosureSubTypeCode = "X" }
            };

            // The options are Budget and Audited under Annual, one BANKLOAN option, and one of
            // type None.
            var map = ContinuingDisclosureSubmissionBuilder.BuildDisclosureCategoriesMap(options);

            // All five keys are present even when a type has no options. Annual files under
            // FINANCIAL, and the None option is dropped.
            Assert.Equal(new[] { "FINANCIAL", "EVENT", "UNDISCLOSED", "ABS", "BANKLOAN" }, map.Keys);
            // Audited comes before Budget, although Budget was added first, so each inner map is
            // ordered by short text.
            Assert.Equal(new[] { "AUDITED", "BUDGET" }, map["FINANCIAL"].Values);
            Assert.Equal("BANK_LOAN", map["BANKLOAN"]["Loan"]);
            Assert.Empty(map["EVENT"]);
        }

        [Fact]
        public void AvailableOptionsOfTheTypeAndRuleFlagTakeTheSavedOptionsDates()
        {
            var options = new List<ContinuingDisclosureData>
            {
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.Event, DisclosureSubType = ContinuingDisclosureSubType.Bond_Call },
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.Event, DisclosureSubType = ContinuingDisclosureSubType.Disclosure_Failure },
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.Event, DisclosureSubType = ContinuingDisclosureSubType.OtherEvent, Rule15c212Flag = true },
                new ContinuingDisclosureData { Type = ContinuingDisclosureType.Annual, DisclosureSubType = ContinuingDisclosureSubType.Audited }
            };
            // The one saved option has the Bond_Call subtype and carries a date and other text to
            // copy.
            var saved = new List<ContinuingDisclosureData> { new ContinuingDisclosureData { DisclosureSubType = ContinuingDisclosureSubType.Bond_Call, AsOfDate = D.T("2024-06-12"), OtherText = "x" } };

            // The Event type with the rule flag false keeps Bond_Call and Disclosure_Failure.
            // OtherEvent is removed by its flag, and Audited by its type.
            var matched = ContinuingDisclosureSubmissionBuilder.GetMappedAvailableDisclosureOptionsToExistingOptionsByFilter(options, ContinuingDisclosureType.Event, false, saved);

            // Disclosure_Failure has no saved counterpart and is dropped. The saved values are
            // written onto the original option object, not onto a copy.
            Assert.Same(options[0], matched.Single());
            Assert.Equal(D.T("2024-06-12"), matched[0].AsOfDate);
            Assert.Equal("x", matched[0].OtherText);
        }

        [Fact]
        public void UniqueSecuritiesOfASubmissionComeFromEverySourceOncePerCusipWithTheirParts()
        {
            var submission = new ContinuingDisclosureSubmission();
            // 037833209 is unselected here and is missing from the result, so unselected issue
            // securities are not gathered.
            submission.Issuers.Add(new Issuer { IssueList = { IssueOf(Ss("037833100"), Ss("037833209", false)) } });
            submission.SecurityGroupings.Add(new SecurityGrouping { Issuers = { new Issuer { IssueList = { IssueOf(Ss("594918104")) } } } });
            // The same CUSIP as the issuer's selected 037833100, but unselected and added by the
            // user. The result holds this instance, and 037833100 appears only once.
            var userAdded = Ss("037833100", false);
            submission.UserAddedSubmitterSecurities.Add(userAdded);
            submission.AssociatedIssuers.Add(new Issuer { IssueList = { IssueOf(Ss("111111AA8")) } });

            var unique = new ContinuingDisclosureSubmitterSecurityMapper().GetUniqueSecuritiesFromContinuingDisclosureSubmission(submission);

            Assert.Equal(new[] { "037833100", "111111AA8", "594918104" }, unique.Select(s => s.Security.Cusip9).OrderBy(c => c));
            Assert.Contains(userAdded, unique);
            // The mapper splits the CUSIP9 on the kept security into 037833, 10 and 0.
            Assert.Equal(new[] { "037833", "10", "0" }, new[] { userAdded.Security.Cusip6, userAdded.Security.CusipIssueCode, userAdded.Security.CusipCheckDigit });
        }

        [Fact]
        public void CdFilesAreGroupedByRunsOfSubtypeAndTheGroupsSortedByTypeAndShortText()
        {
            ContinuingDisclosureSubmissionFileDTO File(ContinuingDisclosureType type, ContinuingDisclosureSubType subType, string shortText)
            {
                return new ContinuingDisclosureSubmissionFileDTO { DisclosureType = type, DisclosureData = new ContinuingDisclosureData { DisclosureSubType = subType, DisclosureSubTypeShortText = shortText } };
            }
            // The two Bond_Call files are consecutive, so they form one run, and the Annual files
            // form two single runs.
            var files = new List<ContinuingDisclosureSubmissionFileDTO>
            {
                File(ContinuingDisclosureType.Event, ContinuingDisclosureSubType.Bond_Call, "Bond Call"),
                File(ContinuingDisclosureType.Event, ContinuingDisclosureSubType.Bond_Call, "Bond Call"),
                File(ContinuingDisclosureType.Annual, ContinuingDisclosureSubType.Budget, "Budget"),
                File(ContinuingDisclosureType.Annual, ContinuingDisclosureSubType.Audited, "Audited")
            };

            var groups = new ContinuingDisclosureSubmissionFileDtoMapper().GetCdSubTypeFiles(files);

            // Three groups: the two Annual groups by short text, Audited then Budget, ahead of the
            // Event group, Bond Call.
            Assert.Equal(new[] { "Audited", "Budget", "Bond Call" }, groups.Select(g => g.DisclosureSubTypeShortText));
            Assert.Equal(2, groups[2].CDFileDTOList.Count);
            Assert.Empty(new ContinuingDisclosureSubmissionFileDtoMapper().GetCdSubTypeFiles(null));

            // An unreported-category file first in the list still gives its group a header.
            var unreported = Assert.Single(new ContinuingDisclosureSubmissionFileDtoMapper().GetCdSubTypeFiles(
                new List<ContinuingDisclosureSubmissionFileDTO> { File(ContinuingDisclosureType.Undisclosed, ContinuingDisclosureSubType.CategoryUnreported, "Unreported") }));
            Assert.Equal((ContinuingDisclosureType.Undisclosed, ContinuingDisclosureSubType.CategoryUnreported, "Unreported"),
                (unreported.DisclosureType, unreported.DisclosureSubType, unreported.DisclosureSubTypeShortText));
        }
}
}
