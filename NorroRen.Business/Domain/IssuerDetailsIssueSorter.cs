/*
 * Sorts a list of IssuerDetailsIssue in place by a named field and direction. It binds the
 * comparison method named in IssuerDetailsIssueComparer's map through Delegate.CreateDelegate.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model;


namespace NorroRen.Business.Domain
{
    public static class IssuerDetailsIssueSorter
    {
        public static void SortIssues(List<IssuerDetailsIssue> issues, string sortField)
        {
            // A sort field missing from the map throws KeyNotFoundException. List.Sort is not
            // stable, so equal rows can change order.
            System.Comparison<IssuerDetailsIssue> comparer = (System.Comparison<IssuerDetailsIssue>)System.Delegate.CreateDelegate(typeof(System.Comparison<IssuerDetailsIssue>), typeof(IssuerDetailsIssueComparer), (string) IssuerDetailsIssueComparer.issueFieldCompareMethodMap[sortField]);
            issues.Sort(comparer);
        }
        public static void SortIssuesDesc(List<IssuerDetailsIssue> issues, string sortField)
        {
            // The method name is the mapped ascending name plus 'Desc', so 'IssueName' binds
            // CompareIssueNameDesc.
            System.Comparison<IssuerDetailsIssue> comparer = (System.Comparison<IssuerDetailsIssue>)System.Delegate.CreateDelegate(typeof(System.Comparison<IssuerDetailsIssue>), typeof(IssuerDetailsIssueComparer), IssuerDetailsIssueComparer.issueFieldCompareMethodMap[sortField] + "Desc");
            issues.Sort(comparer);
        }

        public static void SortIssues(List<IssuerDetailsIssue> issues, string expression, SortDirection direction)
        {
            switch (direction)
            {
                case SortDirection.Ascending:
                    IssuerDetailsIssueSorter.SortIssues(issues, expression);
                    break;
                case SortDirection.Descending:
                    IssuerDetailsIssueSorter.SortIssuesDesc(issues, expression);
                    break;
                default:
                    break;
            }
        }    
    }
}
