using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace NorroRen.Business.Utility
{
	using System.Collections;

	[ExcludeFromCodeCoverage]
	public class MemoryCache : ICache
	{
		private  readonly Hashtable _hashtable;

	    [ExcludeFromCodeCoverage]
        public MemoryCache()
            : this(new Hashtable())
        {}
        

        public MemoryCache(Hashtable hashtable)
        {
            _hashtable = hashtable;
        }

        public T Get<T>(string key) where T : class
        {
            var obj = Get(key);

            if (obj == null)
            {
                return null;
            }

            // A stored value of another type throws InvalidCastException.
            return (T)obj;
        }

        public object Get(string key)
        {
            // A missing key yields null rather than throwing.
            return _hashtable[key];
        }

        public void Add(string key, object value)
        {
            // Goes through the indexer, so adding an existing key overwrites it instead of
            // throwing.
            Set(key, value);
        }

        public void Remove(string key)
        {
            _hashtable.Remove(key);
        }

        public bool Contains(string key)
        {
            // A key stored with a null value counts as absent.
            return _hashtable[key] != null;
        }

        public void Set(string key, object value)
        {
            _hashtable[key] = value;
        }
    }
}
