using System;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Emma.Config;
using log4net;
using TORROTO.Utilities;

namespace NorroRen.Business.Domain
{
    /// <summary>
    /// Manager class that deals with the UserAccountCookie
    /// </summary>
    public class UserAccountCookieManager : Domain.IUserAccountCookieManager
    {

        /// <summary>
        /// Cookie names are fixed strings; GetCookieName maps the keys "permanent" and "session" to
        /// these, so renaming one orphans cookies already in browsers.
        /// </summary>
        private const string MyEmmaPermanentCookieNameNew = "meacctae";
        private const string MyEmmaSessionCookieNameNew = "meacctse";

        private readonly IConfiguration _configuration;
        private readonly IAesCertEncryptor _encryptor;

        public UserAccountCookieManager(IConfiguration configuration, IAesCertEncryptor encryptor)
        {
            _configuration = configuration;
            _encryptor = encryptor;
        }

        [ExcludeFromCodeCoverage]
        public UserAccountCookieManager():this(Configuration.Instance, new AesCertEncryptor(Configuration.Instance.Properties["EncryptionCertSerialNumber", true], false))
        {
            
        }

        /// <summary>
        /// Only the exact lowercase keys "permanent" and "session" are recognised; any other key,
        /// including null, returns null.
        /// </summary>
        public string GetCookieName(string cookie)
        {
            switch (cookie)
            {
                case "permanent":
                    return MyEmmaPermanentCookieNameNew;
                case "session":
                    return MyEmmaSessionCookieNameNew;
                default:
                    return null;
            }
        }


        /// <summary>
        /// Both existing cookies are expired first, so a sign-in never leaves a stale cookie of the
        /// other kind behind, even when the account id turns out to be empty.
        /// </summary>
        public void SetupCookies(string userAccountId, bool rememberMe, DateTime roleAttestationDate)
        {
            ExpirePermanentCookie();
            ExpireSessionCookie();

            // An empty or null id stops here after the expiry above, so the call then acts as a
            // sign-out.
            if (string.IsNullOrEmpty(userAccountId))
            {
                LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.SetupCookies userAccountId is null ");
                return;
            }
            //Permanent Cookie
            if (rememberMe)
            {
                // The role attestation date is used directly as the permanent cookie's expiry.
                SetPermanentCookie(userAccountId, roleAttestationDate);
            }
            else
            {
                //Session Cookie
                SetSessionCookie(userAccountId);
            }
        }

        /// <summary>
        /// This method sets up the permanent cookie, which expires at the given date.
        /// </summary>
        /// <param name="userAccountId"></param>
        /// <param name="expireCookieDate"></param>
        private void SetPermanentCookie(string userAccountId, DateTime expireCookieDate)
        {
            // set the Cookie if it already exists if not create a new one.
            var perm_cookie = HttpContext.Current.Request.Cookies[GetCookieName("permanent")] ??
                    new HttpCookie(GetCookieName("permanent"));

            //encrypt users account id and store it
            perm_cookie.Value = _encryptor.Encrypt(userAccountId);

            // Expires here comes straight from the caller, so a past date makes the browser drop
            // the cookie at once.
            perm_cookie.Expires = expireCookieDate;
            // The domain must match the one used when expiring, or the browser keeps a second
            // cookie under a different domain.
            SetDomainName(perm_cookie, HttpContext.Current.Request.Url);
            HttpContext.Current.Response.Cookies.Set(perm_cookie);

            LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.SetPermanentCookie for userAccountId: {0}, cookie details: {1}", userAccountId, "domain: " + perm_cookie.Domain + " ; Name: " + perm_cookie.Name + " ; Expires: " + perm_cookie.Expires);

            // Reading the response collection back shows what will actually be sent, not just the
            // local object.
            var response = HttpContext.Current.Response.Cookies[perm_cookie.Name];
            LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.SetPermanentCookie for userAccountId: {0}, cookie details: {1}", userAccountId, response != null ? ("domain: " + response.Domain + " ; permCookie: " + perm_cookie.Name + " ; Expires: " + response.Expires) : "The permanent cookie set in HttpContext.Current.Response.Cookies is null");
        }

        /// <summary>
        /// Expires is cleared, so the browser keeps this cookie only until it closes.
        /// </summary>
        private void SetSessionCookie(string userAccountId)
        {
            var sess_cookie = HttpContext.Current.Request.Cookies[GetCookieName("session")] ??
                              new HttpCookie(GetCookieName("session"));

            //encrypt users account id and store it
            sess_cookie.Value = _encryptor.Encrypt(userAccountId);
            // The request's cookie was just expired by ExpireSessionCookie: clear that expiry.
            sess_cookie.Expires = DateTime.MinValue;
            SetDomainName(sess_cookie, HttpContext.Current.Request.Url);

            LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.SetSessionCookie for userAccountId: {0}, cookie details: {1}", userAccountId, "domain: " + sess_cookie.Domain + " ; Name: " + sess_cookie.Name + " ; Expires: " + sess_cookie.Expires);

            HttpContext.Current.Response.Cookies.Set(sess_cookie);
        }

