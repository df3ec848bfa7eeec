/*
 * Asynchronous cache contract with separate member groups for in-memory, secure persistent,
 * user-account and local-machine entries, keyed by string or, for some operations, by
 * CacheKeyType. The GetOrFetch members take a fetchFunc that produces the value as a Task when it
 * is not already held. Insert, Invalidate, Clear and Remove members write or drop entries, and
 * Flush takes no key.
 */
using System;
using System.Threading.Tasks;

namespace TorleLin.Data.MyAccount
{
    public interface ICacheProvider
    {
        Task<T> GetOrFetchInMemoryObject<T>(CacheKeyType key, Func<Task<T>> fetchFunc);
        Task<T> GetOrFetchInMemoryObject<T>(string key, Func<Task<T>> fetchFunc);

        Task InsertInMemoryObject<T>(string key, T value);

        Task<T> GetInMemoryObject<T>(string key);

        Task<T> GetSecurePersistentObject<T>(CacheKeyType key);
        Task InsertSecurePersistentObject<T>(CacheKeyType key, T value);

        /// <summary>
        /// This overload clears one key; the ClearUserAccountCache further down takes none.
        /// </summary>
        Task ClearUserAccountCache(CacheKeyType key);
        Task<T> GetUserAccountObject<T>(CacheKeyType key);
        Task<T> GetUserAccountObject<T>(string key);

        Task InsertUserAccountObject<T>(CacheKeyType key, T value);

        Task<T> GetOrFectchUserAccountObject<T>(string key, Func<Task<T>> fetchFunc);

        Task InsertUserAccountObject<T>(string key, T value);
        Task InvalidateUserAccountObject<T>(string key);

        Task InvalidateObject<T>(CacheKeyType key, T value);

        Task ClearAllInMemoryCache();
        Task ClearInMemoryCache(CacheKeyType key);
        Task ClearInMemoryCache(string key);

        Task ClearUserAccountCache();

        Task Flush();

        Task InsertLocalMachineObject<T>(string key, T value);

        Task<T> GetLocalMachineObject<T>(string key);

        Task RemoveLocalMachineObject<T>(string key);
        Task<T> GetOrFetchLocalObject<T>(string key, Func<Task<T>> fetchFunc);
    }
     

}
