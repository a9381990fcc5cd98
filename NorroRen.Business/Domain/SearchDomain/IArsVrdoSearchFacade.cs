/*
 * Runs rate reset market activity searches and exposes validity and validation messages.
 * ExecuteSearch takes no criteria, while ExecuteSearchWithoutPaging takes the criteria form, a
 * browser-level flag and a display-limit flag.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.Domain.SearchDomain
{
    public interface IArsVrdoSearchFacade
    {
        bool IsValid { get; }
        IList<string> ValidationMessages { get; }
        ISearchResult<RateResetMarketActivity> ExecuteSearch();
        ISearchResult<RateResetMarketActivity> ExecuteSearchWithoutPaging(ArsVrdoSearchCriteriaForm searchCriteria,
            bool isUpLevelBrowser, bool useDisplayLimit);
    }
}
