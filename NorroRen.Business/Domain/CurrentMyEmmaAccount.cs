/*
 * Keeps the signed-in user's EMMA account, gateway user id and authorized systems string in the
 * ASP.NET session of the current request. Each getter goes through HasSessionValue, so a missing
 * context, session or value yields null instead of throwing. The setters write straight to
 * HttpContext.Current.Session, so they need a live request with session state.
 */
using log4net;
using System;
using System.Web;
using GatewayContracts.EmmaAccountWS.Model;

namespace NorroRen.Business.Domain
{
    public class CurrentMyEmmaAccount : ICurrentMyEmmaAccount
    {
        public ILog Log = LogManager.GetLogger("Exception");
        /// <summary>
        /// The key ends in a space, and any other code reading this session entry must use the
        /// exact same string.
        /// </summary>
        private const string _gatewayUserId = "GatewayUserId ";
        private const string _authorizedSystems = "AuthorizedSystems";

        public EmmaAccount EmmaAccount
        {
            get
            {
                if (HasSessionValue("emmaAccount"))
                {
                    return HttpContext.Current.Session["emmaAccount"] as EmmaAccount;
                }
                return null;
            }
            set
            {
                // Logs only whether the value is null, so True means the account is being cleared.
                Log.DebugFormat("setting the HttpContext.Current.Session[emmaAccount]  {0}", value == null);
                HttpContext.Current.Session["emmaAccount"] = value;
            }
        }

        public string EmmaAccountUserId
        {
            // Null when no account is in session.
            get => EmmaAccount?.AccountId;
        }

        public string GatewayUserId
        {
            get
            {
                if (HasSessionValue(_gatewayUserId))
                {
                    return HttpContext.Current.Session[_gatewayUserId] as string;
                }
                return null;
            }
            set
            {
                HttpContext.Current.Session[_gatewayUserId] = value;
            }
        }

        /// <summary>
        /// True once any gateway user id has been stored for this session.
        /// </summary>
        public bool MergedUserHasSession => GatewayUserId != null;

        public string AuthorizedSystems
        {
            get
            {
                if (HasSessionValue(_authorizedSystems))
                {
                    return HttpContext.Current.Session[_authorizedSystems] as string;
                }
                return null;
            }
            set
            {
                HttpContext.Current.Session[_authorizedSystems] = value;
            }
        }

        private bool HasSessionValue(string key)
        {
            // The checks short-circuit in order, so the session is never indexed when there is no
            // context or no session.
            var hasIt = HttpContext.Current != null
                && HttpContext.Current.Session != null
                && HttpContext.Current.Session[key] != null;

            return hasIt;
        }
    }
}
