/*
 * Reads the current disclaimer cookie name and value, plus the name under an older key, from
 * configuration on each property access. The parameterless constructor binds to the shared
 * Configuration.Instance, and the other constructor takes an injected configuration, for example
 * in tests.
 */
using Emma.Config;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.Business.Domain
{
    public class DisclaimerCookieConfig
    {
        private const string _oldCookieName = "DisclaimerCookieName";

        private const string _newCookieName = "DisclaimerCookieName2";
        private const string _newCookieValue = "DisclaimerCookieValue2";

        private readonly IConfiguration _configuration;

        public DisclaimerCookieConfig(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        [ExcludeFromCodeCoverage]
        public DisclaimerCookieConfig()
            : this(Configuration.Instance)
        {
        }

        public string DisclaimerCookieName => _configuration.Properties[_newCookieName, true];
        /// <summary>
        /// Reads a different key from DisclaimerCookieName, so the current and previous names can
        /// differ.
        /// </summary>
        public string PreviousDisclaimerCookieName => _configuration.Properties[_oldCookieName, true];

        public string DisclaimerCookieValue => _configuration.Properties[_newCookieValue, true];
    }
}
