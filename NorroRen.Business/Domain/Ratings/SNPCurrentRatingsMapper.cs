/*
 * Builds the display list of rating DTOs for a security from its rating records. ToDTO first
 * creates four placeholder DTOs, long-term and short-term for the STANDARD and SPUR groups, and
 * fills them in place from the first record of each of those groups. It then appends extra DTOs
 * for six other group codes, in input order. The mapping methods find the placeholders again by
 * group code plus rating type, so those two keys tie SetDefaultRatings to them. Records with any
 * other group code contribute nothing.
 */
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.DTO;
using NorroRen.BusinessModel.Model.Ratings;

namespace NorroRen.Business.Domain.Ratings
{
    public class SNPCurrentRatingsMapper : ISNPCurrentRatingsMapper
    {
        /// <summary>
        /// The output order is fixed: the four placeholders come first, then the additional DTOs.
        /// For example, records STANDARD, STD_PRN and PRELIMINRY give 4 + 1 + 2 = 7 DTOs. An empty
        /// input gives just the four placeholders, with DefaultRating set and no rating values.
        /// </summary>
        public List<SNPSecurityRatingDTO> ToDTO(List<SNPSecurityRating> ratings)
        {
            // The placeholders must exist before default mapping runs, because that step locates
            // and overwrites them rather than adding new items.
            var ratingDtos = SetDefaultRatings();

            MapDefaultRatings(ratingDtos, ratings);

            MapAdditionalRatings(ratingDtos, ratings);

            return ratingDtos;
        }

        private static void MapAdditionalRatings(List<SNPSecurityRatingDTO> ratingDtos, IEnumerable<SNPSecurityRating> ratings)
        {
            // The filter keeps exactly the codes the switch below handles. Matching is
            // case-sensitive ordinal string equality, and repeated records with the same code each
            // produce their own DTOs.
            var additionalRatings = ratings.Where(r => r.RatingGroupCode == "STD_PRN" ||
                                                       r.RatingGroupCode == "STD_INT" ||
                                                       r.RatingGroupCode == "BLERS_REC" ||
                                                       r.RatingGroupCode == "ICR_SCHOOL" ||
                                                       r.RatingGroupCode == "PRELIMINRY" ||
                                                       r.RatingGroupCode == "RECOV_PREL").ToList();

            foreach (var additionalRating in additionalRatings)
            {
                MapAdditionalRating(ratingDtos, additionalRating);
            }
        }

