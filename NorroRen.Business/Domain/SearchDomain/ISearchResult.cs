/*
 * Generic search result holding a redirect flag, the result items and a record count.
 */
using System.Collections.Generic;

namespace NorroRen.Business.Domain.SearchDomain
{
    public interface ISearchResult<TSearchResultType>
    {
        bool Redirect { get; }
        IList<TSearchResultType> SearchResults { get; }
        int RecordCount { get; }
    }
}
