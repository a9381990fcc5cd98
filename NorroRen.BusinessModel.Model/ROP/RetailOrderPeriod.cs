using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.ROP
{
    /// <summary>
    /// The retail order period of an issue: whether there is one, and its date ranges.
    /// </summary>
    [Serializable]
    public class RetailOrderPeriod
    {
        public RetailOrderPeriod()
        {
            PeriodDates = new List<RetailOrderPeriodDates>();
        }

        public bool RetailOrderPeriodExists { get; set; }
        public List<RetailOrderPeriodDates> PeriodDates { get; set; }
    }
}
