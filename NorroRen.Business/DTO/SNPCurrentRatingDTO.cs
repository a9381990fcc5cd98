/*
 * Carries one current security rating whose text fields are filled in by callers. Setting
 * RatingTypeId also assigns a numeric Priority, which callers cannot set directly.
 */
using System;


namespace NorroRen.Business.DTO
{
    [Serializable]
    public class SNPSecurityRatingDTO
    {
        /// <summary>
        /// Backing field for RatingTypeId, needed because that setter also updates Priority.
        /// </summary>
        private int? _ratingTypeId;

        public string RatingDescription { get; set; }
        public string RatingGroupCode { get; set; }
        public string RatingType { get; set; }
        public string Rating { get; set; }
        public string OutlookCreditWatchDescription { get; set; }
        public string Outlook { get; set; }
        public DateTime? OutlookDate { get; set; }
        public string CreditWatch { get; set; }
        public DateTime? CreditWatchDate { get; set; }
        public DateTime? RatingEffectiveDate { get; set; }
        public DateTime? LatestFileDateTime { get; set; }
        public bool DefaultRating { get; set; }
        /// <summary>
        /// Changes only through RatingTypeId. Until RatingTypeId is first assigned, it keeps the
        /// int default 0, which is also the value LongTermIssuerCredit receives.
        /// </summary>
        public int Priority { get; private set; }

        public int? RatingTypeId
        {
            get { return _ratingTypeId; }
            // Stores the value, then maps each listed SnpRatingListKeys member to a Priority from
            // 0 to 6. Null or any other id gives 10. Example: assigning the ShortTermIssuerCredit
            // key sets Priority to 1.
            set
            {
                _ratingTypeId = value; 
                switch (value)
                {
                    case (int)SnpRatingListKeys.LongTermIssuerCredit:
                        Priority = 0;
                        break;
                    case (int)SnpRatingListKeys.ShortTermIssuerCredit:
                        Priority = 1;
                        break;
                    case (int)SnpRatingListKeys.LongTermInsurerFinancialStrength:
                        Priority = 2;
                        break;
                    case (int)SnpRatingListKeys.UnderlyingLongTermIssueRating:
                        Priority = 3;
                        break;
                    case (int)SnpRatingListKeys.UnderlyingShortTermIssueRating:
                        Priority = 4;
                        break;
                    case (int)SnpRatingListKeys.EnhancedLongTermIssueRating:
                        Priority = 5;
                        break;
                    case (int)SnpRatingListKeys.EnhancementProviderRating:
                        Priority = 6;
                        break;
                    default:
                        Priority = 10;
                        break;
                }
            }
        }
    }

    public class SNPCurrentRatingDTORatingTypes
    {
        public const string LongTerm = "LT";
        public const string ShortTerm = "ST";
    }
}
