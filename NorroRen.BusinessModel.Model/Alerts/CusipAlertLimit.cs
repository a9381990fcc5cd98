/*
 * Pairs a CUSIP alert limit with the current count, a reason text and the CUSIPs grouped under it.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.Alerts
{
    [Serializable]
    public class CusipAlertLimit
    {
        public int CusipLimit { get; set; }
        public int CusipCount { get; set; }
        public string Reason { get; set; }
        public List<string> GroupedCusips { get; set; }
        /// <summary>
        /// GroupedCusips starts empty rather than null, so callers can add to it directly.
        /// </summary>
        public CusipAlertLimit()
        {
            GroupedCusips = new List<string>();
        }
    }
}
