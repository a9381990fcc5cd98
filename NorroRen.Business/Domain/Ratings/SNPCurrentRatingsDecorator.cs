/*
 * Prunes preliminary S&P ratings from the caller's list in place when a matching final rating
 * exists; the list reference is kept, so the caller sees removals after Process.
 */
using System.Collections.Generic;
using System.Linq;
using NorroRen.BusinessModel.Model.Ratings;

namespace NorroRen.Business.Domain.Ratings
{
	public class SNPCurrentRatingsDecorator
	{
		private readonly List<SNPSecurityRating> _ratings;

		public SNPCurrentRatingsDecorator(List<SNPSecurityRating> ratings)
		{
			_ratings = ratings;
		}

		public void Process()
		{
			ProcessPreliminary();
			ProcessRecoveryPreliminary();
		}

		private void ProcessPreliminary()
		{
			// Only the first PRELIMINRY entry is removed, and only if a SPUR, STANDARD or
			// BLERS_REC rating exists.
			var preliminaryRating = _ratings.Where(r => r.RatingGroupCode == "PRELIMINRY").FirstOrDefault();
			if (preliminaryRating != null)
			{
				var otherRatings =
					_ratings.Where(
						r =>
						r.RatingGroupCode == "SPUR" || r.RatingGroupCode == "STANDARD" || r.RatingGroupCode == "BLERS_REC").
						ToList();
				if (otherRatings.Count > 0)
				{
					_ratings.Remove(preliminaryRating);
				}
			}
		}

		private void ProcessRecoveryPreliminary()
		{
			// Neither step touches codes the other checks, so running this after
			// ProcessPreliminary does not change its outcome.
			var preliminaryRating = _ratings.Where(r => r.RatingGroupCode == "RECOV_PREL").FirstOrDefault();
			if (preliminaryRating != null)
			{
				var recoveryRating =
					_ratings.Where(
						r =>
						r.RatingGroupCode == "BLERS_REC").ToList();
				if (recoveryRating.Count > 0)
				{
					_ratings.Remove(preliminaryRating);
				}
			}
		}
	}
}
