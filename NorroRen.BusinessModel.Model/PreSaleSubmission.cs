using System;
using NorroRen.BusinessModel.Model.PreSale;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// A pre-sale document submission and the issue it describes.
    /// </summary>
    [Serializable]
    public class PreSaleSubmission
    {
        public string SubmissionId { get; set; }
        public string TransactionId { get; set; }
        public string Type { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// UpdateDate is not nullable, so it reads DateTime.MinValue when never set.
        /// </summary>
        public DateTime UpdateDate { get; set; }
        public string UpdateUser { get; set; }
        public string SubmittingPrincipalTorrotoId { get; set; }
        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }
        /// <summary>
        /// Issue is null until set.
        /// </summary>
        public PreSaleIssue Issue { get; set; }
    }
}
