/*
 * Quick search lookups over issuers, states, CUSIP-6 and CUSIP-9 values from a search term, six of
 * them capped by maxRows, plus a check for whether matching issues exist.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IQuickSearchDao
    {
        IssuerSearchResult GetIssuers(string searchTearms, int maxRows, int sampleLimit);
        bool GetIssuesExist(string searchTearms);
        List<StateSearchItem> GetStates(string searchTearms, int maxRows);
        List<Cusip6SearchItem> GetCusip6s(string searchTearm, int maxRows);
        List<Cusip9SearchItem> GetCusip9s(string searchTearm, int maxRows);
        List<QuickSearchResultItem> SearchIssuers(QuickSearchParameters parameters, int maxRows, int sampleLimit);
        /// <summary>
        /// descOnly is the one extra flag here beyond SearchIssuers' parameters.
        /// </summary>
        List<QuickSearchResultItem> SearchIssues(QuickSearchParameters parameters, int maxRows, int sampleLimit, bool descOnly);
        /// <summary>
        /// Supplies an int with the same name as the sampleLimit parameters the issuer and issue
        /// searches take.
        /// </summary>
        int GetSampleLimit();
    }
}
