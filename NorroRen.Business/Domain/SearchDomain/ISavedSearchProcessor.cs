using NorroRen.BusinessModel.Model.EmmaAccount;
using NorroRen.BusinessModel.Model.Search;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.SearchDomain
{
    /// <summary>
    /// Exports saved searches to a spreadsheet or to CSV.
    /// </summary>
    public interface ISavedSearchProcessor
    {
        /// <summary>
        /// Save the spreadsheet of search results to disk
        /// </summary>
        /// <param name="export"></param>
        /// <returns>the full path to the file on disk</returns>
        string SaveSearchExport(SearchExport export);

        /// <summary>
        /// Returns the unique CUSIPs that were already exported, as of queryDate.
        /// </summary>
        List<string> GetPreviouslyExportedUniqueCusipList(System.DateTime queryDate);

        string GetCsv(List<SearchResultTrade> data);
    }
}
