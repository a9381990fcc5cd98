using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using SecurityMaster.Contracts.Kroll;
using NorroRen.Business.Utility;
using NorroRen.Business.DataAccess.KrollRatingWSProxy;
using NorroRen.BusinessModel.Security.Rating;

namespace NorroRen.Business.DataAccess.WS
{
    public interface IKrollRatingWS
    {
        /// <summary>
        /// Returns one entry per rating found for the CUSIP.
        /// </summary>
        List<KrollRatingDetail> GetDetailRatings(string cusip);
    }
}
