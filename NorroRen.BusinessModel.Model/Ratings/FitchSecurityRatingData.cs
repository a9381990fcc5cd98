/*
 * Holds one security's rating data: long-term, short-term and unenhanced ratings with effective
 * dates and alert codes, recovery ratings, and report and update times. The two alert-text
 * properties derive display text from the alert code fields.
 */
using System;

namespace NorroRen.BusinessModel.Model.Ratings
{
    [Serializable]
    public class FitchSecurityRatingData
    {
        public DateTime? ReportDateTime { get; set; }
        public DateTime? UpdateDate { get; set; }

        public string LongTermIssueRating { get; set; }
        public DateTime? LongTermIssueRatingEffectiveDate { get; set; }
        public string LongTermIssueRatingAlertCD { get; set; }

        public string IssueRecoveryRating { get; set; }
        public string IssueDistressedRecoveryRating { get; set; }

        public string ShortTermIssueRating { get; set; }
        public DateTime? ShortTermIssueRatingEffectiveDate { get; set; }
        public string ShortTermIssueRatingAlertCD { get; set; }

        public string UnenhancedShortTermIssueRating { get; set; }
        public DateTime? UnenhancedShortTermIssueRatingEffectiveDate { get; set; }
        public string UnenhancedShortTermIssueRatingAlertCD { get; set; }

        public string UnenhancedLongTermIssueRating { get; set; }
        public DateTime? UnenhancedLongTermIssueRatingEffectiveDate { get; set; }
        public string UnenhancedLongTermIssueRatingAlertCD { get; set; }

        /// <summary>
        /// A plain settable flag that is not computed from the other fields.
        /// </summary>
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Drops the first three characters of the alert code, so "XYZtext" gives "text" and a code
        /// of exactly three characters gives "". The code must be non-null and at least three
        /// characters long, or Substring throws.
        /// </summary>
        public string ShortTermAlertText { get { return ShortTermIssueRatingAlertCD.Substring(3, ShortTermIssueRatingAlertCD.Length - 3); } }
        /// <summary>
        /// Applies the same three-character cut to the long-term alert code, with the same length
        /// requirement.
        /// </summary>
        public string LongTermAlertText { get { return LongTermIssueRatingAlertCD.Substring(3, LongTermIssueRatingAlertCD.Length - 3); } }
    }
}
