/*
 * Supplies static comparison functions for RecentCDInformation records: an ascending and a
 * descending one for each of posting time, issuer name and disclosure categories, all delegating
 * to CustomComparer. A static constructor sets up field-name constants and a table from those
 * names to compare-method names, stored as strings rather than delegates.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.Utility;

namespace NorroRen.Business.Domain
{
    public class RecentCDInformationComparer
    {
        /// <summary>
        /// This is a writable public static reference. It lists only the three ascending comparers,
        /// so the Desc variants cannot be reached through it.
        /// </summary>
        public static Dictionary<string, string> RecentCDInformationFieldCompareMethodMap;
        public static readonly string PostingDateTime;
        public static readonly string IssuerName;
        public static readonly string DisclosureCategories;

        static RecentCDInformationComparer()
        {
            // The constants are assigned before the table is filled. Used any earlier as keys,
            // they would still be null and the Dictionary indexer would throw
            // ArgumentNullException.
            RecentCDInformationFieldCompareMethodMap = new Dictionary<string, string>();
            PostingDateTime = "PostingDateTime";
            IssuerName = "IssuerName";
            DisclosureCategories = "DisclosureCategories";

            RecentCDInformationFieldCompareMethodMap[PostingDateTime] = "ComparePostingDateTime";
            RecentCDInformationFieldCompareMethodMap[IssuerName] = "CompareIssuerName";
            RecentCDInformationFieldCompareMethodMap[DisclosureCategories] = "CompareDisclosureCategories";

        }

        public static int ComparePostingDateTime(RecentCDInformation x, RecentCDInformation y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.PostingDateTime, y.PostingDateTime);
        }

        public static int ComparePostingDateTimeDesc(RecentCDInformation x, RecentCDInformation y)
        {
            // The Desc variants pass y before x to CustomComparer, the reverse of the ascending
            // ones.
            return CustomComparer.CompareDescNullAtBottom(y.PostingDateTime, x.PostingDateTime);
        }

        public static int CompareIssuerName(RecentCDInformation x, RecentCDInformation y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.IssuerName, y.IssuerName);
        }

        public static int CompareIssuerNameDesc(RecentCDInformation x, RecentCDInformation y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.IssuerName, x.IssuerName);
        }

        public static int CompareDisclosureCategories(RecentCDInformation x, RecentCDInformation y)
        {
            return CustomComparer.CompareAscNullAtBottom(x.DisclosureCategories, y.DisclosureCategories);
        }

        public static int CompareDisclosureCategoriesDesc(RecentCDInformation x, RecentCDInformation y)
        {
            return CustomComparer.CompareDescNullAtBottom(y.DisclosureCategories, x.DisclosureCategories);
        }
    }
}
