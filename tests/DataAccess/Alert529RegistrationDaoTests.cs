using System;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // 529 plan alerts; recent alert notifications.
    public class Alert529RegistrationDaoTests
    {
        private const string User = CusipAlertRegistrationDaoTests.User;

        [Fact]
        public void PlanAlertsAreAddedDeletedAndListedWithTheirHistory()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            // The row id each write returns becomes the id of its history row: 77 for the add, 78
            // for the delete.
            db.Answer("pkg_alert.sp_add_issue_alert").WithOutput("p_db_result", 0m).WithOutput("p_new_unique_row_id", 77m);
            db.Answer("pkg_alert.sp_delete_issue_alert").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", 78m);
            db.Answer("pkg_alert.sp_get_issue_alerts", Database.Table("issue_id, state, plan_name", new object[] { "P1", "NV", "Nevada Plan" }));
            var dao = new Alert529RegistrationDAO();
            var when = new DateTime(2024, 3, 1, 9, 0, 0);

            dao.Add529PlanAlert_Transactional(new AlertRegistration { UserAccountId = User, IssueId = "P1", SubscribeDate = when }, "me", when);
            dao.Delete529PlanAlert_Transactional(User, "P1", "me", when);
            var listed = dao.Get529PlanAlerts(User).Single();

            var add = db.SentTo("pkg_alert.sp_add_issue_alert")[0];
            Assert.Equal(new object[] { User, "P1", when, "me" }, new[] { add["p_user_account_id"], add["p_issue_id"], add["p_subscribe_date"], add["p_update_user"] });
            Assert.Equal("P1", db.SentTo("pkg_alert.sp_delete_issue_alert")[0]["p_issue_id"]);
            var history = db.SentTo("pkg_site2site.sp_insert_site2site_history");
            Assert.Equal(new[] { "77", "78" }, Kit.HistoryIds());
            // The add is logged as not deleted and the delete as a physical delete.
            Assert.Equal(new object[] { "N", "Y" }, history.Select(h => h["p_physical_delete_flag"]));
            Assert.All(history, h => Assert.Equal(new object[] { "ALERT_529", "Inserted" }, new[] { h["p_table_name"], h["p_record_status"] }));
            // plan_name maps to PlanDesc.
            Assert.Equal(new[] { "P1", "NV", "Nevada Plan" }, new[] { listed.IssueId, listed.State, listed.PlanDesc });
        }

        [Theory]
        [InlineData(null)]
        [InlineData(3)]
        public void APlanAlertWriteWithoutASuccessCodeThrowsAndQueuesNothing(int? rc)
        {
            var db = Database.Instance;
            db.Reset();
            // A missing result and a result of 3 both throw, and no history row is queued for a
            // failed write.
            db.Answer("pkg_alert.sp_add_issue_alert").WithOutput("p_db_result", (decimal?)rc);
            db.Answer("pkg_alert.sp_delete_issue_alert").WithOutput("p_db_result", (decimal?)rc);
            var dao = new Alert529RegistrationDAO();

            Assert.Throws<DAOException>(() => dao.Add529PlanAlert_Transactional(new AlertRegistration { UserAccountId = User, IssueId = "P1" }, "me", DateTime.Now));
            Assert.Throws<DAOException>(() => dao.Delete529PlanAlert_Transactional(User, "P1", "me", DateTime.Now));
            Assert.Empty(db.SentTo("pkg_site2site.sp_insert_site2site_history"));
        }

        [Fact]
        public void RecentAlertsForAUserWithinADateWindow()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_alert.sp_get_rec_alerts_for_user_v2", Database.Table(
                "security_id, submission_type, alert_type, short_intrument_type, LATEST_ALERT_DATE, ISSUE_DESC, ISSUER_NAME, ISSUE_DESC_LEGAL, ISSUER_NAME_LEGAL",
                new object[] { "037833100", "CD", "DOC", "VRDO", Kit.D(2024, 5, 6), "Bonds", "City", null, "City of X" }));

            var alert = new AlertNotificationDAO().GetRecentAlertsForUser(User, Kit.D(2024, 5, 1), Kit.D(2024, 5, 31)).Single();

            // A null ISSUE_DESC_LEGAL comes back as an empty string.
            Assert.Equal(new[] { "037833100", "CD", "DOC", "VRDO", "Bonds", "City", "", "City of X" },
                new[] { alert.SecurityId, alert.SubmissionType, alert.AlertType, alert.ShortInstrumentType, alert.IssueDesc, alert.IssuerName, alert.LegalIssueDesc, alert.LegalIssuerName });
            Assert.Equal(Kit.D(2024, 5, 6), alert.LatestAlertDate);
            var sent = db.SentTo("pkg_alert.sp_get_rec_alerts_for_user_v2")[0];
            // The window bounds go to the procedure unchanged.
            Assert.Equal(new object[] { User, Kit.D(2024, 5, 1), Kit.D(2024, 5, 31) }, new[] { sent["p_user_account_id"], sent["p_early_date"], sent["p_late_date"] });
        }
    }
}
