/*
 * Runs advanced searches that return RecentCDInformation results, with IsCDValid and
 * ValidationMessages reporting validity. It also supplies MVC select lists for search type,
 * security type and categories; GetSearchCategoriesList takes a search type string.
 */
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.Search;
using System.Collections.Generic;
using System.Web.Mvc;

namespace NorroRen.Business.Domain.SearchDomain
{
    public interface ICDAdvancedSearchFacade
    {
        bool IsCDValid { get; }
        IList<string> ValidationMessages { get; }

        ISearchResult<RecentCDInformation> ExecuteCDSearch(CDSearchCriteriaForm criteriaForm, bool isUpLevelBrowser);

        List<SelectListItem> GetSearchTypeList();

        List<SelectListItem> GetSecurityTypeList();

        List<SelectListItem> GetSearchCategoriesList(string searchType);
    }
}
