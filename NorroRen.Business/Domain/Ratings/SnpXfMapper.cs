/*
 * Turns a list of S&P detail ratings into display DTOs. ToDTO starts from a fixed set of default
 * rows, fills three of them from input ratings matched by RatingTypeId, then appends rows for four
 * extra type ids, sorted by Priority. ProcessPreliminary is separate and public: it edits the
 * caller's list in place, so its effect on ToDTO depends on calling it first.
 */
using System.Collections.Generic;
using System.Linq;
using SecurityMaster.Contracts.Snp;
using NorroRen.Business.DTO;

namespace NorroRen.Business.Domain.Ratings
{
  public class SnpXfMapper : ISnpXfMapper
  {
    /// <summary>
    /// Default rows always come first, in SetDefaultRatings order, and appear even when no input
    /// rating matches them. Rows built from extra type ids follow. A null list throws in the LINQ
    /// calls.
    /// </summary>
    public List<SNPSecurityRatingDTO> ToDTO(List<SnpDetailRating> ratings)
    {
      var ratingDtos = SetDefaultRatings();

      MapDefaultRatings(ratingDtos, ratings);

      ratingDtos.AddRange(MapAdditionalRatings(ratings));

      return ratingDtos;
    }

    private List<SNPSecurityRatingDTO> MapAdditionalRatings(List<SnpDetailRating> ratings)
    {
      // Only these four ids reach MapAdditionalRating, so reading RatingTypeId.Value there cannot
      // hit a null. Duplicates are kept, one DTO per input rating.
      var additionalRatings = ratings.Where(r => r.RatingTypeId == 278 || r.RatingTypeId == 336 || r.RatingTypeId == 236 || r.RatingTypeId == 189).ToList();
      var ratingDtos = new List<SNPSecurityRatingDTO>();

      foreach (var rating in additionalRatings)
      {
        MapAdditionalRating(ratingDtos, rating);
      }

      // OrderBy is stable, so rows with equal Priority keep their input order.
      return ratingDtos.OrderBy(r => r.Priority).ToList();
    }

    private void MapAdditionalRating(List<SNPSecurityRatingDTO> ratingDtos, SnpDetailRating snpSecurityRating)
    {
      SNPSecurityRatingDTO dto;
      // Every id let through by the filter in MapAdditionalRatings has a case here, so no rating
      // is silently dropped. Any other id would add nothing.
      switch ((int)snpSecurityRating.RatingTypeId.Value)
      {
        case 189:
          dto = GetAdditionalSNPLongTermSecurityRatingDTO("Standard Principal Long-Term Debt Rating", "Standard Principal Outlook/Credit Watch", snpSecurityRating);
          ratingDtos.Add(dto);
          break;
        case 236:
          dto = GetAdditionalSNPLongTermSecurityRatingDTO("School Issuer Credit Rating", "School Issuer Credit Outlook/Credit Watch", snpSecurityRating);
          ratingDtos.Add(dto);
          break;
        case 278:
          dto = GetAdditionalSNPLongTermSecurityRatingDTO("Preliminary Long-Term Debt Rating", "Preliminary Outlook/Credit Watch", snpSecurityRating);
          ratingDtos.Add(dto);
          break;
        case 336:
          dto = GetAdditionalSNPShortTermSecurityRatingDTO("Preliminary Short-Term Rating", "Preliminary Credit Watch", snpSecurityRating);
          ratingDtos.Add(dto);
          break;
      }
    }

    /// <summary>
    /// Same copy as the long-term builder, except RatingType is "ST". The outlook fields are still
    /// copied unfiltered.
    /// </summary>
    private SNPSecurityRatingDTO GetAdditionalSNPShortTermSecurityRatingDTO(string ratingDescription, string outlookCreditWatchDescription, SnpDetailRating snpSecurityRating)
    {
      return new SNPSecurityRatingDTO
      {
        RatingDescription = ratingDescription,
        Outlook = snpSecurityRating.MatOutlook,
        OutlookDate = snpSecurityRating.OutlookDate,
        CreditWatch = snpSecurityRating.MatCreditWatch,
        CreditWatchDate = snpSecurityRating.CreditWatchDate,
        LatestFileDateTime = snpSecurityRating.LastUpdateDate,
        RatingType = "ST",
        Rating = snpSecurityRating.Rating,
        RatingEffectiveDate = snpSecurityRating.RatingDate,
        OutlookCreditWatchDescription = outlookCreditWatchDescription,
        RatingTypeId = (int?)snpSecurityRating.RatingTypeId
      };
    }

