/*
 * Lists presale issues by a named time period or by search criteria, and supplies state options as
 * MVC select list items.
 */
using NorroRen.BusinessModel.Model.PreSale;
using NorroRen.BusinessModel.Model.Search;
using System.Collections.Generic;
using System.Web.Mvc;

namespace NorroRen.Business.Domain
{
    public interface IMarketActivityProcessor
    {
        List<PreSaleModelItem> GetPSIssuesByDateRange(string timePeriod = "LastYear");

        List<PreSaleModelItem> PSSearch(PreSaleSearchCriteriaForm criteria);

        List<SelectListItem> GetStateList();
    }
}
