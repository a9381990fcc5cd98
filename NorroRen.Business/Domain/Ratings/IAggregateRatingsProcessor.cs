/*
 * Puts several rating lookups for one cusip behind a single interface. Its Kroll, Moodys and Snp
 * members repeat signatures declared on IKrollRatingsProcessor, IMoodysRatingsProcessor and
 * ISnpRatingsProcessor, and GetRatingsForSecurityDetails returns FitchSecurityRatingData. Each
 * default, additional and URL method takes the type that the matching fetch-by-cusip method
 * returns.
 */
using NorroRen.Business.DTO;
using NorroRen.BusinessModel.Model.Ratings;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Ratings
{
    public interface IAggregateRatingsProcessor
    {
        FitchSecurityRatingData GetRatingsForSecurityDetails(string cusip);

        List<KrollRatingDTO> GetKrollRatings(string cusip);

        List<KrollRatingDTO> GetDefaultCurrentRatings(List<KrollRatingDTO> currentRatings);

        List<KrollRatingDTO> GetAdditionalCurrentRatings(List<KrollRatingDTO> currentRatings);

        /// <summary>
        /// Overloads the Kroll GetDefaultCurrentRatings by parameter type; passing
        /// MoodysRatingsData selects this one.
        /// </summary>
        List<MoodysRatingDTO> GetDefaultCurrentRatings(MoodysRatingsData ratingsData);

        MoodysRatingsData GetMoodysRatings(string cusip);

        List<MoodysUrlGroup> GetUrlGroups(MoodysRatingsData ratingsData);

        List<SNPSecurityRatingDTO> GetSnpRatings(string cusip);

        List<SNPSecurityRatingDTO> GetDefaultRatings(List<SNPSecurityRatingDTO> ratings);

        List<SNPSecurityRatingDTO> GetAdditionalRatings(List<SNPSecurityRatingDTO> ratings);

        string GetKrollResearchUrl(List<KrollRatingDTO> currentRatings);
    }
}
