using System;

namespace NorroRen.BusinessModel.Model.PreSale
{
    /// <summary>
    /// A pre-sale document as shown in the market-activity lists, with its links.
    /// </summary>
    public class PreSaleModelItem
    {
        public DateTime? PostingDateTime { get; set; }
        public string IssuerName { get; set; }
        public string State { get; set; }
        public string IssueDescription { get; set; }
        public string IssueDescriptionUrl { get; set; }
        public DateTime? DatedDate { get; set; }
        public string PreSaleAvailableUrl { get; set; }
        public string PreSalePreviewUrl { get; set; }
    }
}
