/*
 * Contract returning a list of SnpDetailRating entries for a security id, one call per security.
 */
using System.Collections.Generic;
using NorroRen.BusinessModel.Model;
using NorroRen.Business.Utility;
using NorroRen.Business.DataAccess.DAO;
using SecurityMaster.Contracts.Snp;

namespace NorroRen.Business.DataAccess.WS
{
    public interface ISnpRatingWS
    {
        List<SnpDetailRating> GetDetailRatings(string securityId);
    }
}
