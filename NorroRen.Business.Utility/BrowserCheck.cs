using System;
using System.Linq;
using Emma.Config;

namespace NorroRen.Business.Utility
{
    using System.Diagnostics.CodeAnalysis;

    public class BrowserCheck : IBrowserCheck
    {
        private readonly IConfiguration _configuration;

        public BrowserCheck(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        [ExcludeFromCodeCoverage]
        public BrowserCheck() : this(Configuration.Instance)
        {
        }

        /// <summary>
        /// True when any configured entry occurs in the agent string. The match is ordinal and
        /// case-sensitive, and a null userAgent throws.
        /// </summary>
        public bool UpLevelBrowser(string userAgent)
        {
            var upLevelBrowsersString = _configuration.Properties["UpLevelBrowsers", true];
            // The setting is comma-separated. Blank entries are dropped and each entry is trimmed
            // before matching.
            var upLevelBrowsers = upLevelBrowsersString.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var browser in upLevelBrowsers)
            {
                if (userAgent.Contains(browser.Trim()))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
