using NorroRen.Business.DataAccess.TorrotoIlogWSProxy;
using System.Collections.Generic;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Wraps the generated ITorrotoIlogWS client, returning lists instead of arrays.
    /// </summary>
    public interface ITorrotoIlogWSDataProvider
    {
        /// <summary>
        /// Searches dealers and municipal advisors by id and name together.
        /// </summary>
        List<DealerMAOrg> DealerMASearch(string torrotoId, string dealerName );

        List<OrgName> IterativeDealerMASearch(string dealerName);

    }
}
