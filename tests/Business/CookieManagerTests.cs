using System;
using System.Web;
using NorroRen.Business.Domain;
using Xunit;

namespace NorroRen.Tests.Business
{
    // The MyEmma account cookies (UserAccountCookieManager) on a real request and response, and the
    // disclaimer cookie settings.
    public class CookieManagerTests : IDisposable
    {
        /// <summary>
        /// Each test starts its own request through WebHostKit, so resetting after every test keeps
        /// one test's request, session and cookies out of the next.
        /// </summary>
        public void Dispose()
        {
            WebHostKit.Reset();
        }

        /// <summary>A cookie holding the account id as the manager itself writes it.</summary>
        private static HttpCookie Written(string name, string accountId)
        {
            WebHostKit.Start();
            // Passing "meacctae" turns rememberMe on, so the manager writes that cookie; any other
            // name makes it write the session cookie. The value is copied from what was sent,
            // because the cookie does not hold the plain id.
            new UserAccountCookieManager().SetupCookies(accountId, name == "meacctae", DateTime.Today.AddDays(30));
            return new HttpCookie(name, WebHostKit.Sent(name).Value);
        }

        [Theory]
        [InlineData(true, "meacctae", "meacctse")]
        [InlineData(false, "meacctse", "meacctae")]
        public void SetupCookies_ExpiresBothCookies_ThenSetsThePermanentOrTheSessionOne(bool rememberMe, string set, string expired)
        {
            // Both cookies are on the request, so the test can see one of them expired and the
            // other set in the same response.
            WebHostKit.Start("http://emma.example.org/", new HttpCookie("meacctae", "a"), new HttpCookie("meacctse", "b"));

            new UserAccountCookieManager().SetupCookies("U123", rememberMe, D.T("2025-03-01"));

            var cookie = WebHostKit.Sent(set);
            // DateTime.MinValue leaves the session cookie without an expiry, so it ends with the
            // browser session.
            Assert.Equal(rememberMe ? D.T("2025-03-01") : DateTime.MinValue, cookie.Expires);
            Assert.Equal("127.0.0.1", cookie.Domain);
            // The stored value is not the raw account id, yet the next request reads "U123" back
            // from it.
            Assert.NotEqual("U123", cookie.Value);
            // A cookie is expired by dating it the day before today.
            Assert.Equal(DateTime.Today.AddDays(-1), WebHostKit.Sent(expired).Expires);
            WebHostKit.Start("http://emma.example.org/", new HttpCookie(set, cookie.Value));
            Assert.Equal("U123", new UserAccountCookieManager().GetEmmaAccountId());
        }

        [Theory]
        [InlineData("http://localhost:8080/MyEmma", null)]
        [InlineData("http://emma.example.org/MyEmma", "127.0.0.1")]
        public void TheCookieDomain_IsTheConfiguredOne_ExceptOnLocalhost(string url, string domain)
        {
            WebHostKit.Start(url);

            new UserAccountCookieManager().SetupCookies("U123", false, DateTime.Today);

            // On localhost the domain stays null; elsewhere it is the configured domain, whatever
            // the host in the URL is.
            Assert.Equal(domain, WebHostKit.Sent("meacctse").Domain);
        }

        [Fact]
        public void SetupCookies_WithNoAccount_OnlyExpiresTheCookies()
        {
            WebHostKit.Start("http://emma.example.org/", new HttpCookie("meacctse", "b"));

            new UserAccountCookieManager().SetupCookies(null, true, D.T("2025-03-01"));

            // Only the cookie the request carried appears in the response, expired; nothing new is
            // written without an account.
            Assert.Equal(new[] { "meacctse" }, HttpContext.Current.Response.Cookies.AllKeys);
            Assert.Equal(DateTime.Today.AddDays(-1), WebHostKit.Sent("meacctse").Expires);
        }

        [Theory]
        [InlineData("U1", "U2", "U2")]
        [InlineData("U1", null, "U1")]
        [InlineData(null, null, null)]
        public void GetEmmaAccountId_ReadsTheSessionCookieOverThePermanentOne(string permanent, string session, string expected)
        {
            // Written starts a host of its own, so both cookies are built before the request they
            // are put on.
            var cookies = new[] { permanent == null ? null : Written("meacctae", permanent), session == null ? null : Written("meacctse", session) };
            WebHostKit.Start("http://emma.example.org/", Array.FindAll(cookies, c => c != null));

            Assert.Equal(expected, new UserAccountCookieManager().GetEmmaAccountId());
            // Reading the account id writes no cookies when every cookie can be read.
            Assert.Empty(HttpContext.Current.Response.Cookies.AllKeys);
        }

        [Fact]
        public void GetEmmaAccountId_ExpiresACookieItCannotRead()
        {
            WebHostKit.Start("http://emma.example.org/", Written("meacctae", "U1"), new HttpCookie("meacctse", "not-encrypted"));

            // A session cookie that cannot be read gives null; the permanent cookie is not used
            // instead, and only the unreadable cookie is expired.
            Assert.Null(new UserAccountCookieManager().GetEmmaAccountId());

            Assert.Equal(new[] { "meacctse" }, HttpContext.Current.Response.Cookies.AllKeys);
            Assert.Equal(DateTime.Today.AddDays(-1), WebHostKit.Sent("meacctse").Expires);
        }

        [Fact]
        public void DisclaimerCookie_NamesAndValueComeFromTheSettings()
        {
            var config = new DisclaimerCookieConfig();

            Assert.Equal(new[] { "Disclaimer2", "Disclaimer", "accepted" }, new[] { config.DisclaimerCookieName, config.PreviousDisclaimerCookieName, config.DisclaimerCookieValue });
        }
    }
}
