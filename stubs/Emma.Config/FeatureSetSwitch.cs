// Stand-in for the outside Emma.Config library: feature switches, read from the appSettings key
// "FeatureSwitch.<name>" ("true" turns a feature on).
using System;

namespace Emma.Config
{
    public interface IFeatureSetSwitch
    {
        bool IsEnabled(string featureName);
    }

    public class FeatureSetSwitch : IFeatureSetSwitch
    {
        public bool IsEnabled(string featureName)
        {
            bool enabled;
            return bool.TryParse(Configuration.Instance.Properties["FeatureSwitch." + featureName], out enabled) && enabled;
        }
    }
}
