using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Recent continuing-disclosure and financial-reporting search (RecentCDDAO).
    public class RecentCdDaoTests
    {
        /// <summary>
        /// Financial-report rows lack the disclosure type, document id and user id columns that
        /// continuing-disclosure rows carry.
        /// </summary>
        private const string CdColumns = "continuing_disclosure_type, posting_date_time, document_id, submission_id, transaction_id, issuer_name, disclosure_categories, user_torroto_id, approx_total, cusip6";
        private const string FrColumns = "posting_date_time, submission_id, transaction_id, issuer_name, disclosure_categories, approx_total, cusip6";

        /// <summary>
        /// Every row built here has approx_total 42, which becomes RecordCount.
        /// </summary>
        private static object[] CdRow(string type, string categories)
        {
            return R(type, new DateTime(2024, 3, 5, 10, 30, 0), "D1", "S1", "T1", "City of Ames", categories, "U9", 42m, "030370");
        }

        [Fact]
        public void SearchByDatesAndState_MapsRowsAndSendsTheCriteria()
        {
            var db = Fresh();
            db.Answer("pkg_cd_submission.sp_cd_search_advanced_nm", Database.Table(CdColumns, CdRow("EVENT", "BOND_CALL,DEFEASANCE")))
              .WithOutput("p_db_result", 0m);
            // A form built with 50 sends a row maximum of 51.
            var criteria = new CDSearchCriteriaForm(50) { DisclosureType = "EVENT", State = "NY", PostingDateBeginString = "01/02/2024", SortExpression = "posting_date" };

            var result = new RecentCDDAO().GetCDsByDatesAndCusipOrState(criteria).Single();

            Assert.Equal(ContinuingDisclosureType.Event, result.DisclosureType);
            Assert.Equal(new DateTime(2024, 3, 5, 10, 30, 0), result.PostingDateTime);
            Assert.Equal(new[] { "D1", "S1", "T1", "City of Ames", "U9", "030370", "CD" },
                new[] { result.DocumentId, result.SubmissionId, result.TransactionId, result.IssuerName, result.UserTorrotoId, result.Cusip6, result.SecondaryMarketType });
            // The comma-separated categories are split into sub-type codes.
            Assert.Equal(new[] { "BOND_CALL", "DEFEASANCE" }, result.DisclosureSubTypeCodes);
            Assert.Equal(42, result.RecordCount);
            Assert.False(result.ConfirmationFlag);
            var sent = Sent("pkg_cd_submission.sp_cd_search_advanced_nm");
            Assert.Equal("EVENT", sent["p_disclosure_type"]);
            Assert.Equal("NY", sent["p_state"]);
            Assert.Equal(new DateTime(2024, 1, 2), sent["p_posting_from_date"]);
            // With only a begin posting date given, both posting bounds are sent as that date.
            Assert.Equal(new DateTime(2024, 1, 2), sent["p_posting_to_date"]);
            Assert.Equal(51, sent["p_row_max"]);
        }

        [Theory]
        [InlineData(-20000, true)]
        [InlineData(-1, false)]
        public void SearchByDatesAndState_FailsOnANonZeroResult(int rc, bool asNoCriteriaMessage)
        {
            var db = Fresh();
            db.Answer("pkg_cd_submission.sp_cd_search_advanced_nm", Database.Table(CdColumns, CdRow("EVENT", "X")))
              .WithOutput("p_db_result", (decimal)rc);

            var ex = Record.Exception(() => new RecentCDDAO().GetCDsByDatesAndCusipOrState(new CDSearchCriteriaForm()));

            Assert.Equal(asNoCriteriaMessage, ex is DAOException);
            Assert.Contains(asNoCriteriaMessage ? "at least one search criteria" : "query error: -1", ex.Message);
        }

        [Fact]
        public void DisclosureFlow_MapsCdAndFrRowsEachItsWay_AndReadsUpdatedFlagUnderCdAudit()
        {
            var db = Fresh();
            // Rows carry their submission type first and updated_flag last. A CD row splits its
            // categories into codes and leaves DisclosureSubTypes empty. An FR row keeps the whole
            // category text, comma included, as one sub-type and has null codes.
            var table = Database.Table("submission_type, " + CdColumns + ", updated_flag",
                R("CD", "EVENT", new DateTime(2024, 3, 5), "D1", "S1", "T1", "Ames", "A,B", "U9", 2m, "030370", "Y"),
                R("FR", null, new DateTime(2024, 3, 6), null, "S2", "T2", "Boone", "Audited, annual", null, 2m, "099999", null));
            db.Answer("pkg_cd_submission.sp_get_disclosure_flow_nm_v2", table);

            // With the CDAudit feature on, an updated_flag of "Y" marks the row as modified.
            var result = new RecentCDDAO(new FeaturesOn("CDAudit")).GetDisclosuresByDateRange(new DateTime(2024, 3, 1), null);

            Assert.Equal(new[] { "A", "B" }, result[0].DisclosureSubTypeCodes);
            Assert.Empty(result[0].DisclosureSubTypes);
            Assert.True(result[0].IsModified);
            Assert.Equal("FR", result[1].SecondaryMarketType);
            Assert.Equal(new[] { "Audited, annual" }, result[1].DisclosureSubTypes);
            Assert.Null(result[1].DisclosureSubTypeCodes);
            Assert.Equal(new DateTime(2024, 3, 1), Sent("pkg_cd_submission.sp_get_disclosure_flow_nm_v2")["p_posting_from_date"]);
        }

        [Fact]
        public void DisclosureFlow_RejectsAnUnknownSubmissionType()
        {
            var db = Fresh();
            // Any submission type other than CD or FR makes the whole read fail.
            db.Answer("pkg_cd_submission.sp_get_disclosure_flow_nm_v2", Database.Table("submission_type", R("PM")));

            Assert.Throws<DAOException>(() => new RecentCDDAO().GetDisclosuresByDateRange(null, null));
        }

        [Theory]
        [InlineData(true, "pkg_cd_submission.sp_cd_search_issuer_v4", "pkg_financial_report.sp_fnclrpt_search_issuer_v3")]
        [InlineData(false, "pkg_cd_submission.sp_cd_search_issuer_v3", "pkg_financial_report.sp_fnclrpt_search_issuer_v2")]
        public void IssuerSearches_CallTheProcedureVersionTheDropCusip6SeqSwitchPicks(bool dropCusip6Seq, string cdProcedure, string frProcedure)
        {
            var db = Fresh();
            db.Answer(cdProcedure, Database.Table(CdColumns, CdRow("FINANCIAL", "ANNUAL")));
            db.Answer(frProcedure, Database.Table(FrColumns, R(new DateTime(2024, 3, 6), "S2", "T2", "Boone", "Budget", 7m, "099999")));
            // Turning on DropCusip6Seq moves both searches to the next procedure version: v4 and
            // v3 instead of v3 and v2.
            var dao = new RecentCDDAO(dropCusip6Seq ? new FeaturesOn("DropCusip6Seq") : new FeaturesOn());
            var criteria = new CDSearchCriteriaForm { IssuerName = "water authority", CUSIP = "030370", IssueDescription = "bonds" };

            var cd = dao.GetCDsByIssuerNameOrIssueDescription(criteria).Single();
            var fr = dao.GetFRSByIssuerName(criteria).Single();

            Assert.Equal(ContinuingDisclosureType.Annual, cd.DisclosureType);
            Assert.Equal(new[] { "Budget" }, fr.DisclosureSubTypes);
            Assert.Equal(7, fr.RecordCount);
            var sentCd = Sent(cdProcedure);
            // The CD search gets the issuer words upper-cased and joined by "|", and the
            // description upper-cased. The FR search gets the issuer text as typed.
            Assert.Equal("WATER|AUTHORITY", sentCd["p_issuer_name"]);
            Assert.Equal("BONDS", sentCd["p_issue_desc"]);
            Assert.Equal("030370", sentCd["p_cusip6"]);
            Assert.Equal("water authority", Sent(frProcedure)["p_issuer_text"]);
        }

        [Fact]
        public void SearchesByDatesOnly_FinancialReportsFilterOnTheUpdateDateFromThePostingDates()
        {
            var db = Fresh();
            db.Answer("pkg_cd_submission.sp_cd_search_dates_nm", Database.Table(CdColumns, CdRow("ABS", "ANNUAL_ABS")));
            db.Answer("pkg_financial_report.sp_fnclrpt_search", Database.Table(FrColumns, R(new DateTime(2024, 3, 6), "S2", "T2", "Boone", "Budget", 1m, "099999")));
            var criteria = new CDSearchCriteriaForm { PostingDateEndString = "03/31/2024", PeriodDateBeginString = "01/01/2023", DisclosureCategory = "BUDGET" };
            var dao = new RecentCDDAO();

            var cd = dao.GetCDSByDatesOnly(criteria).Single();
            var fr = dao.GetFRSByDatesOnly(criteria).Single();

            Assert.Equal(ContinuingDisclosureType.ABS, cd.DisclosureType);
            Assert.Equal("S2/FR", fr.SubmissionId + "/" + fr.SecondaryMarketType);
            var sentCd = Sent("pkg_cd_submission.sp_cd_search_dates_nm");
            // With only a period begin date given, both period bounds are sent as 01/01/2023.
            Assert.Equal(new object[] { new DateTime(2023, 1, 1), new DateTime(2023, 1, 1), new DateTime(2024, 3, 31) },
                new[] { sentCd["p_from_date"], sentCd["p_to_date"], sentCd["p_posting_from_date"] });
            var sent = Sent("pkg_financial_report.sp_fnclrpt_search");
            // The financial-report search sends the posting end date as its update-from date.
            Assert.Equal(new DateTime(2024, 3, 31), sent["p_update_from_date"]);
            Assert.Equal("BUDGET", sent["p_fnclrpt_category"]);
        }
    }
}
