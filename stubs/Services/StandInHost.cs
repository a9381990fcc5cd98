// Stand-in for the hosts of the remote services: hosts a stand-in service with ServiceHost and
// BasicHttpBinding on the address the program's configuration gives the client endpoint of its contract
// (system.serviceModel/client; the shipped settings point them at 127.0.0.1).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Threading;
using Emma.Config;

namespace StandIns.Services
{
    public sealed class StandInHost : IDisposable
    {
        private static readonly Dictionary<Type, StandInService> Running = new Dictionary<Type, StandInService>();
        private readonly ServiceHost _host;

        static StandInHost()
        {
            ProgramConfiguration.Keep();
            // The services answer on pool threads while the calling client waits on its own: start with
            // enough of them that a call never waits for the pool to grow.
            int workers, ports;
            ThreadPool.GetMinThreads(out workers, out ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 32), Math.Max(ports, 32));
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

        private static Type ContractOf(Type serviceType)
        {
            return serviceType.GetInterfaces().Single(i => i.GetCustomAttribute<ServiceContractAttribute>() != null);
        }
    }
}
