// Stand-in for the outside Emma.Common.ARSVRDO library: the base class of the project's
// RateResetMarketActivity, with the members the project sets on it.
using System;

namespace Emma.Common.ARSVRDO
{
    [Serializable]
    public class ArsVrdoData
    {
        public string Cusip { get; set; }
        public float? MaximumRate { get; set; }
        public float? MinimumRate { get; set; }
        public int? MinimumDenomination { get; set; }
        public int? ResetPeriod { get; set; }
        public int? NotificationPeriod { get; set; }
        public string RemarketingAgent { get; set; }
    }
}
