using System;
using System.Collections.Generic;
using System.Linq;
using Emma.Config;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.BusinessModel.Model;
using Xunit;

namespace NorroRen.Tests.DataAccess
{
    // Lookup and reference lists.
    public class LookupListDaoTests
    {
        /// <summary>
        /// "Other" arrives first but must come last. Airport and Water are in both received and
        /// alphabetical order here, so this test does not show which order the rest keep.
        /// </summary>
        [Fact]
        public void PurposeCategoriesMoveOtherToTheEnd()
        {
            var db = Database.Instance;
            db.Reset();
            db.Answer("pkg_load_data.sp_get_purpose_categories", Database.Table("category", new object[] { "Other" }, new object[] { "Airport" }, new object[] { "Water" }));

            Assert.Equal(new[] { "Airport", "Water", "Other" }, PurposeClassDAO.GetPurposeClassList());
            // The cursor parameter of this procedure must be named p_data.
            Assert.Equal("p_data", db.SentTo("pkg_load_data.sp_get_purpose_categories")[0].Parameters[0].Name);
        }

        [Fact]
        public void FeedbackSubjectsRolesAndDeactivateReasons()
        {
            var db = Database.Instance;
            db.Reset();
            // A null subject is not dropped; it comes back as an empty string.
            db.Answer("pkg_load_data.sp_get_feedback_subject", Database.Table("subject", new object[] { "Data" }, new object[] { null }));
            // A null tooltip_text must map to an empty RoleSummary, not null.
            db.Answer("pkg_avt_read.sp_get_avt_feedback_role", Database.Table("feedback_role_code, feedback_role, tooltip_text", new object[] { "INV", "Investor", null }));
            db.Answer("pkg_myemma.sp_get_deactivate_reasons", Database.Table("deactivate_reason_desc", new object[] { "Too many e-mails" }));

            Assert.Equal(new[] { "Data", "" }, UserFeedBackDAO.GetUserFeedBackSubjects());
            var role = new UserFeedBackDAO().GetUserFeedBackRoles().Single();
            Assert.Equal(new[] { "INV", "Investor", "" }, new[] { role.RoleId, role.RoleDescription, role.RoleSummary });
            Assert.Equal(new[] { "Too many e-mails" }, new EmmaAccountDao().GetDeactivateReasons());
        }

        [Fact]
        public void DocumentDisclosureOptionsByKeyAndAsAMap()
        {
            var db = Database.Instance;
            db.Reset();
            // The single lookup reads output parameters rather than a cursor. The returned Key is
            // the argument "K9", which the procedure never returns.
            db.Answer("pkg_avt_read.sp_get_avt_document_disclosure")
                .WithOutput("p_avt_label", "Label").WithOutput("p_avt_text", "Text").WithOutput("p_avt_type", "CD");
            db.Answer("pkg_avt_read.sp_all_avt_document_disclosure", Database.Table(
                "doc_disclosure_option_key, doc_disclosure_option_text, doc_disclosure_option_label, doc_disclosure_type",
                new object[] { "K1", "First", "L1", "OS" }, new object[] { "K2", "Second", "L2", "CD" }));

            var one = DocumentDisclosureOptionDAO.GetAVTDocumentDisclosure("K9");
            Assert.Equal(new[] { "K9", "Label", "Text", "CD" }, new[] { one.Key, one.Label, one.Text, one.DisclosureType });
            Assert.Equal("K9", db.SentTo("pkg_avt_read.sp_get_avt_document_disclosure")[0]["p_avt_key"]);

            List<DocumentDisclosureType> all;
            // The map goes from key to option text, and the out list keeps the rows in order.
            var map = DocumentDisclosureOptionDAO.GetAllAVTDocumentDisclosures(out all);
            Assert.Equal("Second", map["K2"]);
            Assert.Equal(new[] { "L1", "L2" }, all.Select(a => a.Label));
        }

        [Theory]
        [InlineData("csm.pkg_ratings_snp.sp_get_avt_snp_lt_rating", "snp_rating", "rating_code")]
        [InlineData("csm.pkg_ratings_fitch.sp_get_avt_fitch_lt_rating", "fitch_rating", "rating_value")]
        [InlineData("csm.pkg_ratings_kroll.sp_get_avt_kroll_lt_rating", "kroll_rating", "rating_value")]
        [InlineData("csm.pkg_ratings_moodys.sp_get_avt_moodys_lt_rating", "moodys_rating", "rating_code")]
        public void LongTermRatingScalesReadEachAgencysColumns(string procedure, string textColumn, string valueColumn)
        {
            var db = Database.Instance;
            db.Reset();
            // The decimal 2m must come back as the string "2".
            db.Answer(procedure, Database.Table(textColumn + "," + valueColumn, new object[] { "AA+", 2m }));
            var readers = new Dictionary<string, Func<List<NorroRen.BusinessModel.Model.Ratings.LtRating>>>
            {
                { "snp", RatingsDAO.GetSnPLtRatings }, { "fitch", RatingsDAO.GetFitchLtRatings },
                { "kroll", RatingsDAO.GetKrollLtRatings }, { "moodys", RatingsDAO.GetMoodysLtRatings }
            };

            // The reader is chosen by the text column's prefix, e.g. "moodys_rating" gives
            // "moodys". S&P and Moody's read rating_code, while Fitch and Kroll read rating_value.
            var rating = readers[textColumn.Split('_')[0]]().Single();

            Assert.Equal("AA+", rating.Text);
            Assert.Equal("2", rating.Value);
        }

        [Fact]
        public void JumbotronCookieSettings()
        {
            var db = Database.Instance;
            db.Reset();
            // A null end date must stay null rather than become a default date.
            db.Answer("emma.pkg_jumbotron.sp_get_jumbotron_config", Database.Table("COOKIE_NAME, COOKIE_VALUE, COOKIE_START_DATE, COOKIE_END_DATE",
                new object[] { "banner", "on", Kit.D(2024, 1, 1), null }));

            var cookie = new HomeControllerDao().GetJumbotronValues().Single();

            Assert.Equal("banner=on", cookie.CookieName + "=" + cookie.CookieValue);
            Assert.Equal(Kit.D(2024, 1, 1), cookie.CookieStartDate);
            Assert.Null(cookie.CookieEndDate);
        }
    }
}
