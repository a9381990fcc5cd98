/*
 * A serializable search result entry. ResultType is a plain string, so nothing checks it against
 * the category constants declared at the top.
 */
using System;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class SearchResultItem
    {
        public const string Issuer = "Issuer";
        public const string MoreIssuers = "MoreIssuers";
        public const string SearchDesc = "SearchDesc";
        public const string State = "State";
        public const string Cusip6 = "Cusip6";
        public const string Cusip9 = "Cusip9";
        public const string Issue = "Issue";

        public string Text { get; set; }
        public string ResultType { get; set; }
        public string Url { get; set; }
        public string ItemClass { get; set; }
        public string GaUrl { get; set; }
        public int Index { get; set; }
    }
}
