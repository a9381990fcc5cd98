// Stand-in for the outside Emma.Config library: the application's settings, read from the
// appSettings of the running program's configuration file.
using System;
using System.ComponentModel;
using System.Configuration;

namespace Emma.Config
{
    public interface IConfiguration
    {
        ConfigurationProperties Properties { get; }
    }

    public class Configuration : IConfiguration
    {
        private static readonly IConfiguration _instance = new Configuration();

        static Configuration()
        {
            ProgramConfiguration.Keep();
        }

        public static IConfiguration Instance
        {
            get { return _instance; }
        }

        private readonly ConfigurationProperties _properties = new ConfigurationProperties();

        public ConfigurationProperties Properties
        {
            get { return _properties; }
        }
    }

    public class ConfigurationProperties
    {
        public string this[string key]
        {
            get { return this[key, false]; }
        }

        public string this[string key, bool required]
        {
            get
            {
                var value = ConfigurationManager.AppSettings[key];
                if (value == null && required)
                {
                    throw new ConfigurationErrorsException("Required configuration key '" + key + "' is missing.");
                }
                return value;
            }
        }

        public T GetValue<T>(string key, T defaultValue)
        {
            var value = this[key, false];
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
        }
    }
}
