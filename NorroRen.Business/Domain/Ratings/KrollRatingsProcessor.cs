/*
 * Fetches Kroll rating details for a CUSIP through the injected service, converts them to DTOs,
 * and derives display data from the DTO list. GetKrollRatings feeds ToDtos, which maps each detail
 * through ToDto and trims the rating with CleanRating. The other public methods take that DTO list
 * as input and hold no state besides the service reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using SecurityMaster.Contracts.Kroll;
using NorroRen.Business.DataAccess.WS;
using NorroRen.Business.DTO;

namespace NorroRen.Business.Domain.Ratings
{
	public class KrollRatingsProcessor : IKrollRatingsProcessor
	{
		private readonly IKrollRatingWS _ratingWs;

		public KrollRatingsProcessor(IKrollRatingWS ratingWs)
		{
			_ratingWs = ratingWs;
		}

		/// <summary>
		/// Parameterless route that builds a concrete KrollRatingWS; the other constructor accepts
		/// any IKrollRatingWS, so a stub can be passed in.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public KrollRatingsProcessor() : this(new KrollRatingWS()) {}

		public List<KrollRatingDTO> GetKrollRatings(string cusip)
		{
			return ToDtos(_ratingWs.GetDetailRatings(cusip));
		}

		/// <summary>
		/// Always returns exactly four entries in a fixed order: Insured LTCR, Underlying LTCR,
		/// Insured STCR, Underlying STCR. Find takes the first match per slot, so later duplicates
		/// are dropped, and an empty slot gets a new DTO with only category and type set.
		/// </summary>
		public List<KrollRatingDTO> GetDefaultCurrentRatings(List<KrollRatingDTO> currentRatings)
		{
			var insuredLongTerm =
				currentRatings.Find(c => c.RatingCategory == "Insured" && c.RatingType == "LTCR");
			var underlyingLongTerm = currentRatings.Find(
				c => c.RatingCategory == "Underlying" && c.RatingType == "LTCR");
			var insuredShortTerm = currentRatings.Find(
				c => c.RatingCategory == "Insured" && c.RatingType == "STCR");
			var underlyingShortTerm = currentRatings.Find(
				c => c.RatingCategory == "Underlying" && c.RatingType == "STCR");

			var currentRatingList = new List<KrollRatingDTO>
				{
					insuredLongTerm ?? new KrollRatingDTO {RatingCategory = "Insured", RatingType = "LTCR"},
					underlyingLongTerm ?? new KrollRatingDTO {RatingCategory = "Underlying", RatingType = "LTCR"},
					insuredShortTerm ?? new KrollRatingDTO {RatingCategory = "Insured", RatingType = "STCR"},
					underlyingShortTerm ?? new KrollRatingDTO {RatingCategory = "Underlying", RatingType = "STCR"}
				};
			
			return currentRatingList;
		}

		public List<KrollRatingDTO> GetAdditionalCurrentRatings(List<KrollRatingDTO> currentRatings)
		{
			var programmaticLongTerm =
				currentRatings.Find(c => c.RatingCategory == "Programmatic" && c.RatingType == "LTCR");
			var programmaticShortTerm =
				currentRatings.Find(c => c.RatingCategory == "Programmatic" && c.RatingType == "STCR");
			var bankEnhancedLongTerm =
				currentRatings.Find(c => c.RatingCategory == "Bank Enhanced" && c.RatingType == "LTCR");
			var bankEnhancedShortTerm =
				currentRatings.Find(c => c.RatingCategory == "Bank Enhanced" && c.RatingType == "STCR");

			// These slots appear only if at least one exists; then all four are returned with
			// blanks filling gaps, so a lone Bank Enhanced STCR yields three blanks plus that
			// rating.
			if (programmaticLongTerm == null && programmaticShortTerm == null && bankEnhancedLongTerm == null
				&& bankEnhancedShortTerm == null)
				return new List<KrollRatingDTO>();

			var additionalCurrentRatings = new List<KrollRatingDTO>
				{
					programmaticLongTerm
						?? new KrollRatingDTO {RatingCategory = "Programmatic", RatingType = "LTCR"},
					programmaticShortTerm
						?? new KrollRatingDTO {RatingCategory = "Programmatic", RatingType = "STCR"},
					bankEnhancedLongTerm
						?? new KrollRatingDTO {RatingCategory = "Bank Enhanced", RatingType = "LTCR"},
					bankEnhancedShortTerm
						?? new KrollRatingDTO {RatingCategory = "Bank Enhanced", RatingType = "STCR"}
				};
			
			return additionalCurrentRatings;
		}

		public List<KrollRatingDTO> ToDtos(List<KrollRatingDetail> details)
		{
			return details.Select(ToDto).ToList();
		}

		/// <summary>
		/// A null detail maps to null, so ToDtos keeps a null entry in its position rather than
		/// skipping it.
		/// </summary>
		public KrollRatingDTO ToDto(KrollRatingDetail detail)
		{
			if (detail != null)
				return new KrollRatingDTO
					{
						Cusip = detail.Cusip,
						RatingCategory = detail.RatingCategory,
						Rating = CleanRating(detail.Rating),
						EffectiveDate = detail.EffectiveDate,
						RatingType = detail.RatingType,
						Outlook = detail.Outlook,
						OutlookDate = detail.OutlookDate,
						Watch = detail.Watch,
						WatchDate = detail.WatchDate,
						WebUrl = detail.WebUrl,
						FileDateTime = detail.FileDateTime
							
					};
			return null;
		}

		public static string CleanRating(string origValue)
		{
			if (string.IsNullOrEmpty(origValue))
			{
				return origValue;
			}

			// Cuts from the first opening parenthesis on, so "AA(sf)" becomes "AA", a space before
			// the parenthesis is kept, and a value starting with "(" becomes empty.
			int charIndex = origValue.IndexOf("(");
			if (charIndex < 0)
			{
				return origValue;
			}

			return origValue.Substring(0, charIndex);
		}

		public string ResearchUrlText(List<KrollRatingDTO> krollRatings)
		{
			// Only DTOs with a non-blank WebUrl count; the newest FileDateTime wins, and on equal
			// times the earlier list entry wins because OrderByDescending is stable.
			var krollRating = krollRatings.FindAll(r => !string.IsNullOrWhiteSpace(r.WebUrl))
			                          .OrderByDescending(o => o.FileDateTime).FirstOrDefault();

			if (krollRating != null) return krollRating.WebUrl;
			return string.Empty;
		}

		public string LastUpdatedText(List<KrollRatingDTO> krollRatings)
		{
			// Max over nullable dates skips nulls and gives null for an empty list or all-null
			// dates, which leads to the empty string below.
			var lastUpdated = krollRatings.Select(s => s.FileDateTime).Max();

			if(lastUpdated.HasValue)
				return string.Format("Last Updated: {0:MM/dd/yyyy} @ {1} ET", lastUpdated.Value,
									lastUpdated.Value.ToLongTimeString());

			return string.Empty;
		}
	}
}
