using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model.G37;
using Xunit;
using static NorroRen.Tests.DataAccess.Kit;

namespace NorroRen.Tests.DataAccess
{
    // Rule G-37 search (G37SearchDAO, pkg_g37).
    public class G37SearchDaoTests
    {
        /// <summary>
        /// Search and GetLatestSubmissions read these Pascal-case names. The dealer searches read
        /// the snake-case set below for the same fields.
        /// </summary>
        private const string PascalColumns = "DocumentID, MSRBID, ReceivedDate, ReportYear, ReportQuarter, FormType, TransactionID, SubmissionID, File_Id, File_Path, File_Name";
        private const string SnakeColumns = "document_id, principal_torroto_id, received_date, report_period_year, report_period_qtr, form_type, transaction_id, submission_id, file_id, file_path, file_name";

        /// <summary>
        /// Dealer ids are lower case so the tests can see which procedures upper-case them. The
        /// period runs from quarter 1 of 2020 to quarter 4 of 2023.
        /// </summary>
        private static AdvancedG37SearchModel Model()
        {
            return new AdvancedG37SearchModel
            {
                SelectedDealerTorrotoId = "a123", EnteredDealerTorrotoId = "b456", FormType1 = "G-37", FormType2 = "G-37x",
                ReportingPeriodStart = new G37SearchModel.ReportingPeriod("1", "2020"), ReportingPeriodEnd = new G37SearchModel.ReportingPeriod("4", "2023"),
                ReceivedStart = new DateTime(2020, 1, 1), IgnoreSubmissionPeriodCriteria = 1
            };
        }

        [Fact]
        public void Search_SendsTheCriteriaUpperCased_AndMapsThePascalCaseColumns()
        {
            var db = Fresh();
            // Row 2 gives year and quarter as strings and leaves the received date null; both
            // forms must map.
            db.Answer("pkg_g37.sp_get_g37_submissions_adv_nm", Database.Table(PascalColumns,
                R("D1", "A123", new DateTime(2023, 2, 1), 2022m, 4m, "G-37", "T1", "S1", "F1", "/p", "g37.pdf"),
                R("D2", "A123", null, "2023", "1", "G-37x", "T2", "S2", "F2", "/p", "g37x.pdf")));

            var results = new G37SearchDAO().Search(Model());

            var r = results[0];
            Assert.Equal(new object[] { "D1", "A123", new DateTime(2023, 2, 1), 2022, 4, "G-37", "T1", "S1", "F1", "/p", "g37.pdf" },
                new object[] { r.DocumentId, r.MSRBID, r.DateReceived, r.Year, r.Quarter, r.FormType, r.TransactionID, r.SubmissionID, r.FileID, r.FilePath, r.FileName });
            Assert.Null(results[1].DateReceived);
            Assert.Equal(2023, results[1].Year);
            var sent = Sent("pkg_g37.sp_get_g37_submissions_adv_nm");
            // Ids are upper-cased (a123 becomes A123). Quarters are sent as year times ten plus
            // quarter, so 2020 Q1 is 20201 and 2023 Q4 is 20234. The unset received end date goes
            // out as DBNull.Value.
            Assert.Equal(new object[] { "A123", "B456", "G-37", "G-37x", 20201, 20234, new DateTime(2020, 1, 1), DBNull.Value, 1 },
                new[] { sent["p_dealer"], sent["p_torroto_id"], sent["p_form_type1"], sent["p_form_type2"], sent["p_qtr_from"], sent["p_qtr_to"], sent["p_rcv_date_start"], sent["p_rcv_date_end"], sent["p_isG37x"] });
        }

        [Fact]
        public void LatestSubmissions_SendTheRecordCount()
        {
            var db = Fresh();
            db.Answer("pkg_g37.sp_get_g37_default_subms_nm", Database.Table(PascalColumns, R("D1", "A1", null, 2024m, 1m, "G-37", null, null, null, null, null)));

            var result = new G37SearchDAO().GetLatestSubmissions(25).Single();

            Assert.Equal("D1/2024/1", result.DocumentId + "/" + result.Year + "/" + result.Quarter);
            // The requested count is passed through unchanged as p_record_count.
            Assert.Equal(25, Sent("pkg_g37.sp_get_g37_default_subms_nm")["p_record_count"]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DealerSearches_MapTheSnakeCaseColumns(bool byIds)
        {
            var db = Fresh();
            var procedure = byIds ? "pkg_g37.sp_g37_search_nm" : "pkg_g37.sp_g37_search_by_alias_nm";
            db.Answer(procedure, Database.Table(SnakeColumns, R("D1", "A123", new DateTime(2023, 2, 1), 2022m, 4m, "G-37", "T1", "S1", "F1", "/p", "g37.pdf")));
            var model = Model();

            var r = (byIds ? new G37SearchDAO().DealerSearchWithTorrotoIds(model, new List<string> { "A123", "A124" }) : new G37SearchDAO().DealerSearchWithAlias(model)).Single();

            Assert.Equal(new object[] { "D1", "A123", new DateTime(2023, 2, 1), 2022, 4, "G-37", "T1", "S1", "F1", "/p", "g37.pdf" },
                new object[] { r.DocumentId, r.MSRBID, r.DateReceived, r.Year, r.Quarter, r.FormType, r.TransactionID, r.SubmissionID, r.FileID, r.FilePath, r.FileName });
            var sent = Sent(procedure);
            // These procedures spell the flag p_is_g37x, not p_isG37x as Search does.
            Assert.Equal(new object[] { 20201, 20234, 1 }, new[] { sent["p_qtr_from"], sent["p_qtr_to"], sent["p_is_g37x"] });
            // Ids are joined with a pipe into p_torroto_ids. The alias search sends the dealer
            // text and id as entered, without the upper-casing that Search applies.
            if (byIds)
                Assert.Equal("A123|A124", sent["p_torroto_ids"]);
            else
                Assert.Equal("a123/b456", sent["p_dealer_text"] + "/" + sent["p_torroto_id"]);
        }

        [Fact]
        public void DealerAliasesAndIdsWithSubmissions()
        {
            var db = Fresh();
            db.Answer("pkg_g37.sp_iter_search_dealer_alias", Database.Table("torroto_id, alias_name", R("A1", "First Bank"), R("A2", null)));
            db.Answer("pkg_g37.sp_get_torroto_ids_with_g37_subm", Database.Table("principal_torroto_id", R("A1")));
            var dao = new G37SearchDAO();

            var aliases = dao.IterativeDealerAliasSearch("fir");
            var ids = dao.GetTorrotoIdsThatHaveG37Submissions(new List<string> { "A1", "A2" });

            Assert.Equal(new[] { "A1/First Bank", "A2/" }, aliases.Select(a => a.TorrotoId + "/" + a.AliasName));
            Assert.Equal(new[] { "A1" }, ids);
            Assert.Equal("fir", Sent("pkg_g37.sp_iter_search_dealer_alias")["p_name"]);
            // Ids go out pipe-joined in a single parameter.
            Assert.Equal("A1|A2", Sent("pkg_g37.sp_get_torroto_ids_with_g37_subm")["p_torroto_ids"]);
        }
    }
}
