using System;

namespace NorroRen.BusinessModel.Model.Ratings
{
    /// <summary>
    /// One S&amp;P rating of a security, of the group that RatingGroupCode names.
    /// </summary>
    public class SNPSecurityRating
    {
        public string RatingGroupCode { get; set; }
        /// <summary>
        /// Priority is not nullable, so an unset value reads 0.
        /// </summary>
        public int Priority { get; set; }
        /// <summary>
        /// The long-term and short-term ratings each carry their own date, and any of them can be
        /// null without the others.
        /// </summary>
        public string LongTermRating { get; set; }
        public DateTime? LongTermRatingDate { get; set; }
        public string ShortTermRating { get; set; }
        public DateTime? ShortTermRatingDate { get; set; }
        public string Outlook { get; set; }
        public DateTime? OutlookDate { get; set; }
        public string CreditWatch { get; set; }
        public DateTime? CreditWatchDate { get; set; }
        public DateTime? LatestFileDateTime { get; set; }
    }
}
