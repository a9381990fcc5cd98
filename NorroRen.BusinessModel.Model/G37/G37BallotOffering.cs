/*
 * Holds one ballot-approved offering from a G37 submission and builds its display text from the
 * issuer name, the issue description and an optional selection date.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37BallotOffering : IG37BallotOffering
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string G37BallotOfferingId { get; set; }
        public string FullIssuerName { get; set; }
        public string FullIssueDesc { get; set; }
        public DateTime? SelectionDate { get; set; }
        public DateTime UpateDate { get; set; }
        public string UpdateUser { get; set; }
        public string BallotApprovedOffering
        {
            get
            {
                // If both names are present, they are joined as "Issuer, Description"; if either
                // is empty, the other is used alone. If both are empty, FullIssueDesc is used as
                // is, even when null.
                string ballotApprovedOffering;
                if (string.IsNullOrEmpty(FullIssuerName))
                    ballotApprovedOffering = FullIssueDesc;
                else if (string.IsNullOrEmpty(FullIssueDesc))
                    ballotApprovedOffering = FullIssuerName;
                else
                    ballotApprovedOffering = string.Format("{0}, {1}", FullIssuerName, FullIssueDesc);

                // With a selection date, the text gains " selected on " followed by the date as
                // MM/dd/yyyy; without one, it is returned unchanged.
                if (SelectionDate != null)
                    return string.Format("{0} selected on {1}", ballotApprovedOffering, SelectionDate.Value.ToString("MM/dd/yyyy"));
                return ballotApprovedOffering;
            }
        }
    }
}
