using System.Collections.Generic;
using NorroRen.Business.DataAccess.WS;
using SecurityMaster.Contracts.CsmCommon;
using SecurityMaster.Contracts.Fitch;
using SecurityMaster.Contracts.Kbs;
using SecurityMaster.Contracts.Kroll;
using SecurityMaster.Contracts.Moodys;
using SecurityMaster.Contracts.Snp;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Services
{
    /// <summary>The security master's clients: related securities, the four ratings services, and the LT ratings web API.</summary>
    public class SecurityMasterWsTests
    {
        private const string Cusip = "123456AB7";

        [Fact]
        public void Related_securities_come_from_the_kbs_service()
        {
            var kbs = StandInHost.Start<EmmaKbsStandIn>();
            // Only the count is checked, so empty RelatedSecurity objects are enough.
            kbs.Answer("GetRelatedSecurities", new[] { new RelatedSecurity(), new RelatedSecurity() });

            var related = new EmmaKbsWS().GetRelatedCusips(Cusip);

            Assert.Equal(2, related.Length);
            Assert.Equal(Cusip, kbs.SentTo("GetRelatedSecurities")[0].Args[0]);
        }

        [Fact]
        public void Related_securities_failure_gives_an_empty_array()
        {
            // Queuing an exception makes the call fail; GetRelatedCusips must swallow it and
            // return an empty array, neither null nor a throw.
            StandInHost.Start<EmmaKbsStandIn>().Answer("GetRelatedSecurities", new System.Exception("index offline"));

            Assert.Empty(new EmmaKbsWS().GetRelatedCusips(Cusip));
        }

        [Fact]
        public void Fitch_ratings()
        {
            var fitch = StandInHost.Start<FitchRatingsStandIn>();
            fitch.Answer("GetDetailRatings", new FitchRatingDetail { DataPresent = true, LongTermIssueRating = "AA-", LongTermIssueRatingEffectiveDate = D.T("2023-11-02") });

            // The CUSIP is the only argument sent, and the detail comes back as one object rather
            // than a list.
            var detail = new FitchRatingWS().GetDetailRatings(Cusip);

            Assert.Equal(new object[] { true, "AA-", D.T("2023-11-02") }, new object[] { detail.DataPresent, detail.LongTermIssueRating, detail.LongTermIssueRatingEffectiveDate });
            Assert.Equal(Cusip, fitch.SentTo("GetDetailRatings")[0].Args[0]);
        }

        [Fact]
        public void Kroll_ratings()
        {
            var kroll = StandInHost.Start<KrollRatingsStandIn>();
            kroll.Answer("GetDetailRatings", new List<KrollRatingDetail> { new KrollRatingDetail { Cusip = Cusip, Rating = "AA", Outlook = "Stable" } });

            // This client returns a list, unlike the single detail object of the previous client.
            var details = new KrollRatingWS().GetDetailRatings(Cusip);

            Assert.Equal(new[] { Cusip, "AA", "Stable" }, new[] { details[0].Cusip, details[0].Rating, details[0].Outlook });
            Assert.Equal(Cusip, kroll.SentTo("GetDetailRatings")[0].Args[0]);
        }

        [Fact]
        public void Moodys_ratings()
        {
            var moodys = StandInHost.Start<MoodysRatingsStandIn>();
            // The reply carries both ratings and organizations, and both lists must come through.
            moodys.Answer("GetDetailRatings", new MoodysDetailRatings
            {
                DetailRatings = new List<MoodysDetailRating> { new MoodysDetailRating { SecurityId = Cusip, Rating = "Aa2", RatingType = "LT" } },
                Orgs = new List<MoodysOrg> { new MoodysOrg { OrgId = "8200", OrgRole = "Issuer" } }
            });

            var ratings = new MoodysRatingWS().GetDetailRatings(Cusip);

            Assert.Equal(new[] { "Aa2", "LT", "8200", "Issuer" }, new[] { ratings.DetailRatings[0].Rating, ratings.DetailRatings[0].RatingType, ratings.Orgs[0].OrgId, ratings.Orgs[0].OrgRole });
            Assert.Equal(Cusip, moodys.SentTo("GetDetailRatings")[0].Args[0]);
        }

        [Fact]
        public void Snp_ratings()
        {
            var snp = StandInHost.Start<SnpRatingsStandIn>();
            // Two entries show that every rating is returned in order, not just the first; the
            // second has no RatingDate.
            snp.Answer("GetDetailRatings", new[] { new SnpDetailRating { RatingTypeId = 130, Rating = "AA+", RatingDate = D.T("2022-04-01") }, new SnpDetailRating { RatingTypeId = 131, Rating = "A-1+" } });

            var ratings = new SnpRatingWS().GetDetailRatings(Cusip);

            Assert.Equal(new[] { "AA+", "A-1+" }, ratings.ConvertAll(r => r.Rating));
            // RatingTypeId is a decimal, hence 130m; a boxed int 130 would not be equal.
            Assert.Equal(new object[] { 130m, D.T("2022-04-01") }, new object[] { ratings[0].RatingTypeId, ratings[0].RatingDate });
            Assert.Equal(Cusip, snp.SentTo("GetDetailRatings")[0].Args[0]);
        }

        [Fact]
        public void Lt_ratings_are_asked_with_a_signed_request()
        {
            // The endpoint accepts only the serial number it is built with; the client signs with
            // the serial it is given.
            using (var api = new LtRatingsEndpoint("5A1B"))
            {
                api.Ratings.Add(new LtRatingResponseItem { SecurityId = Cusip, SnpLtRating = "AA+", MoodyLtRating = "Aa2", KbrsLtRating = "AA", FitchLtRating = "AA-" });

                var results = new CsmCommonWs("5A1B", api.Url).GetLtRatings(new LTRatingRequestModel());

                var r = results[0];
                Assert.Equal(new[] { Cusip, "AA+", "Aa2", "AA", "AA-" }, new[] { r.SecurityId, r.SnpLtRating, r.MoodyLtRating, r.KbrsLtRating, r.FitchLtRating });
                // The request must carry the client's certificate serial number.
                Assert.Equal("5A1B", api.Received[0].CertificateSerialNumber);
            }
        }

        [Fact]
        public void Lt_ratings_refused_give_an_empty_list()
        {
            using (var api = new LtRatingsEndpoint("5A1B"))
            {
                api.Ratings.Add(new LtRatingResponseItem { SecurityId = Cusip, SnpLtRating = "AA+" });

                // With a serial the endpoint refuses, the client returns an empty list instead of
                // throwing; Assert.Single shows one request was sent and none retried.
                Assert.Empty(new CsmCommonWs("other", api.Url).GetLtRatings(new LTRatingRequestModel()));
                Assert.Single(api.Received);
            }
        }
    }
}