        /// <summary>
        ///     this method expires the permanent cookie.
        /// </summary>
        private void ExpirePermanentCookie()
        {
            // Outside a web request there is no context, and nothing is expired.
            if (HttpContext.Current == null)
                return;

            var perm_cookie = HttpContext.Current.Request.Cookies[GetCookieName("permanent")];
            if (perm_cookie == null)
            {
                LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.ExpirePermanentCookie - cookie {0}  is null", HttpContext.Current.Request.Cookies[GetCookieName("permanent")]);
                return;
            }
            // The domain is set before expiring so the expiry matches the cookie that was
            // originally written with the configured domain.
            SetDomainName(perm_cookie, HttpContext.Current.Request.Url);
            // A date in the past tells the browser to delete the cookie.
            perm_cookie.Expires = DateTime.Today.AddDays(-1);
            LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.ExpirePermanentCookie - Expiring cookie, details - Value: {0}", "domain: " + perm_cookie.Domain + " ; Name: " + perm_cookie.Name + " ; Expires: " + perm_cookie.Expires);

            HttpContext.Current.Response.Cookies.Set(perm_cookie);
        }

        /// <summary>
        /// This method expires a cookie, cause this guy is expected to be valid for current session,which should expire when the browser is closed.
        /// </summary>
        private void ExpireSessionCookie()
        {
            if (HttpContext.Current == null)
                return;

            // Expiry is the only way to remove a cookie from the browser, so the request cookie is
            // sent back with a past date.
            var sess_cookie = HttpContext.Current.Request.Cookies[GetCookieName("session")];
            if (sess_cookie == null)
            {
                LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.ExpireSessionCookie - cookie is null");
                return;
            }
            SetDomainName(sess_cookie, HttpContext.Current.Request.Url);
            sess_cookie.Expires = DateTime.Today.AddDays(-1);
            LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.ExpireSessionCookie - Expiring cookie, details - Value: {0}", "domain: " + sess_cookie.Domain + " ; Name: " + sess_cookie.Name + " ; Expires: " + sess_cookie.Expires);

            HttpContext.Current.Response.Cookies.Set(sess_cookie);
        }

        /// <summary>
        /// this is the method the extracts the account id from the cookies.
        /// default value is null. if there is a decryption error, the cookie is expired and null is returned.
        /// </summary>
        /// <returns></returns>
        public string GetEmmaAccountId()
        {
            // When both cookies exist the session cookie is read last and its result wins,
            // including a null after a failed decrypt.
            string accountId = null;
            var permCookie = HttpContext.Current.Request.Cookies[GetCookieName("permanent")];
            var sessCookie = HttpContext.Current.Request.Cookies[GetCookieName("session")];

            if (permCookie != null)
            {
                try
                {
                    accountId = _encryptor.Decrypt(permCookie.Value);
                }
                catch (Exception e)
                {
                    // Any decrypt failure is logged and the unreadable cookie is expired, so the
                    // same bad value is not retried on later requests.
                    LogManager.GetLogger("Exception").Info(string.Format("GetEmmaAccountId Decrypt Cookie Value ({0}) error: ", permCookie.Value), e);
                    accountId = null;
                    permCookie.Expires = DateTime.Today.AddDays(-1);
                    HttpContext.Current.Response.Cookies.Set(permCookie);
                }
            }
            if (sessCookie != null)
            {
                try
                {
                    accountId = _encryptor.Decrypt(sessCookie.Value);
                }
                catch (Exception e)
                {
                    LogManager.GetLogger("Exception").Info(string.Format("GetEmmaAccountId Decrypt Cookie Value ({0}) error: ", sessCookie.Value), e);
                    accountId = null;
                    sessCookie.Expires = DateTime.Today.AddDays(-1);
                    HttpContext.Current.Response.Cookies.Set(sessCookie);
                }
            }
            return accountId;
        }

        /// <summary>
        /// This method sets the cookie domain to the domain name from the config, unless the host is localhost.
        /// </summary>
        /// <param name="cookie"></param>
        /// <param name="url"></param>
        public void SetDomainName(HttpCookie cookie, Uri url)
        {
            // Reading MyEmmaCookieDomainName with true, both here and below, means the
            // configuration setting must be present.
            LogManager.GetLogger("Exception").DebugFormat("UserAccountCookieManager.SetDomainName for Cookie DnsSafeHost : {0}, domain name in config {1}, url {2}",url.DnsSafeHost, _configuration.Properties["MyEmmaCookieDomainName", true], url.AbsoluteUri);

            // Hosts beginning with "localhost" keep the default host-only domain; every other host
            // gets the configured domain, so the cookie can be shared across its subdomains.
            if (!url.DnsSafeHost.StartsWith("localhost", StringComparison.InvariantCultureIgnoreCase))
                cookie.Domain = _configuration.Properties["MyEmmaCookieDomainName", true];
        }
    }
}
