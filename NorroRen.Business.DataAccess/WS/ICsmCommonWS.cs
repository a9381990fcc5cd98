/*
 * Contract for fetching long-term rating results as a list, built from a single request model.
 */
using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.Utility;
using SecurityMaster.Contracts.CsmCommon;

namespace NorroRen.Business.DataAccess.WS
{
    public interface ICsmCommonWS
    {
        List<LTRatingResult> GetLtRatings(LTRatingRequestModel ltRatingRequestModel);
    }
}
