using NorroRen.Business.Domain.GatewayMyEmmaMerge;
using NorroRen.Business.Utility;
using GMEMergeClientLib;
using GMEMergeDataModel.DTO;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using Emma.Config;

namespace NorroRen.Business.Domain.GatewayMyEmmaMerge
{
    /// <summary>
    /// Wraps the merge web API client and turns each response into a plain value, so a non-success
    /// response code becomes false, null or an empty string, never an exception from here.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GatewayMyEmmaMerge:IGatewayMyEmmaMerge
    {
        private readonly IGMEMergeWebAPIClient _gmeMergeClient;
        /// <summary>
        /// The default constructor reads the certificate number and endpoint URL as required
        /// configuration properties and loads the certificate from the local machine personal store
        /// when the object is created.
        /// </summary>
        public GatewayMyEmmaMerge()
            : this(new GMEMergeWebAPIClient(CertificateService.GetCertificate(Configuration.Instance.Properties["emma_gateway_auth_cert_num", true], StoreName.My, StoreLocation.LocalMachine),null, Configuration.Instance.Properties["gateway_myemma_merge_endpoint_url", true]))
        {}

        public GatewayMyEmmaMerge(IGMEMergeWebAPIClient gmeMergeClient)
        {
            _gmeMergeClient = gmeMergeClient;
        }

        public bool ShouldUserMergeToGateway(string myEmmaEmailAddress)
        {
            var response = _gmeMergeClient.ShouldUserMergeToGateway(myEmmaEmailAddress);
            // A failed call reads as "do not merge", so callers cannot tell a service failure from
            // a real no.
            return response.ResponseCode == ResponseCode.Success ? response.BoolResponse : false;
        }

        public List<string> GetMatchingGatewayAccounts(string myEmmaEmailAddress)
        {
            var response = _gmeMergeClient.GetMatchingGatewayAccounts(myEmmaEmailAddress);
            // Null here means the call failed, which callers must tell apart from a successful
            // empty list.
            return response.ResponseCode == ResponseCode.Success ? response.MatchingAccounts : null;
        }

        public bool MergeAccounts(string myEmmaEmailAddress, string gatewayUserId)
        {
            var response = _gmeMergeClient.MergeAccounts(myEmmaEmailAddress, gatewayUserId);
            return response.ResponseCode == ResponseCode.Success ? response.BoolResponse : false;
        }

        public string GetMyEmmaUserAccountId(string gatewayUserId)
        {
            var response = _gmeMergeClient.GetMyEmmaUserAccountId(gatewayUserId);
            return response.ResponseCode == ResponseCode.Success ? response.MyEmmaUserAccountId : null;
        }

        public Dictionary<string,string> GetMatchingGatewayRights(string gatewayUserId)
        {
            var response = _gmeMergeClient.GetMatchingGatewayRights(gatewayUserId);
            // Null means the call failed; the key and value meaning of the returned map comes from
            // the gateway.
            return response.ResponseCode == ResponseCode.Success ? response.AuthorizedSystems : null;
        }
        /// <summary>Returns the Emma user Id based on the guid passed to the method.</summary>
        /// <param name="guid">The Emma generated current guid</param>
        /// <returns>EMMA User Id of the user or empty string if their is no match.</returns>
        public string ValidateEmmaGuid(string guid)
        {
            // "GWUI" is sent as the second argument of every guid check made from this class.
            var response = _gmeMergeClient.AuthenticateWithGuid(guid, "GWUI");
            // Failure gives String.Empty rather than null, unlike the other lookups in this class.
            return response.ResponseCode == ResponseCode.Success ? response.User.MyEmmaUserAccountId : String.Empty;
        }

        /// <summary>Returns a boolean if there is a matching account attached to the Myemma email address. </summary>
        /// <param name="myEmmaEmailAddress">MyEmma email address</param>
        /// <returns>True if there is no associated gateway Account to that email address</returns>
        public bool NoMatchingGatewayAccountExists(string myEmmaEmailAddress)
        {
            var response = _gmeMergeClient.GetMatchingGatewayAccounts(myEmmaEmailAddress);
            // A failed call gives false, so a service error reads the same as "a matching account
            // exists".
            return response.ResponseCode == ResponseCode.Success ? response.MatchingAccounts.Count <= 0 : false;
        }
    }
}
