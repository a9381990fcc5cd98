// The web host's part for the Business tests that read the session: WebHostKit's HttpContext, with
// an account in its session when one is given, dropped again on Dispose.
using System;
using System.Web;
using System.Web.SessionState;
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Tests.Business
{
    internal sealed class SessionKit : IDisposable
    {
        public SessionKit(EmmaAccount account = null)
        {
            WebHostKit.Start("http://127.0.0.1/");
            if (account != null)
            {
                Session["emmaAccount"] = account;
            }
        }

        public HttpSessionState Session => HttpContext.Current.Session;

        public void Dispose()
        {
            WebHostKit.Reset();
        }
    }
}
