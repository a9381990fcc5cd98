/*
 * Data shapes for quick search. QuickSearchParameters carries the criteria. QuickSearchResults
 * wraps the result rows with a status, validation messages, a record cap and the query time. Date
 * filters exist both as the entered strings and as parsed DateTime? values, so whoever fills one
 * set must keep the other in step.
 */
using System;
using System.Collections.Generic;
using NorroRen.BusinessModel.Validation;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class QuickSearchParameters
    {
        public string SearchTerms { get; set; }
        public string SearchCategory { get; set; }

        public string State { get; set; }
        public string DatedDateFrom { get; set; }
        public string DatedDateTo { get; set; }
        public string MaturityDateFrom { get; set; }
        public string MaturityDateTo { get; set; }

        public string SourceOfRepayment { get; set; }
        public string TaxStatus { get; set; }
        public bool ExcludeMatured { get; set; }

        public bool ExcludeCompletelyCalled { get; set; }

        public DateTime? DtDatedDateFrom { get; set; }
        public DateTime? DtDatedDateTo { get; set; }
        public DateTime? DtMaturityDateFrom { get; set; }
        public DateTime? DtMaturityDateTo { get; set; }

        public string DbSearchTerms { get; set; }
    }

    [Serializable]
    public class QuickSearchResults
    {
        /// <summary>
        /// Both lists start out empty, so callers can add messages and rows without null checks.
        /// </summary>
        public QuickSearchResults()
        {
            Messages = new List<CriteriaValidationError>();
            Data = new List<QuickSearchResultItem>();
        }

        public string Status { get; set; }
        public List<CriteriaValidationError> Messages { get; set; }
        public string Category { get; set; }
        public List<QuickSearchResultItem> Data { get; set; }
        public bool MoreRecordsExist { get; set; }
        public int MaxRecords { get; set; }
        public float ElapsedQueryTime { get; set; }

    }

    [Serializable]
    public class QuickSearchResultItem
    {
        private string _issuerName;
        /// <summary>
        /// The name is stored as given but always read in upper case. A null name stays null
        /// because of the ?. operator.
        /// </summary>
        public string IssuerName
        {
            get { return _issuerName?.ToUpper(); }
            set { _issuerName = value; }
        }

        public string IssuerId { get; set; }

        public string IssuerUrl { get; set; }

        public string IssueDesc { get; set; }

        public string IssueId { get; set; }

        public string IssueUrl { get; set; }

        public string State { get; set; }

        public DateTime? DatedDate { get; set; }

        public decimal? Score { get; set; }

        public int Rank { get; set; }

        public string IHomeIssuerType { get; set; }

    }

}
