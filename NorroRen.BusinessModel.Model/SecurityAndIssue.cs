/*
 * Serializable data shapes for securities. SecurityAndIssue pairs one CUSIP-9 security with fields
 * of its issue. SecurityFacets holds on/off search filters, and IssueStatus names two issue status
 * strings.
 */
using System;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class SecurityAndIssue
    {
        public string Cusip9 { get; set; }
        public DateTime? MaturityDate { get; set; }
        public decimal? InterestRate { get; set; }
        public decimal? MaturityPrincipalAmount { get; set; }
        public string IssueId { get; set; }
        public string IssueHash { get; set; }
        public string LegalIssueDescription { get; set; }
        public string IssueDescription { get; set; }
        public DateTime? IssueDatedDate { get; set; }
        public DateTime? FirstMaturityDate { get; set; }
        public DateTime? LastMaturityDate { get; set; }
    }

    [Serializable]
    public class SecurityFacets
    {
        /// <summary>
        /// All four flags start out false when not set.
        /// </summary>
        public bool ExcludeMatured { get; set; }
        public bool ExcludePrerefund { get; set; }
        public bool ExcludeSecInsured { get; set; }
        public bool IncludeNewSec { get; set; }
    }

    public class IssueStatus
    {
        public static string PUBLISHED = "PUBLISHED";
        public static string WITHDRAWN = "WITHDRAWN";
    }
}