    /// <summary>
    /// Copies outlook and credit watch exactly as given. The "NM" filtering in MapStandardLongTerm
    /// does not apply to these rows.
    /// </summary>
    private SNPSecurityRatingDTO GetAdditionalSNPLongTermSecurityRatingDTO(string ratingDescription, string outlookCreditWatchDescription, SnpDetailRating snpSecurityRating)
    {
      return new SNPSecurityRatingDTO
      {
        RatingDescription = ratingDescription,
        Rating = snpSecurityRating.Rating,
        RatingEffectiveDate = snpSecurityRating.RatingDate,
        Outlook = snpSecurityRating.MatOutlook,
        OutlookDate = snpSecurityRating.OutlookDate,
        LatestFileDateTime = snpSecurityRating.LastUpdateDate,
        CreditWatch = snpSecurityRating.MatCreditWatch,
        CreditWatchDate = snpSecurityRating.CreditWatchDate,
        RatingType = "LT",
        OutlookCreditWatchDescription = outlookCreditWatchDescription,
        RatingTypeId = (int?)snpSecurityRating.RatingTypeId
      };
    }

    /// <summary>
    /// The DTO lookups cannot return null, because SetDefaultRatings always creates rows with ids
    /// 130, 131 and 128. If several input ratings share an id, only the first is mapped.
    /// </summary>
    private void MapDefaultRatings(List<SNPSecurityRatingDTO> ratingDtOs, List<SnpDetailRating> ratings)
    {
      var underlyingLongTerm = ratings.FirstOrDefault(r => r.RatingTypeId == 130);

      if (underlyingLongTerm != null)
      {
        MapStandardLongTerm(underlyingLongTerm, ratingDtOs.FirstOrDefault(r => r.RatingTypeId == 130));
      }

      var underlyingShortTerm = ratings.FirstOrDefault(r => r.RatingTypeId == 131);

      if (underlyingShortTerm != null)
      {
        MapStandardShortTerm(underlyingShortTerm, ratingDtOs.FirstOrDefault(r => r.RatingTypeId == 131));
      }

      var maturityLongTerm = ratings.FirstOrDefault(r => r.RatingTypeId == 128);

      if (maturityLongTerm != null)
      {
        MapStandardLongTerm(maturityLongTerm, ratingDtOs.FirstOrDefault(r => r.RatingTypeId == 128));
      }
    }

    /// <summary>
    /// Keeps outlook, credit watch, both, or neither, with "NM" treated like a missing value. For
    /// example, outlook "X" with credit watch null takes the first branch: outlook and its date are
    /// kept and credit watch is cleared. When both are "NM", the later date wins. Equal dates, or a
    /// null date, fail both the &lt; and &gt; tests and fall to the last branch, which clears all
    /// four fields.
    /// </summary>
    public void MapStandardLongTerm(SnpDetailRating standard, SNPSecurityRatingDTO dto)
    {
      if ((standard.MatCreditWatch == null && standard.MatOutlook == "NM") ||
          (standard.MatCreditWatch == "NM" && standard.MatOutlook == "NM" && standard.CreditWatchDate < standard.OutlookDate) ||
          (standard.MatCreditWatch == "NM" && standard.MatOutlook != null && standard.MatOutlook != "NM") ||
          (standard.MatOutlook != null && standard.MatOutlook != "NM" && standard.MatCreditWatch == null))
      {
        dto.Outlook = standard.MatOutlook;
        dto.OutlookDate = standard.OutlookDate;
        dto.CreditWatchDate = null;
        dto.CreditWatch = null;
      }
      else if ((standard.MatCreditWatch == "NM" && standard.MatOutlook == null) ||
               (standard.MatCreditWatch == "NM" && standard.MatOutlook == "NM" && standard.CreditWatchDate > standard.OutlookDate) ||
               ((standard.MatOutlook == "NM" || standard.MatOutlook == null) && standard.MatCreditWatch != null && standard.MatCreditWatch != "NM"))
      {
        dto.Outlook = null;
        dto.OutlookDate = null;
        dto.CreditWatchDate = standard.CreditWatchDate;
        dto.CreditWatch = standard.MatCreditWatch;
      }
      else if (standard.MatOutlook != null && standard.MatOutlook != "NM" && standard.MatCreditWatch != null && standard.MatCreditWatch != "NM")
      {
        dto.Outlook = standard.MatOutlook;
        dto.OutlookDate = standard.OutlookDate;
        dto.CreditWatchDate = standard.CreditWatchDate;
        dto.CreditWatch = standard.MatCreditWatch;
      }
      else
      {
        dto.Outlook = null;
        dto.OutlookDate = null;
        dto.CreditWatchDate = null;
        dto.CreditWatch = null;
      }

      // Rating and dates are copied whichever branch was taken.
      dto.Rating = standard.Rating;
      dto.RatingEffectiveDate = standard.RatingDate;
      dto.LatestFileDateTime = standard.LastUpdateDate;
    }

