/*
 * Serializable payment row for a submission, with a state, political party and amount, the
 * contributor category as both id and name, and the last update user and date.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model.G37
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G37Payment : IG37Payment
    {
        public string TransactionId { get; set; }
        public string SubmissionId { get; set; }
        public string G37PaymentId { get; set; }
        public string State { get; set; }
        public string PoliticalParty { get; set; }
        public decimal PaymentAmount { get; set; }
        public string G37ContributorCategoryId { get; set; }
        public string G37ContributorCategoryName { get; set; }
        public DateTime UpateDate { get; set; }
        public string UpdateUser { get; set; }
    }
}
