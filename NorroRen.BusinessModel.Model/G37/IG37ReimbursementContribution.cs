/*
 * Declares a reimbursement entry linked to a transaction and a submission that names the third
 * party. The amount is nullable, so an entry may exist with no amount.
 */
#region
using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37ReimbursementContribution
    {
        String ReimbursementContributionId { get; set; }
        String TransactionId { get; set; }
        String SubmissionId { get; set; }
        String ReimbursementThirdPartyName { get; set; }
        Decimal? ReimbursementAmount { get; set; }
        string UpdateUser { get; set; }
        DateTime UpateDate { get; set; }
    }
}
