using System;

namespace NorroRen.BusinessModel.Model.ROP
{
    [Serializable]
    public class RetailOrderPeriodDates
    {
        /// <summary>
        /// Nothing here requires BeginDate to be on or before EndDate. Both read DateTime.MinValue
        /// when unset.
        /// </summary>
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