    /// <summary>
    /// Short-term rows carry no outlook, so only credit watch is copied, with no "NM" filtering.
    /// </summary>
    private void MapStandardShortTerm(SnpDetailRating standard, SNPSecurityRatingDTO dto)
    {
      dto.Rating = standard.Rating;
      dto.RatingEffectiveDate = standard.RatingDate;
      dto.LatestFileDateTime = standard.LastUpdateDate;
      dto.CreditWatch = standard.MatCreditWatch;
      dto.CreditWatchDate = standard.CreditWatchDate;
    }

    /// <summary>
    /// A new list is built on every call, so ToDTO can change these objects without affecting later
    /// calls. The fourth row sets no RatingTypeId, so no lookup in MapDefaultRatings matches it.
    /// </summary>
    private static List<SNPSecurityRatingDTO> SetDefaultRatings()
    {
      var ratingDtOs = new List<SNPSecurityRatingDTO>
      {
        new SNPSecurityRatingDTO
        {
          RatingDescription = "Long-Term Debt Rating",
          OutlookCreditWatchDescription = "Outlook/Credit Watch",
          RatingTypeId = 130,
          RatingType = "LT",
          DefaultRating = true
        },
        new SNPSecurityRatingDTO
        {
          RatingDescription = "Underlying Maturity Long-Term Debt Rating",
          OutlookCreditWatchDescription = "Underlying Outlook/Credit Watch",
          RatingTypeId = 128,
          RatingType = "LT",
          DefaultRating = true
        },
        new SNPSecurityRatingDTO
        {
          RatingDescription = "Short-Term Rating",
          OutlookCreditWatchDescription = "Credit Watch",
          RatingTypeId = 131,
          RatingType = "ST",
          DefaultRating = true
        },
        new SNPSecurityRatingDTO
        {
          RatingDescription = "Underlying Maturity Short-Term Debt Rating",
          OutlookCreditWatchDescription = "Underlying Credit Watch",
          RatingType = "ST",
          DefaultRating = true
        }
      };
      return ratingDtOs;
    }

    /// <summary>
    /// If any rating with id 130, 131 or 128 exists, every rating with id 278 or 336 is removed,
    /// and those ids then add no rows in MapAdditionalRatings. Rows with ids 236 and 189 are never
    /// removed.
    /// </summary>
    public List<SnpDetailRating> ProcessPreliminary(List<SnpDetailRating> ratings)
    {
      var standardRatings = ratings.FindAll(s =>
        s.RatingTypeId == 130 ||
        s.RatingTypeId == 131 ||
        s.RatingTypeId == 128);

      if (standardRatings.Count > 0)
      {
        ratings.RemoveAll(s => s.RatingTypeId == 278 || s.RatingTypeId == 336);
      }

      // This is the same list instance that was passed in, now changed. It is not a copy.
      return ratings;
    }
  }
}
