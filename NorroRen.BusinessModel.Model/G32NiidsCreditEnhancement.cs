/*
 * Holds one credit enhancement for a Cusip9: its type, an optional expiration date, the LeiEntity
 * organization and an Order integer for sequencing.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class G32NiidsCreditEnhancement
    {
        public string Type { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public LeiEntity Org { get; set; }

        public int Order { get; set; }
        public string Cusip9 { get; set; }
    }
}
