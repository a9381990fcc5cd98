/*
 * Property bags with no behavior. DsaIssueInfo holds descriptive fields of an issue, and C9InfoPp
 * holds per-security fields that refer to an issue by IssueId. The nullable DateTime and decimal
 * members let a database null be kept as null instead of a default value.
 */
using System;

namespace NorroRen.Business.DataAccess.DAO
{
    public class DsaIssueInfo
    {
        public string IssueDesc { get; set; }
        public string SecondaryIssueDesc { get; set; }
        public string ShortIssueDesc { get; set; }
        public string IssueType { get; set; }
        public string State { get; set; }
        public DateTime? CompletelyCalledDate { get; set; }
    }

    public class C9InfoPp
    {
        public string SecurityId { get; set; }
        public string IssueId { get; set; }
        public string IssuerName { get; set; }
        public string IssueDescription { get; set; }
        public DateTime? DatedDate { get; set; }
        public decimal? InterestRate { get; set; }
        public DateTime? MaturityDate { get; set; }
        public DateTime? CompletelyCalledDate { get; set; }
        public string IssueType { get; set; }
    }
}
