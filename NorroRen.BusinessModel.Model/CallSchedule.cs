using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// One call date and price. Premium calls are ordered by Order.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class CallSchedule
    {
        /// <summary>
        /// The date at which the issuer may call the security
        /// </summary>
        
        public DateTime? Date { get; set; }

        /// <summary>
        /// The price the issuer may call the security at the specified date
        /// </summary>
        public float? Price { get; set; }
       
        /// <summary>
        /// Used to order premium calls, ignored for par calls
        /// </summary>
        public int Order { get; set; }
    }
}
