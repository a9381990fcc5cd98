/*
 * Contract returning a list of KrollRatingDetail entries for a CUSIP, rather than one detail
 * object.
 */
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using SecurityMaster.Contracts.Kroll;
using NorroRen.Business.Utility;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IKrollRatingWS
    {
        List<KrollRatingDetail> GetDetailRatings(string cusip);
    }
}
