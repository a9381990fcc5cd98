using System;

namespace NorroRen.BusinessModel.Model.PreSale
{
    /// <summary>
    /// Serializable, like PreSaleIssue, which holds a list of these.
    /// </summary>
    [Serializable]
    public class PreSaleCusip
    {
        public string TransactionId { get; set; }
        public string IssueId { get; set; }
        public string CusipId { get; set; }
        public string Cusip9 { get; set; }
        public DateTime? MaturityDate { get; set; }
        /// <summary>
        /// A double is binary, so an amount like 0.1 is not held exactly.
        /// </summary>
        public double? MaturityAmount { get; set; }
        public double? InterestRate { get; set; }
        public DateTime? UpdateDate { get; set; }
        public string UpdateUser { get; set; }
    }
}
