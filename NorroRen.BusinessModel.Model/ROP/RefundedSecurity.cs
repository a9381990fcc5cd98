using System;

namespace NorroRen.BusinessModel.Model.ROP
{
    /// <summary>
    /// A security refunded by an issue, with the amount refunded.
    /// </summary>
    [Serializable]
    public class RefundedSecurity
    {
        public string Cusip9 { get; set; }
        public decimal? RefundedAmount { get; set; }
    }
}
