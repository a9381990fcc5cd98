using NorroRen.BusinessModel.Model.Ratings;
using SecurityMaster.Contracts.Fitch;

namespace NorroRen.Business.Domain.Ratings
{
    /// <summary>
    /// Converts and selects Fitch ratings for a security.
    /// </summary>
    public interface IFitchRatingsProcessor
    {
        /// <summary>
        /// Maps the Fitch contract type to the portal model.
        /// </summary>
        FitchSecurityRatingData DTO(FitchRatingDetail fitchRatingDetail);

        /// <summary>
        /// Returns Fitch Rating for a security by cusip9
        /// If debt is inactive we return the most recent by debt AS rating by rating date
        /// If debt is active then we retrieve the rating by debt and determine the most appropriate
        /// A = any of the current ratings is AS (rating date > 2011)
        /// B = none of the current ratings is AS and at least one of the current ratings is AA (rating date > 2011)
        /// C = none of above (only ratings earlier than 2011)
        /// If A or B, find the AS or AA rating that the dated date is the most recent and return it
        /// If C, find the highest rating out of all current rating and return that.  If there are multiple ratings with the same value, return the first.
        /// </summary>
        /// <param name="cusip9"></param>
        /// <returns></returns>
        FitchSecurityRatingData GetFitchRatings(string cusip9);
    }
}
