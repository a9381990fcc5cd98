/*
 * Fetches MoodysRatingsData by security id, picks default current ratings and URL groups from it,
 * and converts contract ratings and orgs into DTOs.
 */
using NorroRen.Business.DTO;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Ratings
{
    public interface IMoodysRatingsProcessor
    {
        MoodysRatingsData GetMoodysRatings(string securityId);

        List<MoodysRatingDTO> GetDefaultCurrentRatings(MoodysRatingsData ratingsData);

        List<MoodysUrlGroup> GetUrlGroups(MoodysRatingsData ratingsData);

        MoodysRatingDTO ToDto(SecurityMaster.Contracts.Moodys.MoodysDetailRating detail);

        /// <summary>
        /// Overloads ToDto; a MoodysOrg argument selects this one.
        /// </summary>
        MoodysOrgDTO ToDto(SecurityMaster.Contracts.Moodys.MoodysOrg org);
    }
}
