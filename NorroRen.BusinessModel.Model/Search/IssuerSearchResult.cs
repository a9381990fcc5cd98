/*
 * Issuer search output: IssuerSearchResult carries the matched IssuerSearchItem rows, each with a
 * score, plus the expanded form of the search terms.
 */
using System;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class IssuerSearchItem
    {
        public string IssuerName { get; set; }
        public string IHomeIssuerId { get; set; }
        public string IHomeIssuerType { get; set; }
        public decimal Score { get; set; }
    }

    [Serializable]
    public class IssuerSearchResult
    {
        public List<IssuerSearchItem> Issuers { get; set; }
        public string ExpandedSearchTerms { get; set; }
    }
}
