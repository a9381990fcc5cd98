using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // User feedback.
    public class UserFeedBackDaoTests
    {
        [Fact]
        public void FeedbackIsSavedWithTheSitePrefixAndQueuedForReplication()
        {
            var db = Database.Instance;
            db.Reset();
            // SaveFeedBack also writes a site-to-site history row, so that procedure needs an
            // answer as well.
            Kit.HistoryAnswered();
            // The history row must carry this new row id (FB1), so the insert has to run before
            // the history call.
            db.Answer("pkg_utility.sp_add_user_feedback").WithOutput("p_new_unique_row_id", "FB1");
            var feedback = new UserFeedBack { FeedBackDate = Kit.D(2024, 7, 1), SitePage = "/home", FirstName = "Ann", EmailAddress = "ann@x.org", Subject = "Data", Message = "Hi", Role = "INV", MayContactFlag = true };

            new UserFeedBackDAO().SaveFeedBack(feedback);

            var sent = db.SentTo("pkg_utility.sp_add_user_feedback").Single();
            // The site id comes from the SiteDataPrefix property, MayContactFlag true is sent as
            // "Y", and the update user is "EMMA".
            Assert.Equal(new object[] { Configuration.Instance.Properties["SiteDataPrefix", true], "/home", "Ann", "ann@x.org", "Data", "Hi", "INV", "Y", "EMMA" },
                new[] { sent["p_site_id"], sent["p_site_page"], sent["p_first_name"], sent["p_email_address"], sent["p_subject"], sent["p_message"], sent["p_feedback_role"], sent["p_contact_ok_flag"], sent["p_update_user"] });
            Assert.Equal(Kit.D(2024, 7, 1), sent["p_feedback_date"]);
            var history = db.SentTo("pkg_site2site.sp_insert_site2site_history").Single();
            // "N" marks the replicated change as not being a physical delete.
            Assert.Equal(new object[] { "FEEDBACK", "FB1", "N" }, new[] { history["p_table_name"], history["p_unique_row_id"], history["p_physical_delete_flag"] });
        }
    }
}
