/*
 * Contract for one offering recorded on a G-37 ballot submission, keyed by submission and
 * transaction IDs, with issuer, issue, selection date and a read-only approval value.
 */
using System;

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37BallotOffering
    {
        string TransactionId { get; set; }
        string SubmissionId { get; set; }
        string G37BallotOfferingId { get; set; }
        DateTime UpateDate { get; set; }
        string UpdateUser { get; set; }
        string FullIssuerName { get; set; }
        string FullIssueDesc { get; set; }
        DateTime? SelectionDate { get; set; }

        string BallotApprovedOffering { get; }
    }
}
