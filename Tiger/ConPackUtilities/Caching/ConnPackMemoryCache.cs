/*
 * Typed wrapper over the process-wide MemoryCache.Default. All instances, whatever T, share one
 * store keyed only by string, so two callers using the same key overwrite each other's entries.
 */
using System.Runtime.Caching;
namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Caching
{
    public class ConnPackMemoryCache<T>
    {
        public void Add(string key, T data)
        {
            var cache = MemoryCache.Default;
            // A default CacheItemPolicy sets no expiration, so the entry stays until it is removed
            // or evicted; Set replaces any existing value under the key.
            var cacheItemPolicy = new CacheItemPolicy();
            cache.Set(key, data, cacheItemPolicy);
        }

        public void Remove(string key)
        {
            if (!HasData(key))
            {
                return;
            }

            var cache = MemoryCache.Default;
            cache.Remove(key);
        }

        public T GetData(string key)
        {
            if (!HasData(key))
            {
                // For reference types this returns null, the same result as a missing entry.
                return default(T);
            }

            var cache = MemoryCache.Default;
            // The cast throws if another user of the shared cache stored a different type under
            // this key.
            var data = (T)cache.Get(key);
            return data;
        }

        public virtual bool HasData(string key)
        {
            var cache = MemoryCache.Default;
            object cachedData = cache[key];
            return cachedData != null;
        }
    }
}
