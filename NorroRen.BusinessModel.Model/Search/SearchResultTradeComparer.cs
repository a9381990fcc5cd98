/*
 * Treats trades as equal when their RTRSCtrlNum values match; two null trades are equal, but one
 * null is not. A null control number hashes as an empty string, which shares a bucket with ""
 * without being equal to it.
 */
using System.Collections.Generic;

namespace NorroRen.BusinessModel.Model.Search
{
    public class SearchResultTradeComparer : IEqualityComparer<SearchResultTrade>
    {
        public bool Equals(SearchResultTrade x, SearchResultTrade y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;
            
            return x.RTRSCtrlNum == y.RTRSCtrlNum;
        }

        public int GetHashCode(SearchResultTrade obj)
        {
           return (obj.RTRSCtrlNum ?? string.Empty).GetHashCode();
        }
    }
}
