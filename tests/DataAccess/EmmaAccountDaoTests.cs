using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.EmmaAccount;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // MyEmma account data on the DAO side: saved searches, exports and the user profile.
    public class EmmaAccountDaoTests
    {
        private const string User = CusipAlertRegistrationDaoTests.User;

        [Theory]
        [InlineData(true, false, 0, 0)]
        [InlineData(false, false, 10, 2)]
        [InlineData(true, true, 10, 1)]
        [InlineData(false, false, 9, 1)]
        public void SavingASearchHonoursOverwriteAndTheMaximum(bool exists, bool overwrite, int count, int expected)
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_myemma.sp_get_saved_search_detail", exists ? Database.Table("saved_search_text", new object[] { "old" }) : Database.Table("saved_search_text"));
            db.Answer("pkg_myemma.sp_get_saved_search_count").WithOutput("p_count", (decimal)count);
            db.Answer("pkg_myemma.sp_delete_saved_search").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "OLD");
            db.Answer("pkg_myemma.sp_insert_saved_search").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "NEW");
            // Nonzero milliseconds make the one-millisecond offset checked below exact.
            var at = new DateTime(2024, 6, 1, 12, 0, 0, 500);
            var search = new SavedSearch { AccountId = User, SearchName = "Mine", Criteria = "state=NY", UpdateUser = "me", UpdateDate = at };

            Assert.Equal(expected, new EmmaAccountDao().InsertSavedSearch_Transactional(search, overwrite, 10));

            Assert.Equal(expected == 1 ? 1 : 0, db.SentTo("pkg_myemma.sp_insert_saved_search").Count);
            var deletes = db.SentTo("pkg_myemma.sp_delete_saved_search");
            Assert.Equal(exists && overwrite ? 1 : 0, deletes.Count);
            if (expected == 1)
            {
                Assert.Equal("state=NY", db.SentTo("pkg_myemma.sp_insert_saved_search")[0]["p_saved_search_text"]);
                // History records the delete's row id before the insert's.
                Assert.Equal(exists ? new[] { "OLD", "NEW" } : new[] { "NEW" }, Kit.HistoryIds());
            }
            if (deletes.Count == 1)
            {
                Assert.Equal(at.AddMilliseconds(-1), deletes[0]["p_delete_date_time"]);
            }
        }

        [Fact]
        public void SavedSearchesAreReadListedAndDeleted()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_myemma.sp_get_saved_search_detail", Database.Table("saved_search_text", new object[] { "a=1" }, new object[] { "b=2" }));
            db.Answer("pkg_myemma.sp_get_saved_search_list", Database.Table("saved_search_name", new object[] { "One" }, new object[] { "Two" }));
            db.Answer("pkg_myemma.sp_delete_saved_search").WithOutput("p_db_result", 0m).WithOutput("p_unique_row_id", "D1");
            var dao = new EmmaAccountDao();

            Assert.Equal("a=1", dao.GetSavedSearch(User, "One"));
            Assert.Equal(new[] { "One", "Two" }, dao.GetSavedSearchList(User));
            dao.DeleteSavedSearch_Transactional(User, "One", "me", Kit.D(2024, 1, 2));

            Assert.Equal("One", db.SentTo("pkg_myemma.sp_delete_saved_search")[0]["p_saved_search_name"]);
            Assert.Equal(new[] { "D1" }, Kit.HistoryIds());
        }

        [Fact]
        public void AnExportWritesTheSearchTheExportAndItsCusipsInBatchesOf100()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_myemma.sp_insert_search_export").WithOutput("p_db_result", 0m).WithOutput("p_search_unique_row_id", "S").WithOutput("p_export_unique_row_id", "E");
            db.Answer("pkg_myemma.sp_ins_search_export_cusips", Database.Table("UNIQUE_ROW_ID", new object[] { "C" }));
            // The 250 CUSIPs go out pipe-joined in batches of 100, 100 and 50. Each batch adds one
            // history id after the search and the export ids.
            var export = new SearchExport { AccountId = User, SearchName = "x", RowCount = 250, UpdateUser = "me", UniqueCusips = Enumerable.Range(0, 250).Select(i => "C" + i).ToList() };

            Assert.Equal(1, new EmmaAccountDao().InsertSavedSearchExport_Transactional(export));

            var batches = db.SentTo("pkg_myemma.sp_ins_search_export_cusips");
            Assert.Equal(new[] { 100, 100, 50 }, batches.Select(b => ((string)b["p_cusip_list"]).Split('|').Length));
            Assert.All(batches, b => Assert.Equal("E", b["p_unique_export_id"]));
            Assert.Equal(new[] { "S", "E", "C", "C", "C" }, Kit.HistoryIds());
            Assert.Equal(new object[] { "SAVED_SEARCH", "SAVED_SEARCH_EXPORT", "SAVED_SEARCH_EXPORT_CUSIP" },
                db.SentTo("pkg_site2site.sp_insert_site2site_history").Select(h => h["p_table_name"]).Distinct());

            // With 251 CUSIPs, one of them a repeat of "C1", and RowCount still 250, the export
            // throws FormatException.
            export.UniqueCusips.Add("C1");
            Assert.Throws<FormatException>(() => new EmmaAccountDao().InsertSavedSearchExport_Transactional(export));
        }

        [Fact]
        public void PreviouslyExportedCusipsForAMonth()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_myemma.sp_get_exported_cusips", Database.Table("cusip9", new object[] { "037833100" }));

            Assert.Equal(new[] { "037833100" }, new EmmaAccountDao().GetPreviouslyExportedUniqueCusipList(User, Kit.D(2024, 6, 1)));
            Assert.Equal(Kit.D(2024, 6, 1), db.SentTo("pkg_myemma.sp_get_exported_cusips")[0]["p_export_month"]);
        }

        [Fact]
        public void TheProfileIsMergedDeletedAndCheckedAgainstLimits()
        {
            var db = Database.Instance;
            db.Reset();
            Kit.HistoryAnswered();
            db.Answer("pkg_myemma.sp_merge_alert_user_profile").WithOutput("p_unique_row_id", "P1");
            db.Answer("pkg_myemma.sp_delete_alert_user_profile").WithOutput("p_unique_row_id", "P2");
            db.Answer("pkg_myemma.sp_get_email_domain_details").WithOutput("p_grouped_domain_ind", "Y");
            db.Answer("pkg_myemma.sp_check_new_alert_cusip_limit").WithOutput("p_lower_limit_ind", "N");
            var dao = new EmmaAccountDao();

            dao.UpdateUserProfile(User, "a@b.org", "INVESTOR");
            dao.DeleteUserProfile(User);

            var merge = db.SentTo("pkg_myemma.sp_merge_alert_user_profile")[0];
            Assert.Equal(new object[] { "a@b.org", "INVESTOR" }, new[] { merge["p_email_address"], merge["p_user_account_role"] });
            Assert.Equal(new[] { "P1", "P2" }, Kit.HistoryIds());
            // The merge is logged with physical delete "N" and the profile delete with "Y".
            Assert.Equal(new object[] { "N", "Y" }, db.SentTo("pkg_site2site.sp_insert_site2site_history").Select(h => h["p_physical_delete_flag"]));
            // Both checks read an output flag: "Y" from the domain details gives true, and "N" for
            // the lower limit gives false.
            Assert.True(dao.IsDomainGrouped("a@b.org"));
            Assert.False(dao.IsMoveToLowerLimit("c@d.org", "INVESTOR", User));
            Assert.Equal("c@d.org", db.SentTo("pkg_myemma.sp_check_new_alert_cusip_limit")[0]["p_new_email_address"]);
        }
    }
}
