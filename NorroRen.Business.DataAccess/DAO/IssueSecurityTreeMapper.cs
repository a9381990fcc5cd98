/*
 * Builds the Issue/Security model tree from flat SecurityIssueDTO rows and merges security-master
 * data into securities that already exist. The list overload walks the rows in order and starts a
 * new Issue whenever the issue key changes. It maps each row to a Security through the
 * two-argument ToModel, which fills a blank Security or, when Cusip9 is already set, merges into
 * it. Helper methods derive the CUSIP, check digit, ratings and fallback offering price, and
 * GetIssueFromSecurityIssueDTO gives every Issue it builds a fresh GUID.
 */
using System;
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DTO;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.Business.DataAccess.DAO
{
	public class IssueSecurityTreeMapper
	{
		/// <summary>
		/// Rows must arrive grouped by issue, because only a change from the previous row's IssueId
		/// or IssueHash starts a new Issue. The same key appearing again later produces a second
		/// Issue. Empty input returns an empty list.
		/// </summary>
		public static List<Issue> ToModel(List<SecurityIssueDTO> securityIssues)
		{
			var issueResults = new List<Issue>();
			Issue currentIssue = null;

			string issueId = null;
			string issueHash = null;
			foreach (var securityIssueDTO in securityIssues)
			{
				// && binds tighter than ||, so after the first row, a row whose IssueId and
				// IssueHash are both empty never starts an Issue and joins the current one.
				// Example: keys A, A, (empty), B give two Issues, the first holding three
				// securities.
				if (currentIssue == null
				    || (securityIssueDTO.IssueId != issueId
				        || securityIssueDTO.IssueHash != issueHash)
				        && (!string.IsNullOrEmpty(securityIssueDTO.IssueId) || !string.IsNullOrEmpty(securityIssueDTO.IssueHash)))
				{
					issueId = securityIssueDTO.IssueId;
					issueHash = securityIssueDTO.IssueHash;
					currentIssue = GetIssueFromSecurityIssueDTO(securityIssueDTO);
					issueResults.Add(currentIssue);
				}

				var security = ToModel(securityIssueDTO);
				currentIssue.Securities.Add(security);
				// The SubmitterSecurity carries this group's IssueGuid, while security.Issue is a
				// separate Issue built by the two-argument ToModel with its own GUID.
				currentIssue.SubmitterSecurities.Add(new SubmitterSecurity(security).WithIssueGuid(currentIssue.IssueGuid));
			}

			return issueResults;
		}

		public static Security ToModel(SecurityIssueDTO securityIssueDTO)
		{
			return ToModel(new Security(), securityIssueDTO);
		}

		/// <summary>
		/// Returns null for a null DTO. An empty Cusip9 on the passed Security selects the
		/// first-time branch, which copies every identifying field. A non-empty Cusip9 selects the
		/// merge branch, which keeps some values already on the Security and refreshes the issue
		/// details.
		/// </summary>
		public static Security ToModel(Security security, SecurityIssueDTO securityIssueDTO)
		{
			if (securityIssueDTO != null)
			{
				security.InSubmission = securityIssueDTO.InSubmission;

				if (string.IsNullOrEmpty(security.Cusip9))
				{
					// A row counts as an original CUSIP unless it names a different original
					// refunded CUSIP, and only then are user-entered amounts and prices used.
					if (IsOriginalCusip(securityIssueDTO))
						{
						security.MaturityPrincipalAmount = securityIssueDTO.MaturityPrincipalAmountUser ?? securityIssueDTO.PrincipalAmountSM;
						// A NIIDS price or yield blocks both the user price and the
						// security-master price, so InitialOfferingPrice stays unset and the NIIDS
						// values are copied below.
						if (securityIssueDTO.NiidsInitialOfferingPrice == null &&
							securityIssueDTO.NiidsInitialOfferingYield == null)
						{
							if (securityIssueDTO.InitialOfferingPriceUser != null)
							{
								security.InitialOfferingPrice = securityIssueDTO.InitialOfferingPriceUser;
								// Marks that the price came from the submission rather than the
								// security master.
								security.InitialOfferingPriceFromSub = true;
							}
							else
							{
								security.InitialOfferingPrice = GetInitialOfferingPriceFromSecurityMaster(securityIssueDTO);
							}
						}
						security.NiidsInitialOfferingPrice = securityIssueDTO.NiidsInitialOfferingPrice;
						security.NiidsInitialOfferingYield = securityIssueDTO.NiidsInitialOfferingYield;
					}
					else
					{
						// Non-original securities ignore user values and take both amount and
						// price from the security master.
						security.MaturityPrincipalAmount = securityIssueDTO.PrincipalAmountSM;
						security.InitialOfferingPrice = GetInitialOfferingPriceFromSecurityMaster(securityIssueDTO);
					}


					security.OriginalCusip9OfRefundedSecurity = securityIssueDTO.OriginalCusip9OfRefundedSecurity;
					security.NewCusip9OfRefundedSecurity = securityIssueDTO.NewCusip9OfRefundedSecurity;
					security.NewCusip9OfUnrefundedBalance = securityIssueDTO.NewCusip9OfUnrefundedBalance;

					security.UnderwrittenStatus = securityIssueDTO.UnderWrittenStatus;
					security.ClosingDate = securityIssueDTO.ClosingDate;
					security.Cusip6 = securityIssueDTO.Cusip6;
					// Cusip9 is set only here, so a Security passed back in later takes the merge
					// branch.
					MapCusip9(security, securityIssueDTO);


					// Each call builds a new Issue with a new GUID.
					security.Issue = GetIssueFromSecurityIssueDTO(securityIssueDTO);
				}
				else
				{
					if (security.IsOriginalCusip)
					{
						// An amount already on the Security wins, and the security-master amount
						// fills only a null.
						security.MaturityPrincipalAmount = security.MaturityPrincipalAmount ?? securityIssueDTO.PrincipalAmountSM;
						// Holds ReofferingPrice when present, else ReofferingYield.
						var reofferingYield = securityIssueDTO.ReofferingPrice != null ? (double?)securityIssueDTO.ReofferingPrice : securityIssueDTO.ReofferingYield;
						// Filled only when no price of any source is on the Security yet.
						if (security.InitialOfferingPrice == null
						    && security.NiidsInitialOfferingPrice == null
						    && security.NiidsInitialOfferingYield == null)
						{
							security.InitialOfferingPrice = reofferingYield;
						}
					}
					else
					{
						security.MaturityPrincipalAmount = securityIssueDTO.PrincipalAmountSM;
						security.InitialOfferingPrice = GetInitialOfferingPriceFromSecurityMaster(securityIssueDTO);
					}

					// The merge branch may receive a Security without an Issue, so one is created
					// before the assignments below dereference it.
					if (security.Issue == null)
					{
						var issue = new Issue();
						security.Issue = issue;
					}

					// The CSB state wins unless it is empty, in which case the user-entered state
					// is used.
					security.Issue.StateCSB = string.IsNullOrEmpty(securityIssueDTO.StateCSB) ? securityIssueDTO.StateUser : securityIssueDTO.StateCSB;
					security.Issue.IssuerName = securityIssueDTO.IssuerNameSM;
					security.Issue.DatedDate = securityIssueDTO.DatedDateKBS ?? securityIssueDTO.DatedDateCSB;
					security.Issue.IssueName = securityIssueDTO.IssueDescriptionSM;
					security.Issue.FormalAwardDateTime = securityIssueDTO.FormalAwardSaleDateTime;
					security.Issue.FirstExecutionDateTime = securityIssueDTO.FirstExecutionDateAndTime;
				}

				security.MaturityDescription = securityIssueDTO.SecurityDescriptionCSB;
				// KBS values take precedence over CSB, and the coupon below follows the same
				// order.
				security.MaturityDate = securityIssueDTO.MaturityDateKBS ?? securityIssueDTO.MaturityDateCSB;
				security.DatedDate = securityIssueDTO.DatedDateKBS ?? securityIssueDTO.DatedDateCSB;
				security.InterestRate = securityIssueDTO.CouponKBS != null ? (double?)securityIssueDTO.CouponKBS : securityIssueDTO.CouponCSB;
				// Must come after both branches, since it copies the MaturityPrincipalAmount they
				// chose.
				security.OriginalSize = security.MaturityPrincipalAmount;
				security.CouponKbs = securityIssueDTO.CouponKBS;
				// The snapshot keeps the raw DTO values rather than the KBS/CSB fallbacks. For
				// example, a null MaturityDateKBS stays null here even when MaturityDate took the
				// CSB date.
				security.SnapshotValues.MaturityDateKbs = securityIssueDTO.MaturityDateKBS;
				security.SnapshotValues.PrincipalAmount = securityIssueDTO.PrincipalAmountSM;
				security.SnapshotValues.DatedDateKbs = securityIssueDTO.DatedDateKBS;

				security.CusipIssueCode = securityIssueDTO.CusipIssue;
				security.InterestRateType = securityIssueDTO.InterestRateType;

				security.CusipCheckDigit = GetCheckDigit(securityIssueDTO);
				// In the merge branch, existing ratings survive because MapRating fills only empty
				// ones.
				MapRating(security, securityIssueDTO);

				security.WebAnalytics1 = securityIssueDTO.WebAnalytics1;
				security.WebAnalytics2 = securityIssueDTO.WebAnalytics2;
				security.WebAnalytics3 = securityIssueDTO.WebAnalytics3;
			}
			else
			{
				return null;
			}
			return security;
		}

		/// <summary>
		/// A full Cusip from the DTO wins. Otherwise the value is assembled from Cusip6, CusipIssue
		/// and CheckDigit, with nulls formatting as empty, and is kept only if CusipValidator
		/// accepts it; if not, Cusip9 becomes null.
		/// </summary>
		private static void MapCusip9(Security security, SecurityIssueDTO securityIssueDTO)
		{
			if (!string.IsNullOrEmpty(securityIssueDTO.Cusip))
			{
				security.Cusip9 = securityIssueDTO.Cusip;
				return;
			}

			var cusip = string.Format("{0}{1}{2}", securityIssueDTO.Cusip6, securityIssueDTO.CusipIssue,
				securityIssueDTO.CheckDigit);
			security.Cusip9 = CusipValidator.IsValidCusip9(cusip, true) ? cusip : null;
		}

		/// <summary>
		/// Each agency's rating and numeric value are copied as a pair, and only when the
		/// Security's rating text is empty, so a rating set earlier is never overwritten.
		/// </summary>
		private static void MapRating(Security security, SecurityIssueDTO securityIssueDTO)
		{
			if (string.IsNullOrEmpty(security.FitchRating))
			{
				security.FitchRating = securityIssueDTO.FitchRating;
				security.FitchRatingValue = securityIssueDTO.FitchRatingValue;
			}

			if (string.IsNullOrEmpty(security.SnpRating))
			{
				security.SnpRating = securityIssueDTO.SnpRating;
				security.SnpRatingValue = securityIssueDTO.SnpRatingValue;
			}

			if (string.IsNullOrEmpty(security.KrollRating))
			{
				security.KrollRating = securityIssueDTO.KrollRating;
				security.KrollRatingValue = securityIssueDTO.KrollRatingValue;
			}

			if (string.IsNullOrEmpty(security.MoodysRating))
			{
				security.MoodysRating = securityIssueDTO.MoodysRating;
				security.MoodysRatingValue = securityIssueDTO.MoodysRatingValue;
			}
		}

		/// <summary>
		/// Returns the first non-null of reoffering price, reoffering yield, priced-to-call price
		/// and priced-to-call yield. For example, a null price and a yield of 3.25 give 3.25; all
		/// four null give null.
		/// </summary>
		public static double? GetInitialOfferingPriceFromSecurityMaster(SecurityIssueDTO securityIssueDTO)
		{
			return securityIssueDTO.ReofferingPrice ??
			       securityIssueDTO.ReofferingYield ??
			       securityIssueDTO.PricedToCallPrice ?? 
			       securityIssueDTO.PricedToCallYield;
		}

		private static bool IsOriginalCusip(SecurityIssueDTO securityIssueDTO)
		{
			// True when no original refunded CUSIP is given or when it equals the row's own Cusip.
			return securityIssueDTO.Cusip == securityIssueDTO.OriginalCusip9OfRefundedSecurity || string.IsNullOrEmpty(securityIssueDTO.OriginalCusip9OfRefundedSecurity);
		}

		private static string GetCheckDigit(SecurityIssueDTO securityIssueDTO)
		{
			// A supplied CheckDigit is returned as is, and so is a null or empty one when there is
			// no Cusip. Otherwise the digit comes from CusipValidator, and null is returned if
			// ValidateLastDigit fails.
			if (string.IsNullOrEmpty(securityIssueDTO.CheckDigit) && !string.IsNullOrEmpty(securityIssueDTO.Cusip))
			{
				var cusipValidator = new CusipValidator(securityIssueDTO.Cusip);
				if (cusipValidator.ValidateLastDigit())
				{
					return cusipValidator.CheckDigit.ToString();
				}
			}
			else
			{
				return securityIssueDTO.CheckDigit;
			}
			return null;
		}

		private static Issue GetIssueFromSecurityIssueDTO(SecurityIssueDTO securityIssueDTO)
		{
			Issue issue = new Issue();

			issue.LegalIssueDescription = securityIssueDTO.LegalIssueDescription;
			issue.LegalIssuerName = securityIssueDTO.LegalIssuerName;
			issue.State = string.IsNullOrEmpty(securityIssueDTO.StateCSB) ? securityIssueDTO.StateUser : securityIssueDTO.StateCSB;
			issue.IssuerName = securityIssueDTO.IssuerNameSM;
			issue.IssueId = securityIssueDTO.IssueId;
			issue.IssueHashId = securityIssueDTO.IssueHash;
			issue.Cusip6 = securityIssueDTO.Cusip6;
			// Uses the issue-level dated date, unlike Security.DatedDate, which prefers KBS and
			// then CSB.
			issue.DatedDate = securityIssueDTO.DatedDateIssue;
			// A new GUID is generated per call, so two Issues built from the same row still get
			// different IssueGuids.
			issue.IssueGuid = Guid.NewGuid().ToString();
			issue.ExpectedClosingDate = securityIssueDTO.ClosingDate;
			issue.TransactionId = securityIssueDTO.TransactionId;
			issue.SubmissionId = securityIssueDTO.SubmissionId;
			issue.IssueName = securityIssueDTO.IssueDescriptionSM;
			issue.OriginalDatedDate = securityIssueDTO.OriginalDatedDate;
			issue.IssueType = securityIssueDTO.IssueType;
			issue.ChangeInCusipFlag = securityIssueDTO.ChangeInCusipFlag;
			issue.InitialMaturityDate = securityIssueDTO.InitialMaturityDateIssue;
			issue.FinalMaturityDate = securityIssueDTO.FinalMaturityDateIssue;
			issue.SecurityType = securityIssueDTO.SecurityType;
			issue.FormalAwardDateTime = securityIssueDTO.FormalAwardSaleDateTime;
			issue.FirstExecutionDateTime = securityIssueDTO.FirstExecutionDateAndTime;

			return issue;
		}

		/// <summary>
		/// Mutates and returns the passed Security. With a null DTO it is returned unchanged,
		/// because the null from ToModel is discarded.
		/// </summary>
		public static Security MergeSubmittedSecurityWithSecurityMaster(Security security, SecurityIssueDTO securityIssueDTO)
		{
			ToModel(security, securityIssueDTO);
			return security;
		}
	}
}
