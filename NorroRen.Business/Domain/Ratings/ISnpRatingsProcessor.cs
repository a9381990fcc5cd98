/*
 * Fetches SNPSecurityRatingDTO lists by cusip and picks default or additional ratings from such a
 * list.
 */
using NorroRen.Business.DTO;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Ratings
{
    public interface ISnpRatingsProcessor
    {
        List<SNPSecurityRatingDTO> GetSnpRatings(string cusip);

        List<SNPSecurityRatingDTO> GetDefaultRatings(List<SNPSecurityRatingDTO> ratings);

        List<SNPSecurityRatingDTO> GetAdditionalRatings(List<SNPSecurityRatingDTO> ratings);
    }
}
