using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Xunit;
using Xunit.Sdk;

// Database.Instance, the configuration and the hosted stand-in services are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorroRen.Tests
{
    /// <summary>Runs a test under en-US, whatever the machine's culture (formats, parsing, casing).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class EnUsAttribute : BeforeAfterTestAttribute
    {
        private CultureInfo _culture, _uiCulture;

        public override void Before(MethodInfo methodUnderTest)
        {
            _culture = Thread.CurrentThread.CurrentCulture;
            _uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
        }

        public override void After(MethodInfo methodUnderTest)
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }

    /// <summary>Parses the test data's invariant dates ("2024-06-12" or "2024-06-12T15:00").</summary>
    public static class D
    {
        public static DateTime T(string s) => DateTime.Parse(s, CultureInfo.InvariantCulture);
        public static DateTime? N(string s) => s == null ? (DateTime?)null : T(s);
    }
}
