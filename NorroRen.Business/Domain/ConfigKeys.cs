/*
 * Defines the configuration key string used to look up the Google Analytics account number.
 */
namespace NorroRen.Business.Domain
{
    public class ConfigKeys
    {
        public const string GoogleAnalyticsAccountNumber = "GAAccountNumber";
    }
}
