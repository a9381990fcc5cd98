/*
 * Declares G37 searches by model, latest submissions, dealer alias lookups, and dealer searches by
 * alias or torroto ids.
 */
namespace NorroRen.Business.DataAccess.DAO
{
    using System.Collections.Generic;

    using NorroRen.BusinessModel.Model.G37;

    public interface IG37SearchDAO
    {
        List<G37ResultModel> Search(G37SearchModel model);

        List<G37ResultModel> GetLatestSubmissions(int noOfRecords);

        List<G37IterativeSearchResult> IterativeDealerAliasSearch(string partialName);

        /// <summary>
        /// Takes and returns torroto id lists, matching the list parameter of
        /// DealerSearchWithTorrotoIds.
        /// </summary>
        List<string> GetTorrotoIdsThatHaveG37Submissions(List<string> torrotoIds);

        List<G37ResultModel> DealerSearchWithTorrotoIds(G37SearchModel model, List<string> torrotoIds);

        List<G37ResultModel> DealerSearchWithAlias(G37SearchModel model);
    }
}
