/*
 * Declares pre-sale reads: documents for a nine-character CUSIP, and catalog entries matching a
 * search criteria form.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.BusinessModel.Model.PreSale;
using NorroRen.BusinessModel.Model.Search;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IPreSaleSubmissionDao
    {
        List<Document> GetPreSaleDocumentsByCusip(string cusip9);
        List<PreSaleCatalog> GetPreSaleSearch(PreSaleSearchCriteriaForm criteria);
    }
}
