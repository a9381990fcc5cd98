using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Single-CUSIP alert registrations (CusipAlertRegistrationDAO and the simpler EmmaAccountDao alerts).
    public class CusipAlertRegistrationDaoTests
    {
        /// <summary>
        /// 32 characters; GetCurrentCUSIPAlertRegistrations throws ArgumentException for "short".
        /// </summary>
        internal const string User = "0123456789abcdef0123456789abcdef";
        /// <summary>
        /// Shared with the group tests; rows name only some of these columns.
        /// </summary>
        internal const string AlertColumns = "cusip, EMAIL_SENT_DATE, SUBSCRIBE_DATE, ALERT_GROUP_ID, ALERT_GROUP_NAME, TRADE_EVENT_FLAG, PM_DOCUMENT_FLAG, CD_EVENT_FILING_FLAG, CD_FINANCIAL_FILING_FLAG, CD_ABS_FILING_FLAG, CD_BANKLOAN_FILING_FLAG, CD_UNDISCLOSED_EVENT_FLAG, AV_DOCUMENT_FLAG, STATE, ISSUER_NAME, MATURITY_DESC, EVENT_DISCLOSURE_TYPES, FINANCIAL_DISCLOSURE_TYPES, ABS_DISCLOSURE_TYPES";

        [Fact]
        public void CurrentRegistrationsMapFlagsDatesAndGroup()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_alert.sp_get_alerts", Kit.Named(AlertColumns, Kit.R("cusip", "037833100", "SUBSCRIBE_DATE", Kit.D(2023, 4, 5),
                "ALERT_GROUP_ID", "G1", "ALERT_GROUP_NAME", "Mine", "TRADE_EVENT_FLAG", "Y", "PM_DOCUMENT_FLAG", "N", "CD_ABS_FILING_FLAG", "N", "STATE", "NY")));

            var alert = new CusipAlertRegistrationDAO().GetCurrentCUSIPAlertRegistrations(User).Single();

            // An unnamed ISSUER_NAME reads as "", while an unnamed EMAIL_SENT_DATE reads as null.
            // UserAccountId echoes the argument, not a column.
            Assert.Equal(new object[] { "037833100", "G1", "Mine", "NY", "", User }, new object[] { alert.Cusip9, alert.GroupId, alert.GroupName, alert.State, alert.IssuerName, alert.UserAccountId });
            Assert.Equal(Kit.D(2023, 4, 5), alert.SubscribeDate);
            Assert.Null(alert.LastEmailSentDate);
            Assert.True(alert.TradeAlertFlag);
            Assert.False(alert.PMDocAlertFlag);
            // CD_ABS_FILING_FLAG "N" gives a non-null false, unlike the null flag read when the
            // column is not named.
            Assert.False(alert.CDABSDocAlertFlag.Value);
            Assert.Equal(User, db.SentTo("pkg_alert.sp_get_alerts")[0]["p_user_account_id"]);
            // The static list reads the same procedure and returns only the CUSIPs.
            Assert.Equal(new[] { "037833100" }, CusipAlertRegistrationDAO.GetCurrentCUSIP9ListForAlertRegistrations(User));
            Assert.Throws<ArgumentException>(() => new CusipAlertRegistrationDAO().GetCurrentCUSIPAlertRegistrations("short"));
        }

        [Fact]
        public void RegistrationsWithSubtypesSplitTheCategoryLists()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_alert.sp_get_alerts_v2", Kit.Named(AlertColumns, Kit.R("cusip", "037833100", "CD_BANKLOAN_FILING_FLAG", "Y",
                "EVENT_DISCLOSURE_TYPES", "3,14", "ABS_DISCLOSURE_TYPES", "42")));

            var alert = new CusipAlertRegistrationDAO().GetCurrentCUSIPAlertsWithSubtypes(User).Single();

            // Comma lists become int lists, and an unnamed list becomes empty, not null. The CD
            // flags have three states: "Y" true, "N" false, unnamed null.
            Assert.Equal(new[] { 3, 14 }, alert.SubscribedEventSubcategories);
            Assert.Empty(alert.SubscribedFinSubcategories);
            Assert.Equal(new[] { 42 }, alert.SubscribedABSSubcategories);
            Assert.True(alert.CDBLDocAlertFlag.Value);
            Assert.Null(alert.CDABSDocAlertFlag);
        }

        /// <summary>
        /// 0 queues the new row's history; -1 neither throws nor queues. A code of 20001 throws
        /// DAOException.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(-1, false)]
        public void AddingAnAlertSendsTheValidatedCusipAndFlagsAndQueuesHistoryOnlyOnZero(int rc, bool historyQueued)
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_add_cusip_alert").WithOutput("p_db_result", (decimal)rc).WithOutput("p_new_unique_row_id", "ROW1").WithOutput("p_new_group_id", "G9");
            // The eight-character CUSIP goes out in its nine-character form "037833100".
            var alert = new AlertRegistration("03783310") { UserAccountId = User, GroupName = "NONE", TradeAlertFlag = true, ShortDocAlertFlag = true };

            new CusipAlertRegistrationDAO().AddCusipAlert_Transactional(alert);

            var sent = db.SentTo("pkg_alert.sp_add_cusip_alert")[0];
            Assert.Equal("037833100", sent["p_cusip"]);
            Assert.Equal(Configuration.Instance.Properties["SiteDataPrefix", true], sent["p_site_id"]);
            // ShortDocAlertFlag drives p_av_document_flag. An unset PM flag sends "N", but an
            // unset nullable ABS flag sends DBNull.
            Assert.Equal(new object[] { "Y", "N", "Y", DBNull.Value }, new[] { sent["p_trade_event_flag"], sent["p_pm_document_flag"], sent["p_av_document_flag"], sent["p_cd_abs_flag"] });
            // GroupId is taken from p_new_group_id even when the result code is -1.
            Assert.Equal("G9", alert.GroupId);
            Assert.Equal(historyQueued ? new[] { "ROW1" } : new string[0], Kit.HistoryIds());
        }

        [Fact]
        public void AddingFailsOnAnInvalidCusipOrAnErrorCode()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_alert.sp_add_cusip_alert").WithOutput("p_db_result", 20001m);
            var dao = new CusipAlertRegistrationDAO();

            // A bad check digit throws before any procedure is called; a valid CUSIP with code
            // 20001 throws DAOException instead.
            Assert.Throws<Exception>(() => dao.AddCusipAlert_Transactional(new AlertRegistration("037833109") { UserAccountId = User }));
            Assert.Empty(db.Sent);
            Assert.Throws<DAOException>(() => dao.AddCusipAlert_Transactional(new AlertRegistration("037833100") { UserAccountId = User }));
        }

        [Fact]
        public void AddingWithSubtypesJoinsTheCategoriesAndQueuesTheReturnedRow()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_add_cusip_alert_v2", Database.Table("unique_row_id", new object[] { "R7" }))
                .WithOutput("p_db_result", 0m).WithOutput("p_new_group_id", "G2");
            var alert = new AlertRegistration("037833100") { UserAccountId = User, CDBLDocAlertFlag = false };
            alert.SubscribedFinSubcategories.Add(5);
            alert.SubscribedABSSubcategories.AddRange(new[] { 42, 43 });

            new CusipAlertRegistrationDAO().AddCusipAlertWithSubtype_Transactional(alert);

            var sent = db.SentTo("pkg_alert.sp_add_cusip_alert_v2")[0];
            // Financial then ABS subcategories, joined with commas: 5 and 42, 43 give "5,42,43".
            Assert.Equal("5,42,43", sent["p_disclosure_subtype_str"]);
            // An explicit false flag is sent as "N", not DBNull.
            Assert.Equal("N", sent["p_cd_bankloan_flag"]);
            Assert.Equal("G2", alert.GroupId);
            Assert.Equal(new[] { "R7" }, Kit.HistoryIds());
        }

        [Fact]
        public void UpdatingFlagsQueuesTheUpdatedRowAndRejectsAnErrorCode()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            // Answers for one procedure are used in order: the first call gets 0 and row U1, and
            // the last call gets 1 and throws.
            db.Answer("pkg_alert.sp_update_ind_cusip_alert").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "U1");
            db.Answer("pkg_alert.sp_update_ind_cusip_alert").WithOutput("p_db_result", 1m);
            db.Answer("pkg_alert.sp_update_ind_cusip_alert_v2").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "U2");
            var alert = new AlertRegistration("037833100") { UserAccountId = User, CDEventDocAlertFlag = true };
            alert.SubscribedEventSubcategories.Add(4);
            var dao = new CusipAlertRegistrationDAO();

            dao.UpdateIndividualAlertFlags_Transactional(alert);
            dao.UpdateIndividualAlertFlagsSubtype_Transactional(alert);

            Assert.Equal("Y", db.SentTo("pkg_alert.sp_update_ind_cusip_alert")[0]["p_cd_event_flag"]);
            Assert.Equal("4", db.SentTo("pkg_alert.sp_update_ind_cusip_alert_v2")[0]["p_disclosure_subtype_str"]);
            Assert.Equal(new[] { "U1", "U2" }, Kit.HistoryIds());

            Assert.Throws<DAOException>(() => dao.UpdateIndividualAlertFlags_Transactional(alert));
        }

        [Fact]
        public void DeletingBindsTheGroupIdAndQueuesADeleteHistory()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_delete_cusip_alert_v2").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "D1");

            new CusipAlertRegistrationDAO().DeleteCusipAlert_Transactional("037833100", User, "G5");

            Assert.Equal("G5", db.SentTo("pkg_alert.sp_delete_cusip_alert_v2")[0]["p_alert_group_id"]);
            var history = db.SentTo("pkg_site2site.sp_insert_site2site_history").Single();
            // History here has status "Queued"; EmmaAccountDao uses "PENDING".
            Assert.Equal(new object[] { "ALERT", "D1", "Y", "Queued" }, new[] { history["p_table_name"], history["p_unique_row_id"], history["p_physical_delete_flag"], history["p_record_status"] });
        }

        [Fact]
        public void MarkingAlertsSentQueuesEveryReturnedRowThroughOneReusedCommand()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            // Answered once but called per CUSIP, so each call returns S1 and S2, and all four
            // rows are queued.
            db.Answer("pkg_alert.sp_set_alert_sent_date", Database.Table("unique_row_id", new object[] { "S1" }, new object[] { "S2" })).WithOutput("p_db_result", 0m);
            var sentAt = new DateTime(2024, 2, 3, 4, 5, 6);

            new CusipAlertRegistrationDAO().UpdateAlertSent_Transactional(User, new[] { "037833100", "594918104" }, sentAt);

            Assert.Equal(new[] { "037833100", "594918104" }, db.SentTo("pkg_alert.sp_set_alert_sent_date").Select(s => s["p_cusip"]));
            Assert.Equal(new[] { "S1", "S2", "S1", "S2" }, Kit.HistoryIds());
            // History carries the given sent time, not the current time.
            Assert.All(db.SentTo("pkg_site2site.sp_insert_site2site_history"), h => Assert.Equal(sentAt, h["p_update_date_time"]));
        }

        [Fact]
        public void CusipLimitReadsItsOutputsAndTheGroupedCusips()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_alert.sp_get_user_cusip_limit", Database.Table("l_cusip_limit", new object[] { "037833100" }))
                .WithOutput("p_user_cusip_limit", 500m).WithOutput("p_user_cusip_count", 12m).WithOutput("p_user_cusip_limit_reason", "GROUPED DOMAIN").WithOutput("p_db_result", 0m);

            var limit = new CusipAlertRegistrationDAO().GetCusipAlertLimit(User);

            // Decimal outputs read as ints; the grouped CUSIPs come from the result rows.
            Assert.Equal(new object[] { 500, 12, "GROUPED DOMAIN" }, new object[] { limit.CusipLimit, limit.CusipCount, limit.Reason });
            Assert.Equal(new[] { "037833100" }, limit.GroupedCusips);
        }

        [Fact]
        public void AccountAlertsCheckAddAndRemoveWithPendingHistory()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_is_cusip_alert_for_user").WithOutput("p_alert_exists_flag", "Y");
            db.Answer("pkg_alert.sp_add_alert_for_user_with_abs").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "A1");
            // The second add answers a null result code, which throws DAOException.
            db.Answer("pkg_alert.sp_add_alert_for_user_with_abs").WithOutput("p_db_result", null);
            db.Answer("pkg_alert.sp_delete_alert_for_user", Database.Table("unique_row_id", new object[] { "X1" }, new object[] { "X2" }));
            var dao = new EmmaAccountDao();

            Assert.True(dao.CusipAlertExists(User, "037833100"));
            dao.AddCusipAlert_Transactional(User, "037833100", "me", Kit.D(2024, 1, 1));
            dao.RemoveCusipAlert_Transactional(User, "037833100");

            Assert.Equal("me", db.SentTo("pkg_alert.sp_add_alert_for_user_with_abs")[0]["p_update_user"]);
            var history = db.SentTo("pkg_site2site.sp_insert_site2site_history");
            Assert.Equal(new[] { "A1", "X1", "X2" }, Kit.HistoryIds());
            // The add queues a non-delete row; the remove queues each returned row as a physical
            // delete, all as "PENDING".
            Assert.Equal(new object[] { "N", "Y", "Y" }, history.Select(h => h["p_physical_delete_flag"]));
            Assert.All(history, h => Assert.Equal("PENDING", h["p_record_status"]));

            Assert.Throws<DAOException>(() => dao.AddCusipAlert_Transactional(User, "037833100", "me", Kit.D(2024, 1, 1)));
        }
    }
}
