// Part of the Emma.Config stand-in with no counterpart in the outside library: under Mono, keeps the
// program's own .config file readable through ConfigurationManager (settings, WCF client endpoints,
// mail settings) once System.Web has started.
using System;
using System.Configuration;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace Emma.Config
{
    public static class ProgramConfiguration
    {
        private static readonly object Lock = new object();
        private static bool _kept;

        /// <summary>
        /// Under Mono, System.Web's HttpRuntime (started by HttpContext, HttpRequest, ...) swaps the
        /// configuration system for its web one, which outside a web host looks for "entry assembly.config"
        /// and no longer sees the program's own .config file: WCF clients then find no endpoint. This lets
        /// System.Web make its one-time swap now and puts the program's configuration system back.
        /// </summary>
        public static void Keep()
        {
            lock (Lock)
            {
                if (_kept || Type.GetType("Mono.Runtime") == null)
                {
                    _kept = true;
                    return;
                }
                _kept = true;
                RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
                var manager = typeof(ConfigurationManager);
                var programSystem = manager.Assembly.GetType("System.Configuration.ClientConfigurationSystem");
                var change = manager.GetMethod("ChangeConfigurationSystem", BindingFlags.Static | BindingFlags.NonPublic);
                if (programSystem != null && change != null)
                {
                    change.Invoke(null, new[] { Activator.CreateInstance(programSystem, true) });
                }
            }
        }
    }
}
