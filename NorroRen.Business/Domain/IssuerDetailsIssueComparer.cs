/*
 * Comparison methods for sorting IssuerDetailsIssue rows by column, each with an ascending and a
 * Desc variant, plus a map from sort field name to ascending method name. IssuerDetailsIssueSorter
 * turns map values into delegates by reflection and appends 'Desc' for descending order. Renaming
 * a method or dropping its Desc twin therefore breaks sorting at run time rather than at compile
 * time.
 */
using System.Collections.Generic;
using System.Web.UI;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public class IssuerDetailsIssueComparer
    {
         /// <summary>
         /// Filled by the static constructor before first use. Keys are the sort field names
         /// callers pass, and values are method names.
         /// </summary>
         public static Dictionary<string, string> issueFieldCompareMethodMap;

         static IssuerDetailsIssueComparer()
         {
             issueFieldCompareMethodMap = new Dictionary<string, string>();

            issueFieldCompareMethodMap["IssueName"] = "CompareIssueName";
            issueFieldCompareMethodMap["DatedDatePosDate"] = "CompareDatedDatePosDate";
            issueFieldCompareMethodMap["MaturityDates"] = "CompareMaturityDates";
            issueFieldCompareMethodMap["OsPosLinkText"] = "CompareOsPosLinkText";
         }

        public static int CompareIssueName(IssuerDetailsIssue x, IssuerDetailsIssue y) 
        {
            return CustomComparer.CompareAscNullAtBottom(x.DisplayIssueNameNoDefault, y.DisplayIssueNameNoDefault);
        }

        /// <summary>
        /// Desc variants pass their arguments to CustomComparer.CompareDescNullAtBottom in swapped
        /// order.
        /// </summary>
        public static int CompareIssueNameDesc(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.DisplayIssueNameNoDefault, x.DisplayIssueNameNoDefault);
        }

        public static int CompareDatedDatePosDate(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.DatedDatePosDate, y.DatedDatePosDate);
        }

        public static int CompareDatedDatePosDateDesc(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.DatedDatePosDate, x.DatedDatePosDate);
        }

        public static int CompareMaturityDates(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.FirstMaturityDate, y.FirstMaturityDate);
        }

        public static int CompareMaturityDatesDesc(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.FirstMaturityDate, x.FirstMaturityDate);
        }

        /// <summary>
        /// Compares the negation of DocumentAvailable, so the sort key is the absence of a document
        /// rather than its presence.
        /// </summary>
        public static int CompareOsPosLinkText(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareAscNullAtBottom(!x.DocumentAvailable, !y.DocumentAvailable);
        }

        public static int CompareOsPosLinkTextDesc(IssuerDetailsIssue x, IssuerDetailsIssue y)
        {
            return CustomComparer.CompareDescNullAtBottom(!y.DocumentAvailable, !x.DocumentAvailable);
        }
    }
}
