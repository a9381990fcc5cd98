/*
 * Declares a payment record with a political party, an amount, a contributor category and update
 * audit fields.
 */
#region
using System;

#endregion

namespace NorroRen.BusinessModel.Model.G37
{
    public interface IG37Payment
    {
        string TransactionId { get; set; }
        string SubmissionId { get; set; }
        string G37PaymentId { get; set; }
        string State { get; set; }
        string PoliticalParty { get; set; }
        decimal PaymentAmount { get; set; }
        string G37ContributorCategoryId { get; set; }
        /// <summary>
        /// Read-only in the contract, unlike the category id, so the implementer must supply the
        /// name.
        /// </summary>
        string G37ContributorCategoryName { get; }
        DateTime UpateDate { get; set; }
        string UpdateUser { get; set; }
    }
}
