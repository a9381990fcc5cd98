/*
 * Keeps a pre-sale search form's fields as raw strings and turns them into query inputs and
 * display text. The date getters parse through GetValueOrElse, so a range with only one side
 * filled becomes a one-day range on that date. The search term lists upper-case the text and split
 * it with SearchTermParser. ToString and GetStringValues build two different HTML summaries with
 * the user text encoded: ToString shows the raw range strings, and GetStringValues shows parsed
 * dates as MM/dd/yyyy.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Emma.Config;

namespace NorroRen.BusinessModel.Model.Search
{
    [Serializable]
    public class PreSaleSearchCriteriaForm
    {
        public string IssuerName { get; set; }
        public string IssueDescription { get; set; }
        public string State { get; set; }
        public string Cusip6 { get; set; }
        public string POSDateBeginString { get; set; }
        public string POSDateEndString { get; set; }
        public string PostingDateBeginString { get; set; }
        public string PostingDateEndString { get; set; }
        public string DatedDateBeginString { get; set; }
        public string DatedDateEndString { get; set; }
        public string SortExpression { get; set; }
        public string SortDirection { get; set; }

        /// <summary>
        /// The paging window is fixed at rows 1 to 10000, with no setter to change it.
        /// </summary>
        public int MinRowNum
        {
            get { return 1; }
        }

        public int MaxRowNum
        {
            get { return 10000; }
        }

        /// <summary>
        /// Falls back to PostingDateEndString when the begin string is empty, so entering only an
        /// end date searches that single day; the other five date getters pair up the same way.
        /// </summary>
        public DateTime? PostingDateBegin
        {
            get { return GetValueOrElse(PostingDateBeginString, PostingDateEndString); }
        }

        public DateTime? PostingDateEnd
        {
            get { return GetValueOrElse(PostingDateEndString, PostingDateBeginString); }
        }

        public DateTime? DatedDateBegin
        {
            get { return GetValueOrElse(DatedDateBeginString, DatedDateEndString); }
        }

        public DateTime? DatedDateEnd
        {
            get { return GetValueOrElse(DatedDateEndString, DatedDateBeginString); }
        }

        public DateTime? POSDateBegin
        {
            get { return GetValueOrElse(POSDateBeginString, POSDateEndString); }
        }

        public DateTime? POSDateEnd
        {
            get { return GetValueOrElse(POSDateEndString, POSDateBeginString); }
        }

        private static DateTime? GetValueOrElse(string value, string @else)
        {
            if (string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(@else))
                return ValueParser.ParseDate(@else);

            return ValueParser.ParseDate(value);
        }

        /// <summary>
        /// SortExpression and SortDirection do not count, so a form with only sorting set reports
        /// no criteria.
        /// </summary>
        public bool CriteriaSpecified()
        {
            return (!string.IsNullOrEmpty(IssuerName)
                    || !string.IsNullOrEmpty(IssueDescription)
                    || !string.IsNullOrEmpty(State)
                    || !string.IsNullOrEmpty(Cusip6)
                    || !string.IsNullOrEmpty(PostingDateBeginString)
                    || !string.IsNullOrEmpty(PostingDateEndString)
                    || !string.IsNullOrEmpty(POSDateBeginString)
                    || !string.IsNullOrEmpty(POSDateEndString)
                    || !string.IsNullOrEmpty(DatedDateBeginString)
                    || !string.IsNullOrEmpty(DatedDateEndString));
        }

        /// <summary>
        /// Joins the set fields with commas in a fixed order: issuer name, description, state,
        /// CUSIP-6, then the POS, posting and dated ranges.
        /// </summary>
        public string ToString()
        {
            var results = new List<string>();
            if (!string.IsNullOrEmpty(IssuerName))
                results.Add($"<strong>Issuer Name:</strong> {WebUtility.HtmlEncode(IssuerName)}");

            if (!string.IsNullOrEmpty(IssueDescription))
                results.Add($"<strong>Issue Description:</strong> {WebUtility.HtmlEncode(IssueDescription)}");

            if (!string.IsNullOrEmpty(State))
                results.Add($"<strong>State:</strong> {WebUtility.HtmlEncode(State)}");

            if (!string.IsNullOrEmpty(Cusip6))
                results.Add($"<strong>CUSIP-6:</strong> {WebUtility.HtmlEncode(Cusip6)}");

            if (!string.IsNullOrEmpty(POSDateBeginString) || !string.IsNullOrEmpty(POSDateEndString))
                results.Add($"<strong>POS Date:</strong> {WebUtility.HtmlEncode(GetRangeValue(POSDateBeginString, POSDateEndString))}");

            if (!string.IsNullOrEmpty(PostingDateBeginString) || !string.IsNullOrEmpty(PostingDateEndString))
                results.Add($"<strong>Posting Date:</strong> {WebUtility.HtmlEncode(GetRangeValue(PostingDateBeginString, PostingDateEndString))}");

            if (!string.IsNullOrEmpty(DatedDateBeginString) || !string.IsNullOrEmpty(DatedDateEndString))
                results.Add($"<strong>Dated Date:</strong> {WebUtility.HtmlEncode(GetRangeValue(DatedDateBeginString, DatedDateEndString))}");

            var str = string.Empty;

            for (var i = 0; i < results.Count; i++)
            {
                if (i != 0)
                    str += ", ";

                // Puts a line break before the fourth and seventh items, and every third one after
                // that. For i = 3 the test 2 > 0 and 3 % 3 == 0 passes. The break comes after the
                // comma already added.
                if (i - 1 > 0 && i % 3 == 0)
                    str += "<br/>";

                str += results[i];
            }

            return str;
        }

        /// <summary>
        /// Shows a single value when only one side is set or both are equal; otherwise it shows
        /// "begin - end". Example: "5" and "9" give "5 - 9", and "5" and "5" give "5".
        /// </summary>
        private static string GetRangeValue(string beginValue, string endValue)
        {
            var result = "";

            if (!string.IsNullOrEmpty(beginValue))
            {
                result = FormatNumber(beginValue);

                if (!string.IsNullOrEmpty(endValue) && beginValue != endValue)
                    result += " - " + FormatNumber(endValue);
            }
            else if (!string.IsNullOrEmpty(endValue))
            {
                result = FormatNumber(endValue);
            }

            return result;
        }

        /// <summary>
        /// Shows a negative number in parentheses without its sign, so "-12.5" becomes "(12.5)".
        /// Text that does not parse as a float, or that is zero or more, is returned unchanged.
        /// </summary>
        private static string FormatNumber(string numberValue)
        {
            float result;
            if (float.TryParse(numberValue, out result) && (result < 0f))
            {
                return "(" + Math.Abs(result) + ")";
            }

            return numberValue;
        }

        /// <summary>
        /// A null name yields an empty list instead of reaching ParseTerms, which calls Replace on
        /// its argument.
        /// </summary>
        public List<string> IssuerNameSearchTerms =>
            IssuerName == null ? new List<string>() : SearchTermParser.ParseTerms(IssuerName.ToUpper());

        public List<string> IssueDescSearchTerms =>
            IssueDescription == null ? new List<string>() : SearchTermParser.ParseTerms(IssueDescription.ToUpper());

        /// <summary>
        /// Groups the summary into lines: CUSIP and state, then issuer name and description, then
        /// one line per date range. Each group's &lt;br/&gt; is added only when a field in that
        /// group is set.
        /// </summary>
        public string GetStringValues()
        {
            var sb = new System.Text.StringBuilder();

            AddCriteria(Cusip6, Cusip6, "CUSIP", sb);
            // The comma goes in only when both CUSIP and state are present, so a lone state has no
            // leading separator.
            sb.Append((sb.ToString().Length > 0 && !string.IsNullOrEmpty(Cusip6) && !string.IsNullOrEmpty(State)) ? ", " : string.Empty);
            AddCriteria(State, State, "State", sb);
            sb.Append(!string.IsNullOrEmpty(Cusip6) && !string.IsNullOrEmpty(State) ? string.Empty : string.Empty);

            if (!string.IsNullOrEmpty(Cusip6) || !string.IsNullOrEmpty(State))
                sb.Append(string.Format("<br/>"));

            AddCriteria(IssuerName, IssuerName, "Issuer Name", sb);
            sb.Append((!string.IsNullOrEmpty(IssuerName) && !string.IsNullOrEmpty(IssueDescription)) ? ", " : string.Empty);
            AddCriteria(IssueDescription, IssueDescription, "Issue Description", sb);
            sb.Append(!string.IsNullOrEmpty(IssuerName) && !string.IsNullOrEmpty(IssueDescription) ? string.Empty : string.Empty);

            if (!string.IsNullOrEmpty(IssuerName) || !string.IsNullOrEmpty(IssueDescription))
                sb.Append(string.Format("<br/>"));
            AddPostingDateCriteria(sb);

            return sb.ToString();
        }

        /// <summary>
        /// Uses the parsed properties, so an entry appears only when both ends parse. Because of
        /// the getter fallback, one entered date prints as a single date rather than a range.
        /// </summary>
        private void AddPostingDateCriteria(System.Text.StringBuilder resultsStringBuilder)
        {
            if (PostingDateBegin != null && PostingDateEnd != null)
            {
                if (PostingDateBegin.Value == PostingDateEnd.Value)
                {
                    resultsStringBuilder.Append($"<strong>Posting Date</strong>: {PostingDateBegin.Value.ToString("MM/dd/yyyy")} <br/>");
                }
                else
                {
                    resultsStringBuilder.Append($"<strong>Posting Date Range</strong>: {PostingDateBegin.Value.ToString("MM/dd/yyyy")} - {PostingDateEnd.Value.ToString("MM/dd/yyyy")} <br/>");
                }
            }

            if (DatedDateBegin != null && DatedDateEnd != null)
            {
                if (DatedDateBegin.Value == DatedDateEnd.Value)
                {
                    resultsStringBuilder.Append($"<strong>Dated Date</strong>: {DatedDateBegin.Value.ToString("MM/dd/yyyy")} <br/>");
                }
                else
                {
                    resultsStringBuilder.Append($"<strong>Dated Date Range</strong>: {DatedDateBegin.Value.ToString("MM/dd/yyyy")} - {DatedDateEnd.Value.ToString("MM/dd/yyyy")} <br/>");
                }
            }

            if (POSDateBegin != null && POSDateEnd != null)
            {
                if (POSDateBegin.Value == POSDateEnd.Value)
                {
                    resultsStringBuilder.Append($"<strong>Preliminary Official Statement Date</strong>: {POSDateBegin.Value.ToString("MM/dd/yyyy")} <br/>");
                }
                else
                {
                    resultsStringBuilder.Append($"<strong>Preliminary Official Statement Date Range</strong>: {POSDateBegin.Value.ToString("MM/dd/yyyy")} - {POSDateEnd.Value.ToString("MM/dd/yyyy")}  <br/>");
                }
            }
        }

        /// <summary>
        /// The criteria argument decides whether anything is written, and value is what gets
        /// encoded and shown. Every call here passes the same string for both.
        /// </summary>
        private void AddCriteria(string criteria, string value, string prefix, System.Text.StringBuilder sb)
        {
            sb.Append(string.IsNullOrEmpty(criteria) ? string.Empty : $"<strong>{prefix}</strong>: {WebUtility.HtmlEncode(value)}");
        }
    }
}
