using NorroRen.BusinessModel.Model.Search;
using NorroRen.BusinessModel.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Masthead quick search, used both for the search-ahead box and for the full results page.
    /// </summary>
    public interface IQuickSearchProcessor
    {
        /// <summary>
        /// Performs the AJAX hits for the auto-complete search
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="isDataport"></param>
        /// <returns></returns>
        List<SearchResultItem> GetSearchAheadResults(string searchText, bool isDataport = false);

        /// <summary>
        /// Turns a chosen search-ahead item into a navigation target.
        /// </summary>
        string ResolveNavigate(string type, string key, string terms);

        /// <summary>
        /// Performs the actual search from the results page
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        QuickSearchResults Search(QuickSearchParameters parameters);


        /// <summary>
        /// Checks the search text for a CUSIP-9 and returns it as a string.
        /// </summary>
        string CheckCusip9(string searchText);

        /// <summary>
        /// Same check as CheckCusip9, for the six-character issuer prefix.
        /// </summary>
        string CheckCusip6(string searchText);

        /// <summary>
        /// Returns a list of errors for masthead input; an empty list means the input passed.
        /// </summary>
        List<CriteriaValidationError> ValidateMastHeadInput(string searchTerms);

        /// <summary>
        /// Normalises raw search text before it is validated or searched.
        /// </summary>
        string CleanSearchText(string searchText);
    }
}
