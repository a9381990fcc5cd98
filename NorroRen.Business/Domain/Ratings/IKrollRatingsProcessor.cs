/*
 * Fetches KrollRatingDTO lists by cusip, converts contract details into DTOs, picks default and
 * additional current ratings from a list, and builds research-URL and last-updated text from one.
 */
using NorroRen.Business.DTO;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.Ratings
{
    public interface IKrollRatingsProcessor
    {
        List<KrollRatingDTO> GetKrollRatings(string cusip);

        List<KrollRatingDTO> GetDefaultCurrentRatings(List<KrollRatingDTO> currentRatings);

        List<KrollRatingDTO> GetAdditionalCurrentRatings(List<KrollRatingDTO> currentRatings);

        /// <summary>
        /// Takes a list of the same detail type that ToDto converts one at a time.
        /// </summary>
        List<KrollRatingDTO> ToDtos(List<SecurityMaster.Contracts.Kroll.KrollRatingDetail> details);

        KrollRatingDTO ToDto(SecurityMaster.Contracts.Kroll.KrollRatingDetail detail);

        string ResearchUrlText(List<KrollRatingDTO> krollRatings);
        string LastUpdatedText(List<KrollRatingDTO> krollRatings);
    }
}