        private static void MapAdditionalRating(List<SNPSecurityRatingDTO> ratingDtos, SNPSecurityRating snpSecurityRating)
        {
            // There is no default case, so any other code adds nothing; the filter above already
            // keeps such records out.
            switch (snpSecurityRating.RatingGroupCode)
            {
                case "STD_PRN":
                    {
                        var additionalRatingDTO = GetAdditionalSNPLongTermSecurityRatingDTO("Standard Principal Long-Term Debt Rating",
                            "Standard Principal Outlook/Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalRatingDTO);
                        break;
                    }
                case "STD_INT":
                    {
                        var additionalRatingDTO = GetAdditionalSNPLongTermSecurityRatingDTO("Standard Interest Long-Term Debt Rating",
                            "Standard Interest Outlook/Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalRatingDTO);
                        break;
                    }
                case "BLERS_REC":
                    {
                        var additionalRatingDTO = GetAdditionalSNPLongTermSecurityRatingDTO("Recovery Long-Term Debt Rating",
                            "Recovery Outlook/Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalRatingDTO);
                        break;
                    }
                case "ICR_SCHOOL":
                    {
                        var additionalRatingDTO = GetAdditionalSNPLongTermSecurityRatingDTO("School Issuer Credit Rating",
                            "School Issuer Credit Outlook/Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalRatingDTO);
                        break;
                    }
                // Preliminary and preliminary-recovery records carry both terms. Each yields a
                // long-term DTO followed by a short-term DTO, both built from the same record.
                case "PRELIMINRY":
                    {
                        var additionalLongTermRatingDTO = GetAdditionalSNPLongTermSecurityRatingDTO("Preliminary Long-Term Debt Rating",
                            "Preliminary Outlook/Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalLongTermRatingDTO);

                        var additionalShortTermRatingDTO = GetAdditionalSNPShortTermSecurityRatingDTO("Preliminary Short-Term Rating",
                            "Preliminary Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalShortTermRatingDTO);
                        break;
                    }
                case "RECOV_PREL":
                    {
                        var additionalLongTermRatingDTO = GetAdditionalSNPLongTermSecurityRatingDTO("Preliminary Recovery Long-Term Debt Rating",
                            "Preliminary Recovery Outlook/Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalLongTermRatingDTO);

                        var additionalShortTermRatingDTO = GetAdditionalSNPShortTermSecurityRatingDTO("Preliminary Recovery Short-Term Rating",
                            "Preliminary Recovery Credit Watch",
                            snpSecurityRating);
                        ratingDtos.Add(additionalShortTermRatingDTO);
                        break;
                    }
            }
        }

        /// <summary>
        /// Fills rating and effective date from the record's LongTerm fields and tags the DTO LT.
        /// It keeps the record's own group code, which is never STANDARD or SPUR here, so the
        /// placeholder lookups cannot pick it up.
        /// </summary>
        private static SNPSecurityRatingDTO GetAdditionalSNPLongTermSecurityRatingDTO(string ratingDescription, string outlookCreditWatchDescription, SNPSecurityRating snpSecurityRating)
        {
            return new SNPSecurityRatingDTO
            {
                RatingDescription = ratingDescription,
                Rating = snpSecurityRating.LongTermRating,
                RatingEffectiveDate = snpSecurityRating.LongTermRatingDate,
                RatingGroupCode = snpSecurityRating.RatingGroupCode,
                Outlook = snpSecurityRating.Outlook,
                OutlookDate = snpSecurityRating.OutlookDate,
                LatestFileDateTime = snpSecurityRating.LatestFileDateTime,
                CreditWatch = snpSecurityRating.CreditWatch,
                CreditWatchDate = snpSecurityRating.CreditWatchDate,
                RatingType = "LT",
                OutlookCreditWatchDescription = outlookCreditWatchDescription
            };
        }

        /// <summary>
        /// This is the short-term counterpart: it copies the same outlook and credit watch fields,
        /// but takes rating and effective date from the ShortTerm fields and tags the DTO ST.
        /// </summary>
        private static SNPSecurityRatingDTO GetAdditionalSNPShortTermSecurityRatingDTO(string ratingDescription, string outlookCreditWatchDescription, SNPSecurityRating snpSecurityRating)
        {
            return new SNPSecurityRatingDTO
            {
                RatingDescription = ratingDescription,
                RatingGroupCode = snpSecurityRating.RatingGroupCode,
                Outlook = snpSecurityRating.Outlook,
                OutlookDate = snpSecurityRating.OutlookDate,
                CreditWatch = snpSecurityRating.CreditWatch,
                CreditWatchDate = snpSecurityRating.CreditWatchDate,
                LatestFileDateTime = snpSecurityRating.LatestFileDateTime,
                RatingType = "ST",
                Rating = snpSecurityRating.ShortTermRating,
                RatingEffectiveDate = snpSecurityRating.ShortTermRatingDate,
                OutlookCreditWatchDescription = outlookCreditWatchDescription
            };
        }

        /// <summary>
        /// Only the first record of each group is used, and later STANDARD or SPUR records are
        /// ignored. When a group has no record, its two placeholders keep only their descriptions,
        /// keys and DefaultRating.
        /// </summary>
        private static void MapDefaultRatings(IEnumerable<SNPSecurityRatingDTO> ratingDtos, IEnumerable<SNPSecurityRating> ratings)
        {
            var standardRating = ratings.FirstOrDefault(r => r.RatingGroupCode == "STANDARD");
            if (standardRating != null)
            {
                MapStandardLongTerm(standardRating, ratingDtos);

                MapStandardShortTerm(standardRating, ratingDtos);
            }

            var underlyingRating = ratings.FirstOrDefault(r => r.RatingGroupCode == "SPUR");
            if (underlyingRating != null)
            {
                MapUnderlyingLongTerm(underlyingRating, ratingDtos);

                MapUnderlyingShortTerm(underlyingRating, ratingDtos);
            }
        }

        private static void MapUnderlyingLongTerm(SNPSecurityRating standard, IEnumerable<SNPSecurityRatingDTO> ratingDtos)
        {
            // This requires the list to hold a SPUR/LT placeholder. Otherwise FirstOrDefault
            // returns null and the next assignment throws NullReferenceException.
            var dtoRating = ratingDtos.FirstOrDefault(r => r.RatingGroupCode == "SPUR" && r.RatingType == "LT");

            dtoRating.Rating = standard.LongTermRating;
            dtoRating.RatingEffectiveDate = standard.LongTermRatingDate;
            dtoRating.Outlook = standard.Outlook;
            dtoRating.OutlookDate = standard.OutlookDate;
            dtoRating.LatestFileDateTime = standard.LatestFileDateTime;
            dtoRating.CreditWatch = standard.CreditWatch;
            dtoRating.CreditWatchDate = standard.CreditWatchDate;
        }

        private static void MapUnderlyingShortTerm(SNPSecurityRating standard, IEnumerable<SNPSecurityRatingDTO> ratingDtos)
        {
            // Outlook and OutlookDate are not copied, so this placeholder carries only the
            // record's short-term rating and credit watch data.
            var dtoRating = ratingDtos.FirstOrDefault(r => r.RatingGroupCode == "SPUR" && r.RatingType == "ST");

            dtoRating.Rating = standard.ShortTermRating;
            dtoRating.RatingEffectiveDate = standard.ShortTermRatingDate;
            dtoRating.LatestFileDateTime = standard.LatestFileDateTime;
            dtoRating.CreditWatch = standard.CreditWatch;
            dtoRating.CreditWatchDate = standard.CreditWatchDate;
        }

        private static void MapStandardLongTerm(SNPSecurityRating standard, IEnumerable<SNPSecurityRatingDTO> ratingDtos)
        {
            // This relies on the STANDARD/LT placeholder created in SetDefaultRatings; a null
            // result would make the assignments throw.
            var dtoRating = ratingDtos.FirstOrDefault(r => r.RatingGroupCode == "STANDARD" && r.RatingType == "LT");

            dtoRating.Rating = standard.LongTermRating;
            dtoRating.RatingEffectiveDate = standard.LongTermRatingDate;
            dtoRating.Outlook = standard.Outlook;
            dtoRating.OutlookDate = standard.OutlookDate;
            dtoRating.LatestFileDateTime = standard.LatestFileDateTime;
            dtoRating.CreditWatch = standard.CreditWatch;
            dtoRating.CreditWatchDate = standard.CreditWatchDate;
        }

        private static void MapStandardShortTerm(SNPSecurityRating standard, IEnumerable<SNPSecurityRatingDTO> ratingDtos)
        {
            // As with the underlying short-term entry, the outlook fields are left unset here.
            var dtoRating = ratingDtos.FirstOrDefault(r => r.RatingGroupCode == "STANDARD" && r.RatingType == "ST");

            dtoRating.LatestFileDateTime = standard.LatestFileDateTime;
            dtoRating.Rating = standard.ShortTermRating;
            dtoRating.RatingEffectiveDate = standard.ShortTermRatingDate;
            dtoRating.CreditWatch = standard.CreditWatch;
            dtoRating.CreditWatchDate = standard.CreditWatchDate;
        }

        /// <summary>
        /// A new list is built on every call, so a caller can change its result without affecting
        /// later calls. The order here fixes the order of the first four output items.
        /// </summary>
        private static List<SNPSecurityRatingDTO> SetDefaultRatings()
        {
            var ratingDtos = new List<SNPSecurityRatingDTO>
            {
                new SNPSecurityRatingDTO
                {
                    // DefaultRating marks the four fixed entries; the appended additional DTOs do
                    // not set it.
                    RatingDescription = "Long-Term Debt Rating",
                    OutlookCreditWatchDescription = "Outlook/Credit Watch",
                    RatingGroupCode = "STANDARD",
                    RatingType = "LT",
                    DefaultRating = true
                },
                new SNPSecurityRatingDTO
                {
                    RatingDescription = "Underlying Maturity Long-Term Debt Rating",
                    OutlookCreditWatchDescription = "Underlying Outlook/Credit Watch",
                    RatingGroupCode = "SPUR",
                    RatingType = "LT",
                    DefaultRating = true
                },
                new SNPSecurityRatingDTO
                {
                    RatingDescription = "Short-Term Rating",
                    OutlookCreditWatchDescription = "Credit Watch",
                    RatingGroupCode = "STANDARD",
                    RatingType = "ST",
                    DefaultRating = true
                },
                new SNPSecurityRatingDTO
                {
                    RatingDescription = "Underlying Maturity Short-Term Debt Rating",
                    OutlookCreditWatchDescription = "Underlying Credit Watch",
                    RatingGroupCode = "SPUR",
                    RatingType = "ST",
                    DefaultRating = true
                }
            };
            return ratingDtos;
        }
    }
}
