/*
 * Names the two offering-type codes, municipal fund security and bond, as static string fields.
 */
namespace NorroRen.BusinessModel.Model
{
    public static class OfferingType
    {
        public static string MunicipalFundSecurity = "MFS";
        public static string Bond = "BOND";
    }
}
