/*
 * Fetches Moodys detail ratings and organization records for a security and shapes them for
 * display. GetMoodysRatings converts the service contract into DTO lists with the two ToDto
 * overloads. The other methods work on that MoodysRatingsData: one picks a fixed set of six
 * default ratings, one groups organizations into labeled link lists, and one formats the newest
 * file timestamp.
 */
namespace NorroRen.Business.Domain.Ratings
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using NorroRen.Business.DataAccess.WS;
    using NorroRen.Business.DTO;

    using SecurityMaster.Contracts.Moodys;

    public class MoodysRatingsProcessor : IMoodysRatingsProcessor
    {
        private readonly IMoodysRatingWS _ratingWs;

        public MoodysRatingsProcessor(IMoodysRatingWS ratingWs)
        {
            _ratingWs = ratingWs;
        }

        [ExcludeFromCodeCoverage]
        public MoodysRatingsProcessor()
        : this(new MoodysRatingWS())
        {
        }

        /// <summary>
        /// The two ToDto method groups resolve by element type, one per list; a null element in
        /// either source list becomes a null entry in the result. Service exceptions are not caught
        /// here.
        /// </summary>
        public MoodysRatingsData GetMoodysRatings(string securityId)
        {
            var contractResult = _ratingWs.GetDetailRatings(securityId);
            return new MoodysRatingsData
                       {
                           Ratings = contractResult.DetailRatings.Select(ToDto).ToList(),
                           Orgs = contractResult.Orgs.Select(ToDto).ToList()
                       };

        }

        /// <summary>
        /// Always returns exactly six entries in fixed order: ULR, ENH, INS with type LT, then the
        /// same three with type ST. Find keeps only the first match, so later duplicates are
        /// dropped, and a missing pair is filled with a placeholder carrying only its category and
        /// type. For example, ratings holding just an ENH/LT entry give that entry at index 1 and
        /// five placeholders.
        /// </summary>
        public List<MoodysRatingDTO> GetDefaultCurrentRatings(MoodysRatingsData ratingsData)
        {
            var candidates = ratingsData.Ratings;
            var ultraLtCandidate = candidates.Find(c => c.RatingCategory == "ULR" && c.RatingType == "LT");
            var enhancedLtCandidate = candidates.Find(c => c.RatingCategory == "ENH" && c.RatingType == "LT");
            var insuredLtCandidate = candidates.Find(c => c.RatingCategory == "INS" && c.RatingType == "LT");
            var ultraStCandidate = candidates.Find(c => c.RatingCategory == "ULR" && c.RatingType == "ST");
            var enhancedStCandidate = candidates.Find(c => c.RatingCategory == "ENH" && c.RatingType == "ST");
            var insuredStCandidate = candidates.Find(c => c.RatingCategory == "INS" && c.RatingType == "ST");

            return new List<MoodysRatingDTO>
                       {
                           ultraLtCandidate ?? new MoodysRatingDTO
                                                   {
                                                       RatingCategory = "ULR",
                                                       RatingType = "LT"
                                                   },
                           enhancedLtCandidate ?? new MoodysRatingDTO
                                                   {
                                                       RatingCategory = "ENH",
                                                       RatingType = "LT"
                                                   },
                           insuredLtCandidate ?? new MoodysRatingDTO
                                                   {
                                                       RatingCategory = "INS",
                                                       RatingType = "LT"
                                                   },
                           ultraStCandidate ?? new MoodysRatingDTO
                                                   {
                                                       RatingCategory = "ULR",
                                                       RatingType = "ST"
                                                   },
                           enhancedStCandidate ?? new MoodysRatingDTO
                                                   {
                                                       RatingCategory = "ENH",
                                                       RatingType = "ST"
                                                   },
                           insuredStCandidate ?? new MoodysRatingDTO
                                                   {
                                                       RatingCategory = "INS",
                                                       RatingType = "ST"
                                                   }
                       };
        }

        /// <summary>
        /// Copies the detail fields, returning null for a null input so mapping a list never throws
        /// on a null element.
        /// </summary>
        public MoodysRatingDTO ToDto(MoodysDetailRating detail)
        {
            if (detail == null)
            {
                return null;
            }
            return new MoodysRatingDTO
                           {
                               SecurityId = detail.SecurityId,
                               RatingCategory = detail.RatingCategory,
                               RatingType = detail.RatingType,
                               Rating = detail.Rating,
                               RatingEffectiveDate = detail.RatingEffectiveDate,
                               WatchStatus = detail.WatchStatus,
                               WatchStatusEffectiveDate = detail.WatchStatusEffectiveDate,
                               FileDateTime = detail.FileDateTime
                           };
        }

        public MoodysOrgDTO ToDto(MoodysOrg org)
        {
            if (org == null)
            {
                return null;
            }

            return new MoodysOrgDTO
                       {
                           OrgId = org.OrgId,
                           OrgRole = org.OrgRole
                       };
        }

        /// <summary>
        /// Groups organizations by OrgRole, orders the groups by role name, and builds each group's
        /// links with FormatUrls, so every role appears once with all of its organizations beneath
        /// it.
        /// </summary>
        public List<MoodysUrlGroup> GetUrlGroups(MoodysRatingsData ratingsData)
        {
            return ratingsData.Orgs
                   .GroupBy(i => i.OrgRole, i => i).OrderBy(g => g.Key)
                   .Select(g => new MoodysUrlGroup { Label = g.Key, MoodysUrls = FormatUrls(g) }).ToList();
        }

        /// <summary>
        /// Sorts by OrgId and builds one Moodys credit-rating page link per organization from its
        /// OrgId. When a group holds more than one organization, labels are numbered from 1 in that
        /// order: two "Issuer" entries become "Issuer 1" and "Issuer 2", while a single entry keeps
        /// its plain role label.
        /// </summary>
        public List<MoodysUrl> FormatUrls(IEnumerable<MoodysOrgDTO> data)
        {
            var returnValue = data.OrderBy(i => i.OrgId).Select(i => new MoodysUrl
                                               {
                                                   Label = i.OrgRole,
                                                   Url = string.Format("https://www.moodys.com/credit-ratings/--credit-rating-{0}", i.OrgId)
                                               }).ToList();

            if (returnValue.Count > 1)
            {
                for (var i = 0; i < returnValue.Count; i++)
                {
                    returnValue[i].Label = returnValue[i].Label + " " + (i + 1);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Takes the latest FileDateTime across all ratings; Max skips null values and returns null
        /// when none are left, which gives an empty string. Otherwise the text shows the date as
        /// MM/dd/yyyy and the time in the current culture's long format, followed by the "ET"
        /// suffix; the value is formatted as stored.
        /// </summary>
        public string LastUpdatedText(MoodysRatingsData ratingsData)
        {
            var maxDate = ratingsData.Ratings.Select(s => s.FileDateTime).Max();
            return maxDate.HasValue ? string.Format("Last Updated: {0:MM/dd/yyyy} @ {1} ET", maxDate.Value, maxDate.Value.ToLongTimeString()) : string.Empty;
        }
    }
}
