using System;

namespace NorroRen.BusinessModel.Model.ROP
{
    /// <summary>
    /// One retail order period of a security, as reported under Rule G-32.
    /// </summary>
    [Serializable]
    public class G32RetailOrderPeriod
    {
        public string Cusip9 { get; set; }
        public int Order { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
    }
}
