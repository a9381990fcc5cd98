/*
 * Serializable contribution row for IG37Contribution, keyed by its own id plus the transaction and
 * submission it belongs to. It carries the official, the location, the amount, the contributor
 * category and exemption details, holds no logic, and is excluded from coverage measurement.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorroRen.Business.Utility;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37Contribution : IG37Contribution
    {
        public string ContributionId { get; set; }
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string State { get; set; }
        public string NameOfIssuerOfficial { get; set; }
        public string TitleOfIssuerOfficial { get; set; }
        public string City { get; set; }
        public decimal ContributionAmount { get; set; }
        public string ContributorCategory { get; set; }
        public string Text { get; set; }
        public bool IsFileSubmission { get; set; }
        public bool IsExempted { get; set; }
        public string MSRBID { get; set; }
        public string G37_Documnet_ID { get; set; }
        public string County { get; set; }
        public string OtherPoliticalSubdivision { get; set; }
        /// <summary>
        /// Null when no exemption date is recorded. IsExempted is a separate flag, and nothing here
        /// ties it to this value.
        /// </summary>
        public DateTime? ExemptionDate { get; set; }
    }
}
