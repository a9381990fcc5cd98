/*
 * Maps SnpDetailRating contract lists to SNPSecurityRatingDTO lists. ProcessPreliminary returns
 * the same list type it takes, so its output can be passed to ToDTO.
 */
using NorroRen.Business.DTO;
using SecurityMaster.Contracts.Snp;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Ratings
{
    public interface ISnpXfMapper
    {
        List<SNPSecurityRatingDTO> ToDTO(List<SnpDetailRating> ratings);
        List<SnpDetailRating> ProcessPreliminary(List<SnpDetailRating> ratings);
    }
}
