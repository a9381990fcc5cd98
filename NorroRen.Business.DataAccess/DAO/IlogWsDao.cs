/*
 * Authenticates users and reads user rights and organization data through an injected gateway
 * client, tagging authentication calls with a fixed system identifier.
 */
using System.Collections.Generic;
using System.Linq;
using NorroRen.Business.DataAccess.GatewayWS2Proxy;
using NorroRen.Business.DataAccess.Authentication;
using NorroRen.BusinessModel.Model;
using Emma.Config;
using System.Diagnostics.CodeAnalysis;

namespace NorroRen.Business.DataAccess.DAO
{
    public class ILogWSDAO : IIlogWsDao
    {
        /// <summary>
        /// System identifier sent with both password and GUID authentication.
        /// </summary>
        private const string EMMA_SYSTEM = "EMMA";
        private readonly GatewayWS2Client _service;

        /// <summary>
        /// Lets callers supply the client; the parameterless constructor builds one through
        /// WebServiceFactory.
        /// </summary>
        public ILogWSDAO(GatewayWS2Client client)
        {
            _service = client;
        }

        [ExcludeFromCodeCoverage]
        public ILogWSDAO() : this(WebServiceFactory.Create<GatewayWS2Client, IGatewayWS2>(null))
        {
        }


        public User2 Authenticate(string userName, string pwd)
        {
            var user2 = _service.Authenticate(userName, pwd, EMMA_SYSTEM);
            // A null user from the gateway becomes a DAOException, so callers never receive null
            // from this method.
            if (user2 == null) throw new DAOException("Not able to Authenticate user from ILog");
            return user2;
        }

        public List<string> GetUserRights(User2 user)
        {
            // Returns null, not an empty list, when the user or its Rights array is missing;
            // otherwise returns a new list copied from Rights.
            if (user != null && user.Rights != null)
            {
                List<string> userRights = new List<string>();
                userRights = user.Rights.ToList();

                return userRights;
            }
            else
            {
                return null;
            }
        }

        public User2 AuthenticateGuid(string guid)
        {
            // Unlike Authenticate, a null result is passed back to the caller unchanged.
            return _service.AuthenticateGuid(guid, EMMA_SYSTEM);
        }

        public string GetGuid(string username)
        {
            return _service.GetGuid(username);
        }

        /// <summary>
        /// Virtual, so a subclass can replace these gateway lookups.
        /// </summary>
        public virtual List<Organization2> GetMultipleOrgs(string[] torrotoIds)
        {
            return _service.GetMultipleOrgs(torrotoIds).ToList();
        }

        public virtual Organization2 GetOrgData(string torrotoId)
        {
            return _service.GetOrgData(torrotoId);
        }
    }
}
