/*
 * Fetches Fitch rating detail for a nine-character CUSIP from a web service wrapper and copies it
 * into the business model. GetFitchRatings calls the service and hands the contract object to DTO,
 * which returns null when the service reports no data. The aggregate processor treats that null as
 * an empty result, so the null here means "no rating", not an error.
 */
namespace NorroRen.Business.Domain.Ratings
{
    using System.Diagnostics.CodeAnalysis;

    using NorroRen.Business.DataAccess.WS;
    using NorroRen.BusinessModel.Model.Ratings;

    using SecurityMaster.Contracts.Fitch;

    public class FitchRatingsProcessor : IFitchRatingsProcessor
    {
        private readonly IFitchRatingWS _fitchRatingWs;

        /// <summary>
        /// The service wrapper is injected so tests can substitute it; the parameterless
        /// constructor creates the concrete FitchRatingWS.
        /// </summary>
        public FitchRatingsProcessor(IFitchRatingWS fitchRatingWs)
        {
            _fitchRatingWs = fitchRatingWs;
        }

        [ExcludeFromCodeCoverage]
        public FitchRatingsProcessor()
            : this(new FitchRatingWS())
        {
        }

        /// <summary>
        /// Does not catch exceptions; service failures propagate to the caller, which in the
        /// aggregate processor logs them and returns null.
        /// </summary>
        public FitchSecurityRatingData GetFitchRatings(string cusip9)
        {
            return DTO(_fitchRatingWs.GetDetailRatings(cusip9));
        }

        /// <summary>
        /// Copies each rating, alert code and effective-date field one to one when DataPresent is
        /// set; otherwise returns null rather than an empty object. The argument must not be null,
        /// since DataPresent is read without a check. Any field added to the model must also be
        /// copied here, or it stays at its default value.
        /// </summary>
        public FitchSecurityRatingData DTO(FitchRatingDetail fitchRatingDetail)
        {
            if (fitchRatingDetail.DataPresent)
            {
                return new FitchSecurityRatingData()
                           {
                               IssueDistressedRecoveryRating = fitchRatingDetail.IssueDistressedRecoveryRating,
                               IssueRecoveryRating = fitchRatingDetail.IssueRecoveryRating,
                               LongTermIssueRating = fitchRatingDetail.LongTermIssueRating,
                               LongTermIssueRatingAlertCD = fitchRatingDetail.LongTermIssueRatingAlertCD,
                               LongTermIssueRatingEffectiveDate =
                                   fitchRatingDetail.LongTermIssueRatingEffectiveDate,
                               ReportDateTime = fitchRatingDetail.ReportDateTime,
                               ShortTermIssueRating = fitchRatingDetail.ShortTermIssueRating,
                               ShortTermIssueRatingAlertCD = fitchRatingDetail.ShortTermIssueRatingAlertCD,
                               ShortTermIssueRatingEffectiveDate =
                                   fitchRatingDetail.ShortTermIssueRatingEffectiveDate,
                               UnenhancedLongTermIssueRating = fitchRatingDetail.UnenhancedLongTermIssueRating,
                               UnenhancedLongTermIssueRatingAlertCD =
                                   fitchRatingDetail.UnenhancedLongTermIssueRatingAlertCD,
                               UnenhancedLongTermIssueRatingEffectiveDate =
                                   fitchRatingDetail.UnenhancedLongTermIssueRatingEffectiveDate,
                               UnenhancedShortTermIssueRating = fitchRatingDetail.UnenhancedShortTermIssueRating,
                               UnenhancedShortTermIssueRatingAlertCD =
                                   fitchRatingDetail.UnenhancedShortTermIssueRatingAlertCD,
                               UnenhancedShortTermIssueRatingEffectiveDate =
                                   fitchRatingDetail.UnenhancedShortTermIssueRatingEffectiveDate,
                               UpdateDate = fitchRatingDetail.UpdateDate
                           };    
            }

            return null;
        }
    }
}
