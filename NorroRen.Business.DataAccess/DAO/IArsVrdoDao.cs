/*
 * Declares a search returning rate-reset market activity for criteria, plus a write-only MaxRows
 * setting.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IArsVrdoDao
    {
        List<RateResetMarketActivity> ArsVrdoSearch(ArsVrdoSearchCriteriaForm criteria);
        int MaxRows { set; }
    }
}
