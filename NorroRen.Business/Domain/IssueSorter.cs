/*
 * Sorts issue lists in place by a named field, in either direction, by binding a static
 * IssueComparer method chosen by that field name. The direction overload picks the ascending or
 * descending path, and both paths then call List.Sort.
 */
using System;

using System.Collections.Generic;

using System.Security.Cryptography;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public static class IssueSorter
    {
        public static void SortIssues(List<Issue> issues, string sortField)
        {
            // The map turns the field name into a method name, and CreateDelegate throws
            // ArgumentException if IssueComparer has no static method of that name with a matching
            // signature. List.Sort is not stable, so issues that compare equal may change order.
            var comparison = (Comparison<Issue>)Delegate.CreateDelegate(typeof(Comparison<Issue>), typeof(IssueComparer), IssueComparer.issueFieldCompareMethodMap[sortField]);

            issues.Sort(comparison);
        }

        public static void SortIssuesDesc(List<Issue> issues, string sortField)
        {
            // Descending comparers are found by name: the mapped name plus the suffix Desc must
            // match a static method.
            var comparison = (Comparison<Issue>)Delegate.CreateDelegate(typeof(Comparison<Issue>), typeof(IssueComparer), (IssueComparer.issueFieldCompareMethodMap[sortField] + "Desc"));

            issues.Sort(comparison);
        }

        /// <summary>
        /// Sorts an issue list by expression presented and sort direction
        /// </summary>
        /// <param name="issues"></param>
        /// <param name="expression"></param>
        /// <param name="direction"></param>
        public static void SortIssues(List<Issue> issues, string expression, SortDirection direction)
        {
            switch (direction)
            {
                case SortDirection.Ascending:

                    SortIssues(issues, expression);

                    break;

                case SortDirection.Descending:

                    SortIssuesDesc(issues, expression);

                    break;
            }
        }
    }
}
