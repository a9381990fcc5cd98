using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace NorroRen.Business.Utility
{
    using System.Web.SessionState;

    [ExcludeFromCodeCoverage]
    public class SessionCache : ICache
    {
        private readonly HttpSessionState _httpSessionState;

        /// <summary>
        /// Needs a current HTTP request. Without one, accessing HttpContext.Current.Session throws;
        /// without session state, later calls fail.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public SessionCache()
            : this(HttpContext.Current.Session)
        {
        }

        public SessionCache(HttpSessionState httpSessionState)
        {
            _httpSessionState = httpSessionState;
        }

        public T Get<T>(string key) where T : class
        {
            var obj = Get(key);

            if (obj == null)
            {
                return null;
            }

            return (T)obj;
        }

        public object Get(string key)
        {
            // A missing key yields null.
            return _httpSessionState[key];
        }

        public void Add(string key, object value)
        {
            // Goes through the indexer, so an existing key is overwritten.
            Set(key, value);
        }

        public void Remove(string key)
        {
            _httpSessionState.Remove(key);
        }

        public bool Contains(string key)
        {
            // A key stored with a null value counts as absent.
            return _httpSessionState[key] != null;
        }

        public void Set(string key, object value)
        {
            _httpSessionState[key] = value;
        }
    }
}
