/*
 * Serializable model of a financial reporting submission: it holds the fiscal-year schedule, GAAP
 * and organization URL details, the selected active and withdrawn issues and the selected CUSIP-9
 * securities, and derives display text from them. The constructor creates all three lists, so the
 * count, removal and clear methods need no null checks unless a caller later assigns null.
 * DetermineSecurityType infers a security category code from the first issue or, when there are no
 * issues, from the CUSIP list. AssociatedSecurityTypeDisplay turns such a code into a label.
 */
using NorroRen.Business.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace NorroRen.BusinessModel.Model.FinancialReporting
{
    [Serializable]
    public class FinancialReportingSubmission : ISubmission
    {
        public FinancialReportingSubmission()
        {
            WithdrawnIssues = new List<Issue>();
            CUSIPList = new List<SubmissionCUSIP>();
            // Type starts as "FR" for every new instance; the public setter can still change it.
            Type = "FR";
            Issues = new List<Issue>();
        }

        /// <summary>
        /// XmlSerializer skips this property, so it does not survive an XML round trip.
        /// </summary>
        [XmlIgnore]
        public SubmissionInitializationResult InitializationResult { get; set; }

        public bool CommercialPaperAcknowledgment { get; set; }

        public List<Issue> Issues { get; set; }

        public string Status { get; set; }

        public string TransactionId { get; set; }

        public string UpdateUser { get; set; }

        public DateTime UpdateDate { get; set; }

        public EmmaTORROTOUserData EmmaTORROTOUserData { get; set; }

        public string SubmissionMethod { get; set; }

        public string TransactionMethod { get; set; }

        public string SubmittingPrincipalCompany { get; set; }

        public string SubmittingPrincipalTorrotoId { get; set; }

        public string Type { get; set; }

        public string SubmissionId { get; set; }

        public string Description { get; set; }

        public int? DaysAfterFiscalYearEnd { get; set; }

        public int? OriginalDaysAfterFiscalYearEnd { get; set; }

        public int? FiscalYearEndMonth { get; set; }

        public int? FiscalYearEndDay { get; set; }

        public string ReportingAdditionalInformation { get; set; }

        /// <summary>
        /// The parentheses are always added, so a null or empty value displays as "()"; the other
        /// Display properties behave the same way.
        /// </summary>
        public string ReportingAdditionalInformationDisplay => $"({ReportingAdditionalInformation})";

        public string OrganizationUrl { get; set; }

        public string OrganizationUrlAdditionalInformation { get; set; }

        public string OrganizationUrlAdditionalInformationDisplay => $"({OrganizationUrlAdditionalInformation})";

        public string GAAPType { get; set; }

        public string GAAPAdditionalInformation { get; set; }

        public string GAAPAdditionalInformationDisplay => $"({GAAPAdditionalInformation})";

        public string AssociatedSecurityType { get; set; }

        public string CUSIP9WorkflowPath { get; set; }

        public void RemoveCUSIP9FromList(string cusip9ToRemove)
        {
            // Removes every entry whose ValidCUSIP9 is exactly equal (case-sensitive) to the
            // argument; with no match the list is left unchanged.
            CUSIPList.RemoveAll(cusipItem => cusipItem.ValidCUSIP9 == cusip9ToRemove);
        }

        public List<SubmissionCUSIP> CUSIPList { get; set; }

        /// <summary>
        /// For example, Description "Annual Report" and SubmissionId "42" give "Annual Report
        /// (42)".
        /// </summary>
        public string SubmissionTitle => $"{Description} ({SubmissionId})";

        public bool AreAnySecuritiesSelected()
        {
            return CUSIPList.Count > 0;
        }

        public bool AreAnyIssuesSelected()
        {
            // Withdrawn issues count as a selection even when Issues is empty.
            return Issues.Count > 0 || WithdrawnIssues.Count > 0;
        }

        public string FiscalYearEndMonthDay
        {
            get
            {
                // A new DateTimeFormatInfo uses invariant culture, so month 6 with day 30 gives
                // "June 30". A missing month gives " 30", a missing day gives "June ", and a month
                // outside 1–13 makes GetMonthName throw.
                DateTimeFormatInfo mfi = new DateTimeFormatInfo();

                var monthDisplay = string.Empty;

                if (FiscalYearEndMonth != null)
                {
                    monthDisplay = mfi.GetMonthName(FiscalYearEndMonth.Value);
                }

                return $"{monthDisplay} {FiscalYearEndDay}";
            }
        }

        public string FinancialStatementStandard
        {
            get
            {
                // A null or empty GAAPType is shown as "None".
                if (!string.IsNullOrEmpty(GAAPType))
                {
                    return GAAPType;
                }

                return "None";
            }
        }

        public string OrganizationURLMissing
        {
            get
            {
                // An empty string means no warning text is shown when a URL exists.
                if (!string.IsNullOrEmpty(OrganizationUrl))
                {
                    return string.Empty;
                }

                return "No URL provided";
            }
        }

        public bool ScheduleInformationDisplayVisible
        {
            get
            {
                // The schedule is shown only when month, day and days-after-year-end are all
                // present.
                if (FiscalYearEndMonth == null || FiscalYearEndDay == null || DaysAfterFiscalYearEnd == null)
                {
                    return false;
                }

                return true;
            }
        }

        public string TorrotoId { get; set; }

        public string AssociatedSecurityTypeDisplay
        {
            get
            {
                {
                    // A null or unlisted code reaches the default case and throws. Callers
                    // therefore need a known code first, and a null from DetermineSecurityType
                    // would throw here.
                    switch (AssociatedSecurityType)
                    {
                        case "CUSIP9":
                            return "CUSIP-9 Based";
                        case "CUSIP6":
                            return "Commercial Paper (CUSIP-6 Based)";
                        case "NONCUSIP":
                            return "Ineligible for CUSIP Number Assignment";
                        case "529":
                            return "529 Savings Plan";
                        case "ABLE":
                            return "ABLE Program";
                        case "OTHERMFS":
                            return "Other Municipal Fund Security";
                        default:
                            throw new ArgumentException("Not a known Associated Security type");
                    }
                }
            }
        }

        public List<Issue> UserAddedIssues
        {
            get
            {
                // Builds a new list on each read, keeping the order of Issues. Adding to or
                // removing from the result does not change Issues.
                List<Issue> list = new List<Issue>();
                foreach (Issue issue in Issues)
                {
                    if (issue.UserAdded)
                    {
                        list.Add(issue);
                    }
                }

                return list;
            }
        }

        public Submission PMSubmission { get; set; }

        public List<Issue> WithdrawnIssues { get; set; }

        public string SubmitterRole { get; set; }

        public void ClearCUSIP9List()
        {
            // This clears the whole CUSIPList, which is the same list RemoveCUSIP9FromList edits.
            CUSIPList.Clear();
        }

        public string DetermineSecurityType()
        {
            // Only the first issue is inspected, and its IssueType is checked before its
            // SecurityType. For example, IssueType "ABLE" with SecurityType "CUSIP6" yields
            // "ABLE". If issues exist but none of these values match, null is returned without
            // looking at CUSIPList.
            if(this.Issues.Count > 0)
            {
                if (this.Issues[0].IssueType == "529")
                {
                    return "529";
                }
                else if(this.Issues[0].IssueType == "ABLE")
                {
                    return "ABLE";
                }
                else if (this.Issues[0].IssueType == "OTHERMFS")
                {
                    return "OTHERMFS";
                }
                else if (this.Issues[0].SecurityType == "CUSIP6")
                {
                    return "CUSIP6";
                }
                else if (this.Issues[0].SecurityType == "NONCUSIP")
                {
                    return "NONCUSIP";
                }
            }
            else if (this.CUSIPList.Count > 0)
            {
                // CUSIP9 is reported only when there are no issues and at least one CUSIP is
                // selected.
                return "CUSIP9";
            }

            // Null means no category could be inferred, for example when both lists are empty.
            return null;
        }
    }
}
