// The web host's part for the Business tests that read the session: a real HttpContext with an
// in-process session, made after the program's configuration was kept, and dropped again on Dispose.
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Emma.Config;
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Tests.Business
{
    internal sealed class SessionKit : IDisposable
    {
        public SessionKit(EmmaAccount account = null)
        {
            var unused = Configuration.Instance;
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s1",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            if (account != null)
            {
                Session["emmaAccount"] = account;
            }
        }

        public HttpSessionState Session => HttpContext.Current.Session;

        public void Dispose()
        {
            HttpContext.Current = null;
        }
    }
}
