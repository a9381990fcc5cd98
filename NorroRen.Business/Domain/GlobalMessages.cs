/*
 * Builds the generic system-error text with the support phone number read from configuration;
 * SystemErrorMessage captures that text once, when the type initializes.
 */
using Emma.Config;

namespace NorroRen.Business.Domain
{
    public static class GlobalMessages 
    {
        public static string SystemErrorStringBuilder()
        {
            return $"A system error occurred and your request was not completed. Please call the TORROTO support line at {Configuration.Instance.Properties["TORROTO_PHONE_CALL_CENTER"]} if this error persists.";
        }
        public static readonly string SystemErrorMessage = SystemErrorStringBuilder();
    }
}
