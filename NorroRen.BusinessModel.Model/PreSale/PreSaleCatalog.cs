using System;

namespace NorroRen.BusinessModel.Model.PreSale
{
    /// <summary>
    /// One pre-sale document listed by posting date or in the pre-sale flow.
    /// </summary>
    public class PreSaleCatalog
    {
        /// <summary>
        /// Unlike PreSaleIssue and PreSaleCusip, this class is not [Serializable].
        /// </summary>
        public string SubmissionId { get; set; }
        public string TransactionId { get; set; }
        public string DocumentId { get; set; }
        public string IssueId { get; set; }
        public string SecurityType { get; set; }
        public string CusipIssuer { get; set; }
        public string IssuerName { get; set; }
        public string IssueDesc { get; set; }
        public string State { get; set; }
        public DateTime? DatedDate { get; set; }
        public DateTime? PostingDateTime { get; set; }
        public string SubmissionSource { get; set; }
        /// <summary>
        /// This is an int, not nullable, so a row that never had it set reads 0.
        /// </summary>
        public int TotalRecordsCount { get; set; }
    }
}
