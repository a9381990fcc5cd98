// Stand-in for the outside Emma.Config library: creates a WCF client from the endpoint that the
// program's configuration declares for the client's contract.
using System;
using System.ServiceModel;

namespace Emma.Config
{
    public static class WebServiceFactory
    {
        /// <summary>
        /// An address prefix, when given, replaces the scheme, host and port of the configured
        /// address and keeps its path.
        /// </summary>
        public static TClient Create<TClient, TContract>(string addressPrefix = null)
            where TClient : ClientBase<TContract>, new()
            where TContract : class
        {
            ProgramConfiguration.Keep();
            var client = new TClient();
            if (!string.IsNullOrEmpty(addressPrefix))
            {
                var configured = client.Endpoint.Address.Uri;
                client.Endpoint.Address = new EndpointAddress(new Uri(new Uri(addressPrefix), configured.PathAndQuery));
            }
            return client;
        }
    }
}
