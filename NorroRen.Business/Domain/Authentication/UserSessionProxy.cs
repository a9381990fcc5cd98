/*
 * Reads and writes the user's User2 data in the ASP.NET session under "userData". Reads return
 * null when there is no session or when the stored object isn't a User2.
 */
using System.Web;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;

namespace NorroRen.Business.Domain.Authentication
{
    public class UserSessionProxy : IUserSessionProxy
    {
        public User2 UserData
        {
            get { return (HttpContext.Current.Session != null) ? HttpContext.Current.Session["userData"] as User2 : null; }
            set { HttpContext.Current.Session["userData"] = value; }
        }
    }
}
