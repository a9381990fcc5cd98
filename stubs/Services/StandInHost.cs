// Stand-in for the hosts of the remote services: hosts a stand-in service with ServiceHost and
// BasicHttpBinding on the address the program's configuration gives the client endpoint of its contract
// (system.serviceModel/client; the shipped settings point them at 127.0.0.1). Under Mono it also keeps
// the clients' configuration readable once System.Web has started (see KeepProgramConfiguration).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace StandIns.Services
{
    public sealed class StandInHost : IDisposable
    {
        private static readonly Dictionary<Type, StandInService> Running = new Dictionary<Type, StandInService>();
        private readonly ServiceHost _host;

        static StandInHost()
        {
            KeepProgramConfiguration();
        }

        /// <summary>Hosts the service on the given address, or else on its contract's configured one.</summary>
        public StandInHost(StandInService service, string address = null)
        {
            var contract = ContractOf(service.GetType());
            Address = new Uri(address ?? ConfiguredAddress(contract));
            _host = new ServiceHost(service);
            _host.AddServiceEndpoint(contract, new BasicHttpBinding { MaxReceivedMessageSize = 10485760 }, Address);
            _host.Open();
        }

        public Uri Address { get; private set; }

        public void Dispose()
        {
            _host.Close();
        }

        /// <summary>
        /// The one TService of this process, hosted on its configured address from the first call on and
        /// emptied of what earlier callers put in.
        /// </summary>
        public static TService Start<TService>() where TService : StandInService, new()
        {
            lock (Running)
            {
                StandInService service;
                if (!Running.TryGetValue(typeof(TService), out service))
                {
                    service = new TService();
                    new StandInHost(service);
                    Running[typeof(TService)] = service;
                }
                service.Reset();
                return (TService)service;
            }
        }

        /// <summary>
        /// The address of the client endpoint configured for the contract. Read from the program's own
        /// .config file, which Mono's web configuration system hides once System.Web has started.
        /// </summary>
        public static string ConfiguredAddress(Type contract)
        {
            var attribute = contract.GetCustomAttribute<ServiceContractAttribute>();
            var name = attribute.ConfigurationName ?? contract.FullName;
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var endpoint = ServiceModelSectionGroup.GetSectionGroup(config).Client.Endpoints
                .Cast<ChannelEndpointElement>().FirstOrDefault(e => e.Contract == name);
            if (endpoint == null)
            {
                throw new InvalidOperationException("No client endpoint is configured for the contract " + name + ".");
            }
            return endpoint.Address.ToString();
        }

        /// <summary>
        /// Under Mono, System.Web's HttpRuntime (started by HttpContext, HttpRequest, ...) swaps the
        /// configuration system for its web one, which outside a web host looks for "entry assembly.config"
        /// and no longer sees the program's own .config file: WCF clients then find no endpoint. This lets
        /// System.Web make its one-time swap now and puts the program's configuration system back.
        /// </summary>
        private static void KeepProgramConfiguration()
        {
            if (Type.GetType("Mono.Runtime") == null)
            {
                return;
            }
            RuntimeHelpers.RunClassConstructor(typeof(System.Web.HttpRuntime).TypeHandle);
            var manager = typeof(ConfigurationManager);
            var programSystem = Activator.CreateInstance(manager.Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            manager.GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new[] { programSystem });
        }

        private static Type ContractOf(Type serviceType)
        {
            return serviceType.GetInterfaces().Single(i => i.GetCustomAttribute<ServiceContractAttribute>() != null);
        }
    }
}
