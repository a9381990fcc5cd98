// The web host's part for the Business tests: a real ASP.NET HttpContext (request with its URL and
// cookies, response, in-process session) as HttpContext.Current, and its reset after each test.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Emma.Config;

namespace NorroRen.Tests.Business
{
    internal static class WebHostKit
    {
        /// <summary>
        /// A new request for the URL carrying the given cookies, with an empty session. The program's
        /// configuration is kept first (Mono's System.Web swaps it once), and the application is given a
        /// virtual path: under Mono, System.Web's own settings (read by new HttpCookie, for one) are
        /// found only for an application that has one.
        /// </summary>
        public static HttpContext Start(string url = "http://emma.example.org/", params HttpCookie[] cookies)
        {
            ProgramConfiguration.Keep();
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            var context = new HttpContext(new HttpRequest("", url, ""), new HttpResponse(new StringWriter()));
            foreach (var cookie in cookies)
            {
                context.Request.Cookies.Add(cookie);
            }
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test-session",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            return HttpContext.Current = context;
        }

        public static void Reset()
        {
            HttpContext.Current = null;
        }

        /// <summary>The cookie of that name the response sends back, or null.</summary>
        public static HttpCookie Sent(string name)
        {
            var cookies = HttpContext.Current.Response.Cookies;
            return cookies.AllKeys.Contains(name) ? cookies[name] : null;
        }
    }
}
