/*
 * Declares rate reset reads by CUSIP with security ids and an ARS/VRDO indicator, ARS order info
 * grouped under string keys, and the most recent ARS/VRDO detail.
 */
using NorroRen.BusinessModel.Model;
using System.Collections.Generic;

namespace NorroRen.Business.DataAccess.DAO
{
    public interface IRateResetDao
    {
        List<RateReset> GetRateResetsByCusipAndResetTypeIndicator(string cusip, List<string> securityIds, string arsVRDOIndicator);
        Dictionary<string, List<ArsOrderInformation>> GetArsOrderInfo(string cusip);
        ArsVrdoMostRecentDetail GetArsVrdoMostRecentDetailByCusipAndType(string cusip, string indicator);
    }
}
