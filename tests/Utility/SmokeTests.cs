using NorroRen.Business.Utility;
using Xunit;

namespace NorroRen.Tests.Utility
{
    public class SmokeTests
    {
        [Fact]
        public void Browser()
        {
            Assert.True(new BrowserCheck().UpLevelBrowser("Mozilla/5.0 Chrome/120"));
        }
    }
}
