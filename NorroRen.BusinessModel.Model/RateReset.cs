using System;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// One rate reset (auction or agent-set rate) of an ARS or VRDO security.
    /// </summary>
    [Serializable]
    public class RateReset
    {
        public string Cusip { get; set; }
        public string EncryptedCusip { get; set; }
        public float? InterestRate { get; set; }
        public string RateType { get; set; }
        public DateTime? ResetDateTime { get; set; }
        public int? ParAmount { get; set; }
        public float? BidToCoverRatio { get; set; }
        public string RtrsControlNumber { get; set; }
        public DateTime? RateEffectiveDate { get; set; }
        public double? AggParAmountBankBonds { get; set; }
        public double? AggParAmountInvestorsRA { get; set; }
    }
}
