using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// The most recent ARS/VRDO details of one security: rate bounds, periods, dealers,
    /// liquidity facilities and tender agents.
    /// </summary>
    [Serializable]
    public class ArsVrdoMostRecentDetail
    {
        public string Cusip { get; set; }
        public float? MaximumRate { get; set; }
        public float? MinimumRate { get; set; }
        public int? MinimumDenomination { get; set; }
        public int? NotificationPeriod { get; set; }
        public int? ResetPeriod { get; set; }
        public float? InterestRate { get; set; }
        public string RtrsControlNumber { get; set; }
        public List<string> Dealers { get; set; }
        public List<LiquidityFacility> LiquidityFacilities { get; set; }
        public List<TenderAgent> TenderAgents { get; set; }
    }
}
