/*
 * Holds the raw strings of a CD search form and turns them into search values each time a property
 * is read, so nothing is cached. Dates are parsed through ValueParser, and when only one end of a
 * date range is filled, that value is used for both ends. The CUSIP goes through CusipValidator,
 * and free-text names become upper-case terms joined by "|". GetStringValues then builds an HTML
 * summary of the chosen criteria, with the user-entered values HTML-encoded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorroRen.BusinessModel.Validation;
using Emma.Config;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Web;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class CDSearchCriteriaForm 
    {
        /// <summary>
        /// The cap is stored as given; MaxRowNum is derived from it, and nothing here checks that
        /// it is positive.
        /// </summary>
        public CDSearchCriteriaForm(int maxDisplayRowNum)
        {
            MaxDisplayRowNum = maxDisplayRowNum;
        }

        /// <summary>
        /// With no argument the cap is 1000000, so MaxRowNum becomes 1000001.
        /// </summary>
        public CDSearchCriteriaForm() : this(1000000)
        {
        }

        /// <summary>
        /// Stored only; neither MinRowNum nor MaxRowNum here reads it.
        /// </summary>
        public int PageNum { get; set; }

        /// <summary>
        /// Fixed at 1 whatever PageNum holds, so the row window always starts at the first row.
        /// </summary>
        public int MinRowNum
        {
            get { return 1; }
        }

        /// <summary>
        /// One past the display cap, so the window 1..MaxRowNum covers MaxDisplayRowNum + 1 rows;
        /// for example, a cap of 1000 gives 1001.
        /// </summary>
        public int MaxRowNum
        {
            get { return MaxDisplayRowNum + 1; }
        }

        public int MaxDisplayRowNum { get; set; }

        public string SortExpression { get; set; }
        public string SortDirection { get; set; }

        public string PeriodDateBeginString { get; set; }
        public string PeriodDateEndString { get; set; }
        public string PostingDateBeginString { get; set; }
        public string PostingDateEndString { get; set; }
        public string DisclosureCategoryDisplayValue { get; set; }
        public string DisclosureTypeDisplayValue { get; set; }
        public string CUSIP { get; set; }

        /// <summary>
        /// When the begin string is empty but the end string is set, the end is parsed instead, so
        /// a single end date D gives a begin of D as well; otherwise the begin string is parsed as
        /// is, even when both are empty.
        /// </summary>
        public DateTime? PeriodDateBegin
        {
            get
            {
                if (string.IsNullOrEmpty(PeriodDateBeginString) && !string.IsNullOrEmpty(PeriodDateEndString))
                    return ValueParser.ParseDate(PeriodDateEndString);

                return ValueParser.ParseDate(PeriodDateBeginString);
            }
        }

        /// <summary>
        /// Mirrors PeriodDateBegin: an empty end with a set begin returns the parsed begin, so one
        /// supplied date makes a one-day range.
        /// </summary>
        public DateTime? PeriodDateEnd
        {
            get
            {
                if (string.IsNullOrEmpty(PeriodDateEndString) && !string.IsNullOrEmpty(PeriodDateBeginString))
                    return ValueParser.ParseDate(PeriodDateBeginString);

                return ValueParser.ParseDate(PeriodDateEndString);
            }
        }

        public string DisclosureCategory { get; set; }
        public string DisclosureType { get; set; }
        public string State { get; set; }

        /// <summary>
        /// A new validator runs on every read, and its result is kept only when it is exactly 6
        /// characters; any other length gives an empty string, so CUSIP6 and CUSIP9 are never both
        /// non-empty.
        /// </summary>
        public string CUSIP6
        {
            get
            {
                var cusipValidator = new CusipValidator(CUSIP);
                var resultCusip = cusipValidator.GetValidCusip();

                return !string.IsNullOrEmpty(resultCusip) && resultCusip.Length == 6 ? resultCusip : string.Empty;
            }
        }

        /// <summary>
        /// Same validation as CUSIP6, but only a 9-character result is kept.
        /// </summary>
        public string CUSIP9
        {
            get
            {
                var cusipValidator = new CusipValidator(CUSIP);
                var resultCusip = cusipValidator.GetValidCusip();

                return !string.IsNullOrEmpty(resultCusip) && resultCusip.Length == 9 ? resultCusip : string.Empty;
            }
        }

        public string SecurityType { get; set; }

        public string IssuerName { get; set; }

        /// <summary>
        /// Returns null when IssuerName is null or parses to no terms; otherwise the terms are
        /// joined and upper-cased, so the terms "city" and "water" become "CITY|WATER".
        /// </summary>
        public string IssuerNameSearchTerm
        {
            get
            {
                if (IssuerName == null)
                {
                    return null;
                }
                List<string> terms = SearchTermParser.ParseTerms(IssuerName);
                if (terms.Count > 0)
                {
                    string searchTerms = string.Join("|", terms.ToArray());
                    return searchTerms.ToUpper();
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike PeriodDateBegin, both strings being empty yields an explicit null and ParseDate
        /// is not called; an empty begin with a set end falls back to the end.
        /// </summary>
        public DateTime? PostingDateBegin
        {
            get
            {
                if (string.IsNullOrEmpty(PostingDateBeginString))
                {
                    return string.IsNullOrEmpty(PostingDateEndString)
                        ? (DateTime?)null
                        : ValueParser.ParseDate(PostingDateEndString);
                }
                return ValueParser.ParseDate(PostingDateBeginString);
            }
        }

        /// <summary>
        /// Falls back to the begin string when the end is empty, and returns null when both are
        /// empty.
        /// </summary>
        public DateTime? PostingDateEnd
        {
            get
            {
                if (string.IsNullOrEmpty(PostingDateEndString))
                {
                    return string.IsNullOrEmpty(PostingDateBeginString)
                        ? (DateTime?)null
                        : ValueParser.ParseDate(PostingDateBeginString);
                }
                
                return ValueParser.ParseDate(PostingDateEndString);
            }
        }

        public string IssueDescription { get; set; }

        /// <summary>
        /// Same rule as IssuerNameSearchTerm, applied to IssueDescription.
        /// </summary>
        public string IssueDescriptionSearchTerm
        {
            get
            {
                if (IssueDescription == null)
                {
                    return null;
                }
                List<string> terms = SearchTermParser.ParseTerms(IssueDescription);
                if (terms.Count > 0)
                {
                    string searchTerms = string.Join("|", terms.ToArray());
                    return searchTerms.ToUpper();
                }
                return null;
            }
        }

        /// <summary>
        /// The summary is built in a fixed order: disclosure type, then CUSIP and state, then
        /// issuer and issue description, then dates, then security type. The disclosure type line
        /// is always written, even when its value is empty.
        /// </summary>
        public string GetStringValues()
        {
            var resultsStringBuilder = new StringBuilder();
            resultsStringBuilder.Append(string.Format("<strong>Disclosure Type</strong>: {0}", HttpUtility.HtmlEncode(DisclosureTypeDisplayValue)));
            // The category is shown only when both DisclosureType and its display value are set.
            resultsStringBuilder.Append(string.IsNullOrEmpty(DisclosureType) || string.IsNullOrEmpty(DisclosureCategoryDisplayValue)
                ? string.Empty : string.Format(", <strong>Disclosure Category</strong>: {0}", HttpUtility.HtmlEncode(DisclosureCategoryDisplayValue)));
            resultsStringBuilder.Append("<br/>");

            AddCriteria(CUSIP, CUSIP, "CUSIP", resultsStringBuilder);
            // Adds ", " between CUSIP and State only when both are present.
            resultsStringBuilder.Append(resultsStringBuilder.ToString().Length > 0 && !string.IsNullOrEmpty(CUSIP) && 
                !string.IsNullOrEmpty(State) ? ", " : string.Empty);
            
            AddCriteria(State, State, "State", resultsStringBuilder);

            if (!string.IsNullOrEmpty(CUSIP) && !string.IsNullOrEmpty(State))
                resultsStringBuilder.Append(string.Empty);

            // Ends the CUSIP/State line only if at least one of them was written, so no blank line
            // is left.
            if (!string.IsNullOrEmpty(CUSIP) || !string.IsNullOrEmpty(State))
                resultsStringBuilder.Append("<br/>");

            AddCriteria(IssuerName, IssuerName, "Issuer Name", resultsStringBuilder);
            
            // Puts the separator between issuer name and issue description only when both are set.
            resultsStringBuilder.Append(!string.IsNullOrEmpty(IssuerName) && !string.IsNullOrEmpty(IssueDescription) ? 
                ", " : string.Empty );
            
            AddCriteria(IssueDescription, IssueDescription, "Issue Description", resultsStringBuilder);

            if (!string.IsNullOrEmpty(IssuerName) && !string.IsNullOrEmpty(IssueDescription))
                resultsStringBuilder.Append(string.Empty);

            // Ends the name line only when at least one name was written.
            if (!string.IsNullOrEmpty(IssuerName) || !string.IsNullOrEmpty(IssueDescription))
                resultsStringBuilder.Append("<br/>");

            AddPostingDateCriteria(resultsStringBuilder);
            // The test is on the raw SecurityType code, but the text shown is its mapped label.
            AddCriteria(SecurityType, CDSearchSecurityTypeDisplayValue(SecurityType), "Security Type", resultsStringBuilder);
            
            return resultsStringBuilder.ToString();
        }

        /// <summary>
        /// Writes the period date and then the posting date. Equal begin and end dates show as a
        /// single date; otherwise they show as a range, all in MM/dd/yyyy. Because a lone bound is
        /// copied into the other, a single entered date shows as one date.
        /// </summary>
        private void AddPostingDateCriteria(StringBuilder resultsStringBuilder)
        {
            if (PeriodDateBegin != null && PeriodDateEnd != null)
            {
                // Both dates are read with .Value only once each has parsed to a value.
                if (PeriodDateBegin.Value == PeriodDateEnd.Value)
                {
                    resultsStringBuilder.Append(string.Format("<strong>Period Date</strong>: {0} <br/>",
                        PeriodDateBegin.Value.ToString("MM/dd/yyyy")));
                }
                else
                {
                    resultsStringBuilder.Append(string.Format("<strong>Period Date Range</strong>: {0} - {1}  <br/>",
                        PeriodDateBegin.Value.ToString("MM/dd/yyyy"), PeriodDateEnd.Value.ToString("MM/dd/yyyy")));
                }
            }

            // The test is on the parsed dates, so a string that fails to parse is not shown.
            if (PostingDateBegin != null && PostingDateEnd != null)
            {
                // Equal posting dates, including one copied from the other bound, show as a single
                // date.
                if (PostingDateBegin.Value == PostingDateEnd.Value)
                {
                    resultsStringBuilder.Append(string.Format("<strong>Posting Date</strong>: {0}",
                        PostingDateBegin.Value.ToString("MM/dd/yyyy")));
                    resultsStringBuilder.Append("<br/>");
                }
                else
                {
                    resultsStringBuilder.Append(string.Format("<strong>Posting Date Range</strong>: {0} - {1}",
                        PostingDateBegin.Value.ToString("MM/dd/yyyy"), PostingDateEnd.Value.ToString("MM/dd/yyyy")));
                    resultsStringBuilder.Append("<br/>");
                }
            }
        }

        /// <summary>
        /// The criteria argument decides whether anything is written, and value is what is shown.
        /// Only value is HTML-encoded; prefix goes into the strong tags as is.
        /// </summary>
        private void AddCriteria(string criteria, string value, string prefix, StringBuilder resultsStringBuilder)
        {
            resultsStringBuilder.Append(string.IsNullOrEmpty(criteria) ? string.Empty : string.Format("<strong>{0}</strong>: {1}", prefix, HttpUtility.HtmlEncode(value)));
        }

        /// <summary>
        /// Maps the stored security type code to its label. Any other code, null included, falls to
        /// default and returns null.
        /// </summary>
        public static string CDSearchSecurityTypeDisplayValue(string securityType)
        {
            switch (securityType)
            {
                case "CUSIP6":
                    return "Commercial Paper";
                case "CUSIP9":
                    return "CUSIP-9";
                case "NO_ASSOCIATED_SECURITY":
                    return "No Associated Securities";
                case "NONCUSIP":
                    return "Ineligible for CUSIP Number Assignment";
                case "529":
                    return "529 Savings Plan";
                case "OTHERMFS":
                    return "Other Municipal Fund Security";
                default:
                    return null;
            }
        }
    }
}
