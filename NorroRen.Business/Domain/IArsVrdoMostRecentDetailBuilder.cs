/*
 * Declares lookup of the latest ARS/VRDO detail by CUSIP and rate reset indicator.
 */
using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.Domain
{
    public interface IArsVrdoMostRecentDetailBuilder
    {
        ArsVrdoMostRecentDetail GetArsVrdoMostRecentDetailByCusipAndRateResetIndicator(string cusip, string indicator);
    }
}
