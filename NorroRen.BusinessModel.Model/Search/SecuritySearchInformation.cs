/*
 * Describes one security row in a search result, with display helpers that replace missing names
 * with placeholders and flags derived from other fields. IsNewIssue relies on Issue's own rule,
 * and IssueIdentifier picks the best available issue key.
 */
using System;
using System.Collections.Generic;
using NorroRen.Business.Utility;
using System.Web;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class SecuritySearchInformation : EntityWithMaturityDateRange
    {
        public const string NO_ISSUER_NAME = "<no issuer name>";
        /// <summary>
        /// Setting IssueName to empty here lets IssueNameDisplay show its placeholder before any
        /// name is set.
        /// </summary>
        public SecuritySearchInformation() : base()
        {
            this.RecordCount = 0;
            this.IssueName = string.Empty;
        }
        public int? Source { get; set; }
        public string IssuerName { get; set; }
        /// <summary>
        /// The placeholder is chosen before encoding, so a missing name comes out as "&amp;lt;no
        /// issuer name&amp;gt;", and a real name is encoded too.
        /// </summary>
        public string DisplayIssuerName
        {
            get
            {
                string issuerName = string.IsNullOrEmpty(IssuerName) ? NO_ISSUER_NAME : IssuerName;
                return HttpUtility.HtmlEncode(issuerName);
            }
        }
        public int Id { get; set; }
        public string Cusip9 { get; set; }
        public string IssueName { get; set; }

        /// <summary>
        /// The placeholder is written already encoded, while a non-empty IssueName is returned as
        /// stored.
        /// </summary>
        public string IssueNameDisplay
        {
            get { return IssueName.Equals(string.Empty) ? "&lt;no issue name&gt;" : IssueName; }
        }
        public DateTime? DatedDate { get; set; }
        public DateTime? SettleDate { get; set; }
        public DateTime? MaturityDate { get; set; }
        public string Cusip6 { get; set; }
        public string State { get; set; }
        public float? InterestCouponRate { get; set; }
        public float? OriginalPrincipalAmount { get; set; }
        /// <summary>
        /// Builds a temporary Issue whose ExpectedClosingDate is SettleDate and returns that
        /// Issue's IsNewIssue, so the rule stays defined in one place.
        /// </summary>
        public bool IsNewIssue
        {
            get
            {
                Issue tmpIssue = new Issue();
                tmpIssue.ExpectedClosingDate = SettleDate;
                return tmpIssue.IsNewIssue;
            }
        }
        public string MaturityDescription { get; set; }
        public int RecordCount { get; set; }
        public string IssueHash { get; set; }
        public string IssueId { get; set; }

        /// <summary>
        /// A null Source gives false; only the value 1 gives true.
        /// </summary>
        public bool IsSubmitted
        {
            get
            {
                // submitted
                return Source.HasValue && Source.GetValueOrDefault() == 1;
            }
        }

        /// <summary>
        /// Prefers IssueId. An IssueHash is used only when CustomComparer.IsIssueHashId accepts it,
        /// and an empty string is returned when neither qualifies.
        /// </summary>
        public string IssueIdentifier
        {
            get
            {
                if (!string.IsNullOrEmpty(IssueId)) return IssueId;

                if (!string.IsNullOrEmpty(IssueHash) && CustomComparer.IsIssueHashId(IssueHash)) return IssueHash;

                return String.Empty;
            }
        }
        
        public string SubmissionId { get; set; }

        public string FitchRating { get; set; }
        public string SnpRating { get; set; }
        public string KrollRating { get; set; }
    }
}
