using System;
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.Domain.Ratings;
using NorroRen.BusinessModel.Model.Ratings;
using SecurityMaster.Contracts.Fitch;
using SecurityMaster.Contracts.Kroll;
using SecurityMaster.Contracts.Moodys;
using SecurityMaster.Contracts.Snp;
using StandIns.Services;
using Xunit;

namespace NorroRen.Tests.Business
{
    // Security ratings, through AggregateRatingsProcessor over the four hosted rating services.
    public class RatingsProcessorTests
    {
        private const string Cusip = "037833100";

        [Theory]
        [InlineData(true, "AA-", false)]
        [InlineData(false, null, true)]
        public void Fitch_ratings_or_an_empty_placeholder(bool dataPresent, string rating, bool empty)
        {
            // With DataPresent false, the rating comes back null and IsEmpty is set, even though
            // the service sent ratings.
            var fitch = StandInHost.Start<FitchRatingsStandIn>();
            fitch.Answer("GetDetailRatings", new FitchRatingDetail { DataPresent = dataPresent, LongTermIssueRating = "AA-", ShortTermIssueRating = "F1+" });

            var data = new AggregateRatingsProcessor().GetRatingsForSecurityDetails(Cusip);

            Assert.Equal(new object[] { rating, empty }, new object[] { data.LongTermIssueRating, data.IsEmpty });
            Assert.Equal(Cusip, fitch.SentTo("GetDetailRatings")[0].Args[0]);
        }

        [Fact]
        public void A_failing_agency_gives_null_and_the_helpers_pass_null_on()
        {
            // Every agency throws. The processor returns null instead of passing the exception on,
            // and each helper returns null when given null.
            StandInHost.Start<FitchRatingsStandIn>().Answer("GetDetailRatings", new Exception("down"));
            StandInHost.Start<KrollRatingsStandIn>().Answer("GetDetailRatings", new Exception("down"));
            StandInHost.Start<MoodysRatingsStandIn>().Answer("GetDetailRatings", new Exception("down"));
            StandInHost.Start<SnpRatingsStandIn>().Answer("GetDetailRatings", new Exception("down"));
            var ratings = new AggregateRatingsProcessor();

            Assert.Null(ratings.GetRatingsForSecurityDetails(Cusip));
            Assert.Null(ratings.GetDefaultCurrentRatings(ratings.GetKrollRatings(Cusip)));
            Assert.Null(ratings.GetUrlGroups(ratings.GetMoodysRatings(Cusip)));
            Assert.Null(ratings.GetDefaultRatings(ratings.GetSnpRatings(Cusip)));
        }

        [Fact]
        public void Kroll_defaults_are_four_fixed_rows_with_the_cleaned_ratings_and_the_newest_research_link()
        {
            // "AA (sf)" comes back as "AA ": the "(sf)" is cut but the space before it stays. The
            // research link comes from the 2024 file, which is newer than the 2023 one.
            StandInHost.Start<KrollRatingsStandIn>().Answer("GetDetailRatings", new List<KrollRatingDetail>
            {
                new KrollRatingDetail { RatingCategory = "Insured", RatingType = "LTCR", Rating = "AA (sf)", WebUrl = "u1", FileDateTime = D.T("2024-01-02") },
                new KrollRatingDetail { RatingCategory = "Underlying", RatingType = "STCR", Rating = "K1+", WebUrl = "u2", FileDateTime = D.T("2023-01-02") }
            });
            var ratings = new AggregateRatingsProcessor();

            var current = ratings.GetKrollRatings(Cusip);
            var defaults = ratings.GetDefaultCurrentRatings(current);

            // There are always four rows in this fixed order, with an empty rating where the feed
            // sent none.
            Assert.Equal(new[] { "Insured/LTCR/AA ", "Underlying/LTCR/", "Insured/STCR/", "Underlying/STCR/K1+" },
                defaults.Select(r => r.RatingCategory + "/" + r.RatingType + "/" + r.Rating));
            // Insured and Underlying rows fill the defaults only, so there are no additional rows.
            Assert.Empty(ratings.GetAdditionalCurrentRatings(current));
            Assert.Equal("u1", ratings.GetKrollResearchUrl(current));
        }

        [Fact]
        public void Kroll_additional_rows_come_as_a_set_of_four_once_one_is_present()
        {
            // A single Bank Enhanced rating brings out all four Programmatic and Bank Enhanced
            // rows, empty where nothing was sent.
            var extra = new KrollRatingsProcessor().ToDtos(new List<KrollRatingDetail> { new KrollRatingDetail { RatingCategory = "Bank Enhanced", RatingType = "STCR", Rating = "K1" } });

            var additional = new KrollRatingsProcessor().GetAdditionalCurrentRatings(extra);

            Assert.Equal(new[] { "Programmatic/LTCR/", "Programmatic/STCR/", "Bank Enhanced/LTCR/", "Bank Enhanced/STCR/K1" },
                additional.Select(r => r.RatingCategory + "/" + r.RatingType + "/" + r.Rating));
        }

