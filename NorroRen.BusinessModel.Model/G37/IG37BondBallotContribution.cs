/*
 * Contract for one bond ballot campaign contribution in a G-37 submission: where and to whom it
 * went, its amount, date, contributor category and any reimbursement.
 */
using System;

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37BondBallotContribution
    {
        string TransactionId { get; set; }
        string SubmissionId { get; set; }
        string G37BondBallotContributionId { get; set; }
        string State { get; set; }
        string NameBondBallotInitCampaign { get; set; }
        string CityCountyOrPoliticalSubdivision { get; set; }
        decimal ContributionAmount { get; set; }
        string G37ContributorCategoryId { get; set; }
        /// <summary>
        /// Only the category ID is settable; the category name is read-only and is supplied by the
        /// implementing class.
        /// </summary>
        string G37ContributorCategoryName { get; }
        DateTime? ContributionDate { get; set; }
        string NameOfIssuingEntity { get; set; }
        string ReimbursementPartyName { get; set; }
        /// <summary>
        /// Nullable, so an absent reimbursement is distinct from a zero amount.
        /// </summary>
        decimal? ReimbursementAmount { get; set; }

        DateTime UpateDate { get; set; }
        string UpdateUser { get; set; }

        string City { get; set; }
        string County { get; set; }
        string OtherPoliticalSubdivision { get; set; }
        string ContributionCategory { get; set; }
        string ContributionId { get; set; }
    }
}
