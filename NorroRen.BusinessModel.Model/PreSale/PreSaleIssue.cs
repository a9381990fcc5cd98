using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.PreSale
{
    [Serializable]
    public class PreSaleIssue
    {
        public string IssueId { get; set; }
        public string SecurityType { get; set; }
        public string CusipIssuer { get; set; }
        public string IssuerName { get; set; }
        public string IssueDescription { get; set; }
        public DateTime? DatedDate { get; set; }
        public DateTime? ClosingDate { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? DocumentDate { get; set; }
        public double? PosAmount { get; set; }
        public string State { get; set; }
        /// <summary>
        /// This list has no initializer, so it is null until set. A caller must check it before
        /// enumerating.
        /// </summary>
        public List<PreSaleCusip> Cusips { get; set; }
    }
}
