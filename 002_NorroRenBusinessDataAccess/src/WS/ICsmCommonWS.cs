using System.Collections.Generic;
using NorroRen.Business.DataAccess.DAO;
using NorroRen.Business.DataAccess.SecurityMasterSearchWSProxy;
using NorroRen.Business.Resources;
using NorroRen.Business.Utility;
using NorroRen.BusinessModel.Model.CusipMonthlyRun;
using NorroRen.BusinessModel.Model.Unwraps;
using SecurityMaster.Contracts.CsmCommon;
using SecurityMaster.Contracts.CusipMonthlyRun;
using SecurityMaster.Contracts.LocalPA;
using SecurityMaster.Contracts.NonSubmission;
using SecurityMaster.Contracts.SplitBond;

namespace NorroRen.Business.DataAccess.WS
{
    /// <summary>
    /// Reads long-term ratings for the securities described by the request model.
    /// </summary>
    public interface ICsmCommonWS
    {
        List<LTRatingResult> GetLtRatings(LTRatingRequestModel ltRatingRequestModel);
    }
}
