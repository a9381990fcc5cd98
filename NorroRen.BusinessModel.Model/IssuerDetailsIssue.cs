/*
 * Serializable issue summary whose computed properties decide what an issuer view shows. The
 * display name comes from the first non-empty of three descriptions, with an escaped placeholder
 * as a last resort. Maturity range and new-issue status are delegated to temporary
 * EntityWithMaturityDateRange and Issue objects. The dated date shown depends on Source and
 * SecurityType.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace NorroRen.BusinessModel.Model
{
    [Serializable]
    public class IssuerDetailsIssue
    {
        /// <summary>
        /// The placeholder is already HTML-escaped, so a page renders it with angle brackets.
        /// Encoding it a second time would display the entity text itself.
        /// </summary>
        public const string NO_ISSUE_NAME = "&lt;no issue name&gt;";

        public int? Source { get; set; }
        public string IssueType { get; set; }
        public string IssueDescription { get; set; }
        public string SmIssueDescription { get; set; }
        public string LegalIssueDescription { get; set; }
        public string IssueId { get; set; }
        public string IssueHashId { get; set; }
        public string SecurityType { get; set; }
        public DateTime? ClosingDate { get; set; }
        public DateTime? SettleDate { get; set; }
        public DateTime? DatedDate { get; set; }
        public DateTime? SmDatedDate { get; set; }
        public DateTime? DatedDateUser { get; set; }
        public DateTime? PosDate { get; set; }
        public DateTime? FirstMaturityDate { get; set; }
        public DateTime? LastMaturityDate { get; set; }
        public string FileId { get; set; }
        public bool PreviewAvailable { get; set; }
        public string SubmissionId { get; set; }

        /// <summary>
        /// Falls back to the placeholder only when all three descriptions are null or empty. An
        /// issue with only IssueDescription "Water Bonds" returns "Water Bonds".
        /// </summary>
        public string DisplayIssueName
        {
            get
            {
                var issueName = DisplayIssueNameNoDefault;
                if (!string.IsNullOrEmpty(issueName))
                    return issueName;

                return NO_ISSUE_NAME;
            }
        }

        /// <summary>
        /// The order of preference is LegalIssueDescription, then SmIssueDescription, then
        /// IssueDescription. IssueDescription is returned even when it is null or empty.
        /// </summary>
        public string DisplayIssueNameNoDefault
        {
            get
            {
                if (!string.IsNullOrEmpty(LegalIssueDescription))
                    return LegalIssueDescription;
                if (!string.IsNullOrEmpty(SmIssueDescription))
                    return SmIssueDescription;

                return IssueDescription;
            }
        }

        /// <summary>
        /// Copies the first and last maturity dates into a temporary EntityWithMaturityDateRange
        /// and returns that type's formatted range.
        /// </summary>
        public string MaturityDateRange
        {
            get
            {
                return new EntityWithMaturityDateRange
                    {
                        InitialMaturityDate = FirstMaturityDate,
                        FinalMaturityDate = LastMaturityDate
                    }.MaturityDateRange;
            }
        }



        /// <summary>
        /// Builds a temporary Issue whose expected closing date is ClosingDate, or SettleDate when
        /// ClosingDate is null, and applies that type's IsNewIssue rule.
        /// </summary>
        public bool IsNewIssue
        {
            get
            {
                var issue = new Issue { ExpectedClosingDate = ClosingDate ?? SettleDate };

                return issue.IsNewIssue;
            }
        }

        /// <summary>
        /// Source is nullable, so a null Source compares unequal and yields false.
        /// </summary>
        public bool IsPosIssue
        {
            get 
            {
                return Source == (int)SelectIssuesSource.PrimaryOffering;
            }
        }

        /// <summary>
        /// Primary offering issues show PosDate. Every other source, including a null one, goes
        /// through CalcDatedDate.
        /// </summary>
        public DateTime? DatedDatePosDate
        {
            get
            {
                if (Source == (int) SelectIssuesSource.PrimaryOffering)
                {
                    return PosDate;
                }
                return CalcDatedDate();
            }
            
        }

        /// <summary>
        /// For the NONCUSIP and CUSIP6 security types, only the user-entered date counts, even when
        /// it is null. Every other type prefers SmDatedDate and falls back to DatedDate.
        /// </summary>
        public DateTime? CalcDatedDate()
        {
            if (SecurityType == "NONCUSIP" || SecurityType == "CUSIP6")
            { 
                return DatedDateUser; 
            }
            return SmDatedDate ?? DatedDate;
        }

        /// <summary>
        /// Any non-empty FileId counts as an available document.
        /// </summary>
        public bool DocumentAvailable { get { return !string.IsNullOrEmpty(FileId); } }
    }
}
