/*
 * Holds one bond-ballot contribution reported in a G37 submission: the campaign and its location,
 * the amount, the contributor category id and name, an optional date, and an optional
 * reimbursement party and amount.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37BondBallotContribution : IG37BondBallotContribution
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string G37BondBallotContributionId { get; set; }
        public string State { get; set; }
        public string NameBondBallotInitCampaign { get; set; }
        public string CityCountyOrPoliticalSubdivision { get; set; }
        /// <summary>
        /// ContributionAmount is a non-nullable decimal, so an unset value reads as 0, unlike
        /// ReimbursementAmount, which stays null.
        /// </summary>
        public decimal ContributionAmount { get; set; }
        public string G37ContributorCategoryId { get; set; }
        public string G37ContributorCategoryName { get; set; }
        public DateTime? ContributionDate { get; set; }
        public string NameOfIssuingEntity { get; set; }
        public string ReimbursementPartyName { get; set; }
        public decimal? ReimbursementAmount { get; set; }


        public DateTime UpateDate { get; set; }
        public string UpdateUser { get; set; }

        /// <summary>
        /// City, County and OtherPoliticalSubdivision sit alongside the combined
        /// CityCountyOrPoliticalSubdivision field, and nothing here keeps them in step.
        /// </summary>
        public string City { get; set; }
        public string County { get; set; }
        public string OtherPoliticalSubdivision { get; set; }
        public string ContributionCategory { get; set; }
        public string ContributionId { get; set; }
    }
}
