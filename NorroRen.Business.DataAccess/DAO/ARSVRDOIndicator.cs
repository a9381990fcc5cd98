using NorroRen.BusinessModel.Model;

namespace NorroRen.Business.DataAccess.DAO
{
    /// <summary>
    /// The values of the ars_vrdo_ind column and of the indicator callers pass to the rate reset
    /// lookups; they are the short instrument type codes.
    /// </summary>
    public static class ARSVRDOIndicator
    {
        public const string ARS = ShortInstrumentType.ARS;
    }
}
