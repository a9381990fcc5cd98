/*
 * Fetches detail ratings for a cusip from the injected web service, passes them through the
 * mapper's preliminary step and converts the result to DTOs. The two filters then split such a DTO
 * list by its DefaultRating flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorroRen.Business.DataAccess.WS;
using NorroRen.Business.DTO;

namespace NorroRen.Business.Domain.Ratings
{
    public class SnpRatingsProcessor : ISnpRatingsProcessor
    {
        private readonly ISnpXfMapper _snpXfMapper;
        private readonly ISnpRatingWS _snpRatingWs;

        public SnpRatingsProcessor(ISnpXfMapper snpXfMapper, ISnpRatingWS snpRatingWs)
        {
            _snpXfMapper = snpXfMapper;
            _snpRatingWs = snpRatingWs;
        }

        /// <summary>
        /// Builds the concrete mapper and web service; the other constructor lets callers inject
        /// substitutes.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SnpRatingsProcessor() : this(new SnpXfMapper(), new SnpRatingWS())
        {
        }

        public List<SNPSecurityRatingDTO> GetSnpRatings(string cusip)
        {
            var ratings = _snpRatingWs.GetDetailRatings(cusip);
            // An empty result returns a fresh empty list without calling the mapper.
            if (ratings.Count <= 0)
                return new List<SNPSecurityRatingDTO>();

            // ToDTO consumes this step's output, so ProcessPreliminary must run first.
            var res = _snpXfMapper.ProcessPreliminary(ratings);

            return _snpXfMapper.ToDTO(res);
        }

        public List<SNPSecurityRatingDTO> GetDefaultRatings(List<SNPSecurityRatingDTO> ratings)
        {
            // Keeps input order; with GetAdditionalRatings it puts each item in exactly one of the
            // two lists.
            return ratings.Where(r =>
            {
                return r.DefaultRating;
            }).ToList();
        }

        public List<SNPSecurityRatingDTO> GetAdditionalRatings(List<SNPSecurityRatingDTO> ratings)
        {
            return ratings.Where(r =>
            {
                return !r.DefaultRating;
            }).ToList();
        }
    }
}