        [Fact]
        public void Moodys_defaults_are_six_fixed_rows_and_links_are_grouped_and_numbered_by_role()
        {
            // The two Issuer orgs arrive out of order (OrgId 2 before 1) to show that the
            // numbering follows OrgId.
            StandInHost.Start<MoodysRatingsStandIn>().Answer("GetDetailRatings", new MoodysDetailRatings
            {
                DetailRatings = new List<MoodysDetailRating> { new MoodysDetailRating { RatingCategory = "INS", RatingType = "ST", Rating = "VMIG 1" } },
                Orgs = new List<MoodysOrg> { new MoodysOrg { OrgId = "2", OrgRole = "Issuer" }, new MoodysOrg { OrgId = "9", OrgRole = "Guarantor" }, new MoodysOrg { OrgId = "1", OrgRole = "Issuer" } }
            });
            var ratings = new AggregateRatingsProcessor();

            var data = ratings.GetMoodysRatings(Cusip);
            var defaults = ratings.GetDefaultCurrentRatings(data);
            var groups = ratings.GetUrlGroups(data);

            // The order is ULR, ENH, INS for long term, then the same three for short term. Only
            // INS/ST has data.
            Assert.Equal(new[] { "ULR/LT/", "ENH/LT/", "INS/LT/", "ULR/ST/", "ENH/ST/", "INS/ST/VMIG 1" }, defaults.Select(r => r.RatingCategory + "/" + r.RatingType + "/" + r.Rating));
            // The groups are sorted by role label. A role with a single org keeps a bare label,
            // while several orgs are numbered.
            Assert.Equal(new[] { "Guarantor", "Issuer" }, groups.Select(g => g.Label));
            Assert.Equal(new[] { "Guarantor" }, groups[0].MoodysUrls.Select(u => u.Label));
            Assert.Equal(new[] { "Issuer 1", "Issuer 2" }, groups[1].MoodysUrls.Select(u => u.Label));
            // The link is built from the org's OrgId, so "Issuer 1" points to OrgId 1.
            Assert.Equal("https://www.moodys.com/credit-ratings/--credit-rating-1", groups[1].MoodysUrls[0].Url);
        }

        [Fact]
        [EnUs]
        public void Last_updated_text_takes_the_newest_file_time_or_is_empty()
        {
            var kroll = new KrollRatingsProcessor();
            var dtos = kroll.ToDtos(new List<KrollRatingDetail> { new KrollRatingDetail { FileDateTime = D.T("2024-03-01T14:05") }, new KrollRatingDetail { FileDateTime = D.T("2024-03-04T09:30") } });

            // The newer file time wins: 03/04 at 9:30 beats 03/01 at 14:05. The time is in en-US
            // form with "ET" appended.
            Assert.Equal("Last Updated: 03/04/2024 @ 9:30:00 AM ET", kroll.LastUpdatedText(dtos));
            // A row without a file time gives an empty string, not a label.
            Assert.Equal("", kroll.LastUpdatedText(kroll.ToDtos(new List<KrollRatingDetail> { new KrollRatingDetail() })));
        }

        [Fact]
        public void Snp_drops_preliminary_ratings_beside_a_standard_one_and_splits_default_from_additional_rows()
        {
            // Because the standard long-term row is present, the SP-1 row (type 278) appears in
            // neither the default nor the additional list.
            StandInHost.Start<SnpRatingsStandIn>().Answer("GetDetailRatings", new[]
            {
                new SnpDetailRating { RatingTypeId = 130, Rating = "AA", MatOutlook = "Stable", MatCreditWatch = "NM" },
                new SnpDetailRating { RatingTypeId = 278, Rating = "SP-1" },
                new SnpDetailRating { RatingTypeId = 128, Rating = "A+" },
                new SnpDetailRating { RatingTypeId = 236, Rating = "A" }
            });
            var ratings = new AggregateRatingsProcessor();

            var all = ratings.GetSnpRatings(Cusip);
            var defaults = ratings.GetDefaultRatings(all);
            var additional = ratings.GetAdditionalRatings(all);

            Assert.Equal(new[] { "Long-Term Debt Rating", "Underlying Maturity Long-Term Debt Rating", "Short-Term Rating", "Underlying Maturity Short-Term Debt Rating" }, defaults.Select(r => r.RatingDescription));
            // Short-term default rows stay in place with a null rating when nothing fills them.
            Assert.Equal(new[] { "AA", "A+", null, null }, defaults.Select(r => r.Rating));
            Assert.Equal("Stable", defaults[0].Outlook);
            Assert.Equal(new[] { "School Issuer Credit Rating/A" }, additional.Select(r => r.RatingDescription + "/" + r.Rating));
        }

