/*
 * Maps a list of SNPSecurityRating models into SNPSecurityRatingDTO objects, the type
 * ISnpRatingsProcessor works with.
 */
using NorroRen.Business.DTO;
using NorroRen.BusinessModel.Model.Ratings;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Ratings
{
    public interface ISNPCurrentRatingsMapper
    {
        List<SNPSecurityRatingDTO> ToDTO(List<SNPSecurityRating> ratings);

    }
}
