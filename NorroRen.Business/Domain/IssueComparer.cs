using System.Collections.Generic;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Comparison methods for issue lists, looked up by name through the sort field map when
    /// sorting.
    /// </summary>
    public class IssueComparer
    {
        /// <summary>
        /// Maps a sort field to the name of its ascending method; the sorter finds the descending
        /// one by adding "Desc", so every mapped method needs a matching ...Desc method.
        /// </summary>
        public static Dictionary<string, string> issueFieldCompareMethodMap;

        static IssueComparer()
        {
            issueFieldCompareMethodMap = new Dictionary<string, string>();

            issueFieldCompareMethodMap["IssueName"] = "CompareIssueName";
            issueFieldCompareMethodMap["DatedDatePosDate"] = "CompareDatedDatePosDate";
            issueFieldCompareMethodMap["MaturityDates"] = "CompareMaturityDates";
            issueFieldCompareMethodMap["OsPosLinkText"] = "CompareOsPosLinkText";
        }

        public static int CompareIssueName(Issue x, Issue y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.LegalIssueNameOrIssueName, y.LegalIssueNameOrIssueName);
        }

        public static int CompareIssueNameDesc(Issue x, Issue y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.LegalIssueNameOrIssueName, x.LegalIssueNameOrIssueName);
        }

        public static int CompareDatedDatePosDate(Issue x, Issue y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.DatedDatePosDate, y.DatedDatePosDate);
        }

        public static int CompareDatedDatePosDateDesc(Issue x, Issue y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.DatedDatePosDate, x.DatedDatePosDate);
        }

        public static int CompareMaturityDates(Issue x, Issue y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.InitialMaturityDate, y.InitialMaturityDate);
        }

        public static int CompareMaturityDatesDesc(Issue x, Issue y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.InitialMaturityDate, x.InitialMaturityDate);
        }

        /// <summary>
        /// Sorting ascending, issues with a document to link come before those without.
        /// </summary>
        public static int CompareOsPosLinkText(Issue x, Issue y)
        {
            return CustomComparer.CompareAscNullAtBottom(string.IsNullOrEmpty(x.OsPosLinkText), string.IsNullOrEmpty(y.OsPosLinkText));
        }

        public static int CompareOsPosLinkTextDesc(Issue x, Issue y)
        {
            return CustomComparer.CompareDescNullAtBottom(string.IsNullOrEmpty(y.OsPosLinkText), string.IsNullOrEmpty(x.OsPosLinkText));
        }
    }
}
