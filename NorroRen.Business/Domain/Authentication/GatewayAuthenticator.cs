/*
 * Wraps a gateway authentication client for two calls: checking a GUID for the EMMA application,
 * and issuing a GUID for a user ID. Each call runs inside a MiniProfiler step whose label is first
 * stored in the public MiniProfilerStep field. A non-success response code, or a response without
 * GuidInfo, becomes null rather than an exception.
 */
using System.Diagnostics.CodeAnalysis;
using Emma.Config;
using GatewayAuthClientLib;
using GatewayAuthDataModel.DTO;
using StackExchange.Profiling;

namespace NorroRen.Business.Domain.Authentication
{
    public class GatewayAuthenticator : IGatewayAuthenticator
    {
        private readonly IGatewayAuthClient _gatewayAuthClient;
        /// <summary>
        /// Every call overwrites this, so it holds only the label of the most recent step on this
        /// instance.
        /// </summary>
        public string MiniProfilerStep = "";
        [ExcludeFromCodeCoverage]
        public GatewayAuthenticator() : this(new GatewayWebAPIClient(CertificateService.GetCertificate(Configuration.Instance.Properties["emma_gateway_auth_cert_num"]), null, string.Format("{0}AuthWS/GatewayAuth/", Configuration.Instance.Properties["GatewayPortalBaseUrl"])))
        {
        }

        public GatewayAuthenticator(IGatewayAuthClient gatewayAuthClient)
        {
            _gatewayAuthClient = gatewayAuthClient;
        }

        public virtual User GuidAuthenticate(string guid)
        {

            var appId = "EMMA"; // AppId for Emma
            MiniProfilerStep = "AuthenticateGuid for Myemma - AuthService";
            UserAuthenicationResponse authResponse;
            using (MiniProfiler.Current.Step(MiniProfilerStep))
            {
                authResponse = _gatewayAuthClient.AuthenticateGuid(guid, appId);
            }
            // Any code other than Success yields null, so callers must treat null as a failed
            // check.
            if (authResponse.ResponseCode != ResponseCode.Success)
                return null;

           return authResponse.User;
        }

        public string WriteGuid(string userId)
        {
            MiniProfilerStep = "WriteGuid From MyEmma - AuthService";
            using (MiniProfiler.Current.Step(MiniProfilerStep))
            {
                var response = _gatewayAuthClient.WriteGuid(userId);
                var guidInfo = response.GuidInfo;
                // The result depends only on whether GuidInfo is present.
                if (guidInfo != null)
                    return guidInfo.Guid;
            }

            return null;
        }
    }

   
}
