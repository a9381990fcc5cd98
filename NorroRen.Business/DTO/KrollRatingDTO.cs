/*
 * Holds rating records as plain serializable objects: KrollRatingDTO for one security's rating,
 * plus containers that group MoodysRatingDTO and MoodysOrgDTO lists and labelled URL lists.
 * KrollRatingDTO builds its display labels on read from two of its own strings. RatingType picks
 * the long-term or short-term label table, and RatingCategory picks the row. Both are matched
 * exactly, case included, against the constants in KrollRatingTypes and KrollCategoryTypes. Any
 * other value, null included, gives a null label rather than an error.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.Business.DTO
{
    /// <summary>
    /// The auto-properties hold the data; the description properties have no storage and are
    /// recomputed on every read, so they follow later changes to RatingType or RatingCategory.
    /// </summary>
    [Serializable]
    public class KrollRatingDTO
    {
        public string Cusip {get;set;}
        public string RatingCategory { get; set; }
        public string Rating { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public string RatingType { get; set; }
        public string Outlook { get; set; }
        public DateTime? OutlookDate { get; set; }
        public string Watch { get; set; }
        public DateTime? WatchDate { get; set; }
        public string WebUrl { get; set; }
        public DateTime? FileDateTime { get; set; }

        /// <summary>
        /// "LTCR" reads RatingDescriptionLT and "STCR" reads RatingDescriptionST. Example:
        /// RatingType "STCR" with RatingCategory "Underlying" gives "Underlying Maturity Short-Term
        /// Debt Rating".
        /// </summary>
        public string RatingDescription
        {
            get
            {
                switch (RatingType)
                {
                    case KrollRatingTypes.LTCR:
                        return RatingDescriptionLT;
                    case KrollRatingTypes.STCR:
                        return RatingDescriptionST;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Short-term label table keyed by RatingCategory; being private, it is reached only
        /// through RatingDescription.
        /// </summary>
        private string RatingDescriptionST
        {
            get
            {
                switch (RatingCategory)
                {
                    case KrollCategoryTypes.Insured:
                        return "Short-Term Insured Debt Rating";
                    case KrollCategoryTypes.Underlying:
                        return "Underlying Maturity Short-Term Debt Rating";
                    case KrollCategoryTypes.Programmatic:
                        return "Short-Term Programmatic Debt Rating";
                    case KrollCategoryTypes.BankEnhanced:
                        return "Short-Term Bank Enhanced Debt Rating";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Long-term counterpart of RatingDescriptionST with the same four category keys.
        /// </summary>
        private string RatingDescriptionLT
        {
            get
            {
                switch (RatingCategory)
                {
                    case KrollCategoryTypes.Insured:
                        return "Long-Term Insured Debt Rating";
                    case KrollCategoryTypes.Underlying:
                        return "Underlying Maturity Long-Term Debt Rating";
                    case KrollCategoryTypes.Programmatic:
                        return "Long-Term Programmatic Debt Rating";
                    case KrollCategoryTypes.BankEnhanced:
                        return "Long-Term Bank Enhanced Debt Rating";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Long-term types get an Outlook/Credit Watch label and short-term types get only Credit
        /// Watch. Only the Underlying category adds an "Underlying" prefix; Insured, Programmatic
        /// and Bank Enhanced share the plain label. A known RatingType with an unknown category
        /// still returns null.
        /// </summary>
        public string OutlookCreditWatchDescription
        {
            get
            {
                switch (RatingType)
                {
                    case KrollRatingTypes.LTCR:
                        switch(RatingCategory)
                        {
                            case KrollCategoryTypes.Insured:
                                return "Outlook/Credit Watch";
                            case KrollCategoryTypes.Underlying:
                                return "Underlying Outlook/Credit Watch";
                            case KrollCategoryTypes.Programmatic:
                                return "Outlook/Credit Watch";
                            case KrollCategoryTypes.BankEnhanced:
                                return "Outlook/Credit Watch";
                            default:
                                return null;
                        }
                    case KrollRatingTypes.STCR:
                        switch(RatingCategory)
                        {
                            case KrollCategoryTypes.Insured:
                                return "Credit Watch";
                            case KrollCategoryTypes.Underlying:
                                return "Underlying Credit Watch";
                            case KrollCategoryTypes.Programmatic:
                                return "Credit Watch";
                            case KrollCategoryTypes.BankEnhanced:
                                return "Credit Watch";
                            default:
                                return null;
                        }
                    default:
                        return null;
                }
            }
        }
    }

    /// <summary>
    /// Exact values RatingType must hold; a value differing only in case matches neither.
    /// </summary>
    public class KrollRatingTypes
    {
        public const string LTCR = "LTCR";
        public const string STCR = "STCR";
    }

    public class KrollCategoryTypes
    {
        public const string Insured = "Insured";
        public const string Underlying = "Underlying";
        public const string Programmatic = "Programmatic";
        /// <summary>
        /// Contains a space, so RatingCategory must read "Bank Enhanced" exactly to match.
        /// </summary>
        public const string BankEnhanced = "Bank Enhanced";
    }

    /// <summary>
    /// Pairs a rating list with an organisation list; nothing in this type links the two by key,
    /// and both are null until assigned.
    /// </summary>
    [Serializable]
    public class MoodysRatingsData
    {
        public List<MoodysRatingDTO> Ratings { get; set; }
        public List<MoodysOrgDTO> Orgs { get; set; }
    }

    [Serializable]
    public class MoodysOrgDTO
    {
        public string OrgId { get; set; }
        public string OrgRole { get; set; }
    }

    [Serializable]
    public class MoodysUrl
    {
        public string Label{get;set;}
        public string Url { get; set; }
    }

    /// <summary>
    /// A label over a list of MoodysUrl label and URL pairs; the list is null until assigned.
    /// </summary>
    [Serializable]
    public class MoodysUrlGroup
    {
        public string Label { get; set; }
        public List<MoodysUrl> MoodysUrls { get; set; }
    }
}
