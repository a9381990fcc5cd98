/*
 * Represents one rating record for a security and builds its display labels from RatingType and
 * RatingCategory. RatingDescription and WatchStatusDescription each dispatch on RatingType to a
 * long-term or short-term getter, and that getter picks the text by RatingCategory. Every match is
 * exact and case-sensitive against the codes in MoodysRatingTypes and MoodysCategoryTypes. Any
 * other value, null included, yields null.
 */
using System;

namespace NorroRen.Business.DTO
{
    /// <summary>
    /// Only the auto-properties hold data; every description property is recomputed from RatingType
    /// and RatingCategory on each read.
    /// </summary>
    [Serializable]
    public class MoodysRatingDTO
    {
        public string SecurityId { get; set; }
        public string RatingCategory { get; set; }
        public string RatingType { get; set; }
        public string Rating { get; set; }
        public DateTime? RatingEffectiveDate { get; set; }
        public string WatchStatus { get; set; }
        public DateTime? WatchStatusEffectiveDate { get; set; }
        public DateTime? FileDateTime { get; set; }

        /// <summary>
        /// "LT" goes to RatingDescriptionLT and "ST" to RatingDescriptionST. Example: RatingType
        /// "ST" with RatingCategory "ENH" gives "Enhanced Short-Term Debt Rating".
        /// </summary>
        public string RatingDescription
        {
            get
            {
                switch(RatingType)
                {
                    case MoodysRatingTypes.LT:
                        return RatingDescriptionLT;
                    case MoodysRatingTypes.ST:
                        return RatingDescriptionST;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Public, so a caller can read the long-term label whatever RatingType holds;
        /// RatingCategory alone picks the text here.
        /// </summary>
        public string RatingDescriptionLT
        {
            get
            {
                switch(RatingCategory)
                {
                    case MoodysCategoryTypes.Effective:
                        return "Insured Long-Term Debt Rating";
                    case MoodysCategoryTypes.Enhanced:
                        return "Enhanced Long-Term Debt Rating";
                    case MoodysCategoryTypes.Underlying:
                        return "Underlying Long-Term Debt Rating";
                    default:
                        return null;
                }
            }
        }

        public string RatingDescriptionST
        {
            get
            {
                switch (RatingCategory)
                {
                    case MoodysCategoryTypes.Effective:
                        return "Insured Short-Term Debt Rating";
                    case MoodysCategoryTypes.Enhanced:
                        return "Enhanced Short-Term Debt Rating";
                    case MoodysCategoryTypes.Underlying:
                        return "Underlying Short-Term Debt Rating";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch as RatingDescription but returns watch-status labels. Example:
        /// "LT" with "ULR" gives "Underlying Long-Term Debt Rating Watch Status".
        /// </summary>
        public string WatchStatusDescription
        {
            get
            {
                switch (RatingType)
                {
                    case MoodysRatingTypes.LT:
                        return WatchStatusDescriptionLT;
                    case MoodysRatingTypes.ST:
                        return WatchStatusDescriptionST;
                    default:
                        return null;
                }
            }
        }

        public string WatchStatusDescriptionLT
        {
            get
            {
                switch(RatingCategory)
                {
                    case MoodysCategoryTypes.Effective:
                        return "Insured Long-Term Debt Rating Watch Status";
                    case MoodysCategoryTypes.Enhanced:
                        return "Enhanced Long-Term Debt Rating Watch Status";
                    case MoodysCategoryTypes.Underlying:
                        return "Underlying Long-Term Debt Rating Watch Status";
                    default:
                        return null;
                }
            }
        }

        public string WatchStatusDescriptionST
        {
            get
            {
                switch (RatingCategory)
                {
                    case MoodysCategoryTypes.Effective:
                        return "Insured Short-Term Debt Rating Watch Status";
                    case MoodysCategoryTypes.Enhanced:
                        return "Enhanced Short-Term Debt Rating Watch Status";
                    case MoodysCategoryTypes.Underlying:
                        return "Underlying Short-Term Debt Rating Watch Status";
                    default:
                        return null;
                }
            }
        }
    }

    /// <summary>
    /// RatingType must equal one of these codes exactly for any description to be produced.
    /// </summary>
    public class MoodysRatingTypes
    {
        public const string LT = "LT";
        public const string ST = "ST";
    }

    public class MoodysCategoryTypes
    {
        /// <summary>
        /// The field named Effective holds the code "INS" and maps to the Insured labels; matching
        /// is on the code, not on the field name.
        /// </summary>
        public const string Effective = "INS";
        public const string Enhanced = "ENH";
        public const string Underlying = "ULR";
    }
}
