/*
 * Declares a string-keyed object store with lookup, typed lookup limited to reference types, add,
 * set, remove and membership test.
 */
namespace NorroRen.Business.Utility
{
    public interface ICache
    {
        object Get(string key);
        T Get<T>(string key) where T : class; 
        void Add(string key, object value);
        void Set(string key, object value);
        void Remove(string key);
        bool Contains(string key);
    }
}
