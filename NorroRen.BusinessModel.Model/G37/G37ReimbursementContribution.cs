/*
 * Serializable reimbursement row naming the third party and the amount. The amount is nullable, so
 * a missing amount stays distinct from zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37ReimbursementContribution:IG37ReimbursementContribution
    {
        public string ReimbursementContributionId { get; set; }
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string ReimbursementThirdPartyName { get; set; }
        public decimal? ReimbursementAmount { get; set; }
        public string UpdateUser { get; set; }
        public DateTime UpateDate { get; set; }
    }
}