        [Fact]
        public void Snp_keeps_preliminary_ratings_without_a_standard_one_and_an_empty_feed_gives_no_rows()
        {
            var snp = StandInHost.Start<SnpRatingsStandIn>();
            // Two answers are queued in order: the first call gets the preliminary row and the
            // second gets an empty array.
            snp.Answer("GetDetailRatings", new[] { new SnpDetailRating { RatingTypeId = 336, Rating = "SP-1+" } }).Answer("GetDetailRatings", new SnpDetailRating[0]);
            var processor = new SnpRatingsProcessor();

            var preliminary = processor.GetAdditionalRatings(processor.GetSnpRatings(Cusip)).Single();

            Assert.Equal(new[] { "Preliminary Short-Term Rating", "SP-1+", "ST" }, new[] { preliminary.RatingDescription, preliminary.Rating, preliminary.RatingType });
            Assert.Empty(processor.GetSnpRatings(Cusip));
        }

        /// <summary>
        /// When both values are "NM", the one with the later date is shown and the other is
        /// dropped. Otherwise each non-null value is shown.
        /// </summary>
        [Theory]
        [InlineData("Stable", null, "2024-01-01", "2024-02-01", "Stable", null)]
        [InlineData("NM", null, "2024-01-01", "2024-02-01", "NM", null)]
        [InlineData(null, "Positive", "2024-01-01", "2024-02-01", null, "Positive")]
        [InlineData("NM", "NM", "2024-03-01", "2024-02-01", null, "NM")]
        [InlineData("NM", "NM", "2024-01-01", "2024-02-01", "NM", null)]
        [InlineData("Stable", "Negative", "2024-01-01", "2024-02-01", "Stable", "Negative")]
        [InlineData(null, null, "2024-01-01", "2024-02-01", null, null)]
        public void Snp_long_term_rows_show_the_outlook_the_credit_watch_or_both(string outlook, string watch, string watchDate, string outlookDate, string shownOutlook, string shownWatch)
        {
            var dto = new NorroRen.Business.DTO.SNPSecurityRatingDTO();

            new SnpXfMapper().MapStandardLongTerm(new SnpDetailRating { MatOutlook = outlook, MatCreditWatch = watch, CreditWatchDate = D.T(watchDate), OutlookDate = D.T(outlookDate), Rating = "AA" }, dto);

            Assert.Equal(new[] { shownOutlook, shownWatch, "AA" }, new[] { dto.Outlook, dto.CreditWatch, dto.Rating });
            // CreditWatchDate is kept only when the credit watch itself is shown.
            Assert.Equal(shownWatch == null ? (DateTime?)null : D.T(watchDate), dto.CreditWatchDate);
        }

        [Fact]
        public void Current_snp_ratings_fill_standard_and_underlying_rows_after_the_decorator_drops_superseded_preliminaries()
        {
            var ratings = new List<SNPSecurityRating>
            {
                new SNPSecurityRating { RatingGroupCode = "PRELIMINRY", LongTermRating = "SP-1", Priority = 2 },
                new SNPSecurityRating { RatingGroupCode = "RECOV_PREL", LongTermRating = "R1", ShortTermRating = "R2", Priority = 1 },
                new SNPSecurityRating { RatingGroupCode = "STANDARD", LongTermRating = "AA", ShortTermRating = "A-1", Outlook = "Stable", Priority = 0 },
                new SNPSecurityRating { RatingGroupCode = "SPUR", LongTermRating = "A", ShortTermRating = "A-2", Priority = 3 }
            };

            // Process changes the list in place. The PRELIMINRY row is removed because a STANDARD
            // row exists, while RECOV_PREL stays.
            new SNPCurrentRatingsDecorator(ratings).Process();
            var sorted = SNPCurrentRatingsSorter.Sort(ratings);
            var rows = new SNPCurrentRatingsMapper().ToDTO(sorted);

            Assert.Equal(new[] { "STANDARD", "RECOV_PREL", "SPUR" }, sorted.Select(r => r.RatingGroupCode));
            // Rows come long-term first (STANDARD, then SPUR), then their short-term ratings, then
            // the recovery preliminary pair.
            Assert.Equal(new[] { "AA", "A", "A-1", "A-2", "R1", "R2" }, rows.Select(r => r.Rating));
            // Outlook appears only on the standard long-term row.
            Assert.Equal(new[] { "Stable", null }, new[] { rows[0].Outlook, rows[2].Outlook });
            Assert.Equal(new[] { "Preliminary Recovery Long-Term Debt Rating", "Preliminary Recovery Short-Term Rating" }, rows.Skip(4).Select(r => r.RatingDescription));
        }
    }
}
