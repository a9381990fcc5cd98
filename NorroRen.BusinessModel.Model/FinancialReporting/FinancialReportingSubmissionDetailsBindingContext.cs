/*
 * Wraps a financial reporting submission for a details view. It keeps separate assigned and
 * unassigned lists of CUSIPs and of issues, plus a display-view string. The constructor fixes the
 * submission, which has a private setter and cannot be swapped from outside. It also picks the
 * submission-type context once, from the submission's security type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.FinancialReporting
{
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class FinancialReportingSubmissionDetailsBindingContext
    {
        public FinancialReportingSubmissionDetailsBindingContext(FinancialReportingSubmission submission)
        {
            this.Submission = submission;
            UnassignedIssues = new List<Issue>();
            AssignedIssues = new List<Issue>();

            UnassignedCusips = new List<SubmissionCUSIP>();
            AssignedCusips = new List<SubmissionCUSIP>();

            // Only Cusip9 yields Cusip9Based; every other security type gives NonCusip9Based. The
            // choice is not recomputed if the submission changes later, and a null submission
            // throws here.
            if (submission.DetermineSecurityType() == SecurityTypes.Cusip9)
            {
                SubmissionTypeContext = SubmissionTypeContext.Cusip9Based;
            }
            else
            {
                SubmissionTypeContext = SubmissionTypeContext.NonCusip9Based;
            }
        }

        public SubmissionTypeContext SubmissionTypeContext { get; set; }

        public FinancialReportingSubmission Submission { get; private set; }

        public List<SubmissionCUSIP> AssignedCusips { get; set; }
        public List<SubmissionCUSIP> UnassignedCusips { get; set; }

        public List<Issue> AssignedIssues { get; set; }
        public List<Issue> UnassignedIssues { get; set; }

        public string SecurityDisplayView { get; set; }
    }
}
