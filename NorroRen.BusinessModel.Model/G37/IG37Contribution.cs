/*
 * Declares the data contract for one contribution record in a G37 submission. It links the record
 * to a transaction and a submission, and holds amount, official, location and exemption fields.
 */
#region
using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37Contribution
    {
        String ContributionId { get; set; }
        String TransactionId { get; set; }
        String SubmissionId { get; set; }
        string State { get; set; }
        string NameOfIssuerOfficial { get; set; }
        String TitleOfIssuerOfficial { get; set; }
        String City { get; set; }
        decimal ContributionAmount { get; set; }
        String ContributorCategory { get; set; }
        String Text { get; set; }
        bool IsFileSubmission { get; set; }
        bool IsExempted { get; set; }
        string MSRBID { get; set; }
        string G37_Documnet_ID { get; set; }
        /// <summary>
        /// Nullable, so a contribution can carry no exemption date, and nothing here ties it to
        /// IsExempted.
        /// </summary>
        DateTime? ExemptionDate { get; set; }
        string County { get; set; }
        string OtherPoliticalSubdivision { get; set; }
    }
}
