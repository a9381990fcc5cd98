using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using NorroRen.BusinessModel.Model;

namespace NorroRen.BusinessModel.Model
{
    /// <summary>
    /// A dealer identified by its TORROTO id.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [Serializable]
    public class Dealer
    {
        public string MSRBID { get; set; }
        public string DealerName { get; set; }
        public string Status { get; set; }
    }
}
