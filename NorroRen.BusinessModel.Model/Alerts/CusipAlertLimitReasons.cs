/*
 * String labels for why a CUSIP alert limit applies: grouped domain, domain, individual or role.
 */
namespace NorroRen.BusinessModel.Model.Alerts
{
    public static class CusipAlertLimitReasons
    {
        public const string GroupedDomain = "GROUPED DOMAIN";
        public const string NonGroupedDomain = "DOMAIN";
        public const string Individual = "INDVIDUAL";
        public const string Role = "ROLE";
    }
}
