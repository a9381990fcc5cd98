using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // CUSIP alert groups (managed CUSIP lists).
    public class CusipAlertGroupRegistrationDaoTests
    {
        /// <summary>
        /// The 32-character user id; GetCurrentCUSIPAlertRegistrations rejects a shorter one with
        /// ArgumentException.
        /// </summary>
        private const string User = CusipAlertRegistrationDaoTests.User;

        /// <summary>
        /// A row as sp_get_alerts returns it; trade is the raw "Y"/"N" flag.
        /// </summary>
        private static object[] OldAlert(string cusip, string groupId, string trade = "N")
        {
            return Kit.R("cusip", cusip, "ALERT_GROUP_ID", groupId, "ALERT_GROUP_NAME", "Mine", "TRADE_EVENT_FLAG", trade);
        }

        private static AlertRegistration NewAlert(string cusip, bool trade = false)
        {
            return new AlertRegistration(cusip) { UserAccountId = User, GroupId = "G1", GroupName = "Mine", TradeAlertFlag = trade };
        }

        [Fact]
        public void SavingAGroupDeletesRemovedUpdatesChangedAndAddsNewCusips()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            // Current state: two CUSIPs in G1 and one in G2. The save compares against G1 only, so
            // 38259P508, held in G2, counts as new to G1.
            db.Answer("pkg_alert.sp_get_alerts", Kit.Named(CusipAlertRegistrationDaoTests.AlertColumns,
                OldAlert("037833100", "G1"), OldAlert("594918104", "G1"), OldAlert("38259P508", "G2")));
            db.Answer("pkg_alert.sp_delete_cusip_alert_v2").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "DEL");
            db.Answer("pkg_alert.sp_update_group_cusip_alert", Database.Table("unique_row_id", new object[] { "UPD" })).WithOutput("p_db_result", 0);
            db.Answer("pkg_alert.sp_add_cusip_alert").WithOutput("p_db_result", 0).WithOutput("p_new_unique_row_id", "ADD");
            var changed = NewAlert("037833100", trade: true);
            var added = NewAlert("38259P508");

            // 594918104, dropped from G1, is deleted; 037833100, with its trade flag turned on, is
            // updated; 38259P508 is added. The history ids show that order: deletes, then updates,
            // then adds.
            Assert.True(new CusipAlertGroupRegistrationDAO().SaveAlertsGroup(new List<AlertRegistration> { changed, added }, "G1", "Mine", User));

            Assert.Equal("594918104", db.SentTo("pkg_alert.sp_delete_cusip_alert_v2").Single()["p_cusip"]);
            var update = db.SentTo("pkg_alert.sp_update_group_cusip_alert").Single();
            Assert.Equal(new object[] { "G1", "Y" }, new[] { update["p_alert_group_id"], update["p_trade_event_flag"] });
            var add = db.SentTo("pkg_alert.sp_add_cusip_alert").Single();
            Assert.Equal("38259P508", add["p_cusip"]);
            // The subscribe date is set on the registration with milliseconds cut to zero, and
            // that same value is bound.
            Assert.Equal(0, added.SubscribeDate.Value.Millisecond);
            Assert.Equal(added.SubscribeDate, add["p_subscribe_date"]);
            Assert.Equal(new[] { "DEL", "UPD", "ADD" }, Kit.HistoryIds());
        }

        [Fact]
        public void SavingAnUnchangedGroupWritesNothing()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_alert.sp_get_alerts", Kit.Named(CusipAlertRegistrationDaoTests.AlertColumns, OldAlert("037833100", "G1", "Y")));

            // Returns false and sends nothing after the read when no CUSIP changed.
            Assert.False(new CusipAlertGroupRegistrationDAO().SaveAlertsGroup(new List<AlertRegistration> { NewAlert("037833100", trade: true) }, "G1", "Mine", User));
            Assert.Single(db.Sent);
        }

        [Fact]
        public void ANewGroupsLaterCusipsJoinTheGroupIdTheFirstCreated()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_add_cusip_alert").WithOutput("p_db_result", 0).WithOutput("p_new_unique_row_id", "N1").WithOutput("p_new_group_id", "NEWG");
            var first = NewAlert("037833100");
            var second = NewAlert("594918104");
            first.GroupId = second.GroupId = null;

            new CusipAlertGroupRegistrationDAO().RegisterGroupCusipsAlert_Transactional(new List<AlertRegistration> { first, second }, "EA");

            // The first add goes out without a group id, and the procedure creates "NEWG". Every
            // later add and the registrations carry that id.
            Assert.Equal(new object[] { null, "NEWG" }, db.SentTo("pkg_alert.sp_add_cusip_alert").Select(s => s["p_alert_group_id"] as string));
            Assert.Equal("NEWG", second.GroupId);
        }

        /// <summary>
        /// Without a reason, the count is the user's current CUSIPs plus new ones: 2 + 1 = 3,
        /// within a limit of 3 but over 2. Under "GROUPED DOMAIN" it is the grouped list plus new
        /// CUSIPs outside it: 594918104 is already grouped, so 1 is within 1. p_user_cusip_count is
        /// answered 0, so the outcome does not come from it.
        /// </summary>
        [Theory]
        [InlineData("", 3, "594918104", "594918104", true)]
        [InlineData("", 2, "594918104", "594918104", false)]
        [InlineData("", -1, "594918104", "594918104", true)]   // -1: the limit is not enforced
        [InlineData("GROUPED DOMAIN", 1, "594918104", "594918104", true)]
        // The kept 037833100 is in the domain's group but not added, so it lowers nothing: 2 grouped + 2 added > 3.
        [InlineData("GROUPED DOMAIN", 3, "037833100,38259P508", "594918104,023135106", false)]
        public void SavingWithSubtypesHonoursTheCusipLimit(string reason, int limit, string grouped, string adding, bool within)
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_get_alerts_v2", Kit.Named(CusipAlertRegistrationDaoTests.AlertColumns, OldAlert("037833100", "G1"), OldAlert("38259P508", "G2")));
            db.Answer("pkg_alert.sp_get_user_cusip_limit", Database.Table("l_cusip_limit", grouped.Split(',').Select(c => new object[] { c }).ToArray()))
                .WithOutput("p_user_cusip_limit", (decimal)limit).WithOutput("p_user_cusip_count", 0m).WithOutput("p_user_cusip_limit_reason", reason).WithOutput("p_db_result", 0m);
            db.Answer("pkg_alert.sp_add_cusip_alert_v2", Database.Table("unique_row_id", new object[] { "V1" })).WithOutput("p_db_result", 0);
            var added = adding.Split(',').Select(c => NewAlert(c)).ToList();
            added[0].SubscribedEventSubcategories.Add(3);

            var result = new CusipAlertGroupRegistrationDAO().SaveAlertGroupWithSubtypes(added.Prepend(NewAlert("037833100")).ToList(), "G1", "Mine", User);

            Assert.Equal(within, result);
            // Over the limit nothing is added; within it, the new CUSIPs go in one add call.
            Assert.Equal(within ? 1 : 0, db.SentTo("pkg_alert.sp_add_cusip_alert_v2").Count);
        }

        [Fact]
        public void AddingWithSubtypesSendsCommaBatchesOf300AndCarriesTheNewGroupId()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_add_cusip_alert_v2", Database.Table("unique_row_id", new object[] { "B" })).WithOutput("p_db_result", 0).WithOutput("p_new_group_id", "NG");
            var alerts = Enumerable.Range(0, 301)
                .Select(i => new AlertRegistration(new NorroRen.BusinessModel.Validation.CusipValidator("0378" + i.ToString("D4")).GetValidCusip()) { UserAccountId = User })
                .ToList();
            alerts[0].SubscribedFinSubcategories.Add(8);

            new CusipAlertGroupRegistrationDAO().AddGroupCusipAlertWithSubtypes_Transactional(alerts, "EA");

            var batches = db.SentTo("pkg_alert.sp_add_cusip_alert_v2");
            // 301 CUSIPs go out as comma-joined batches of 300 and 1. The first batch sends DBNull
            // for the group, and the second carries "NG" returned by the first. The first batch's
            // subtype string holds 8 from alerts[0].
            Assert.Equal(new[] { 300, 1 }, batches.Select(b => ((string)b["p_cusip"]).Split(',').Length));
            Assert.Equal(new object[] { DBNull.Value, "NG" }, batches.Select(b => b["p_alert_group_id"]));
            Assert.Equal("8", batches[0]["p_disclosure_subtype_str"]);
            // Each batch queues history for the row it returns, hence "B" twice.
            Assert.Equal(new[] { "B", "B" }, Kit.HistoryIds());

            // One CUSIP with a bad check digit makes the whole call throw.
            alerts[5].Cusip9 = "03783310X";
            Assert.Throws<Exception>(() => new CusipAlertGroupRegistrationDAO().AddGroupCusipAlertWithSubtypes_Transactional(alerts, "EA"));
        }

        [Fact]
        public void DeletingAGroupQueuesADeleteForEveryRemovedRow()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_alert.sp_delete_alert_group_v2", Database.Table("unique_row_id", new object[] { "R1" }, new object[] { "R2" })).WithOutput("p_db_result", 0);

            new CusipAlertGroupRegistrationDAO().DeleteGroupTransactional(User, "G1", Kit.D(2024, 1, 1), "EMMA");

            Assert.Equal("G1", db.SentTo("pkg_alert.sp_delete_alert_group_v2")[0]["p_alert_group_id"]);
            Assert.Equal(new[] { "R1", "R2" }, Kit.HistoryIds());
            // Every returned row id is queued as a physical delete.
            Assert.All(db.SentTo("pkg_site2site.sp_insert_site2site_history"), h => Assert.Equal("Y", h["p_physical_delete_flag"]));
        }
    }
}
