/*
 * Wraps Akavache's BlobCache scopes behind ICacheProvider. InMemory holds data only while the app
 * runs; Secure, UserAccount and LocalMachine keep data on the device. Every plain read goes
 * through Get, so a missing key gives default(T) instead of an exception. The GetOrFetch methods
 * fill a missing key by calling the caller's delegate and storing its result. The overloads that
 * take an enum key pass key.ToString() on to the same scope, so CacheKeyType.X and the string "X"
 * reach the same entry.
 */
using Akavache;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace TorleLin.Data.MyAccount
{
	/// <summary>
	/// ICacheProvider over Akavache's four BlobCache scopes. An enum key is stored under
	/// key.ToString(), and a missing key reads as default(T).
	/// </summary>
	public class CacheProvider : ICacheProvider
	{
		public CacheProvider()
		{
			// ??= sets the name only when none is set yet. BlobCache is static, so every
			// CacheProvider shares it, and only the first construction with an unset name has any
			// effect.
			BlobCache.ApplicationName ??= "BramerenInsuranceApplication";
		}

		static async Task<T> Get<T>(IBlobCache cache, string key)
		{
			try
			{
				// Only KeyNotFoundException becomes default; any other exception from the cache
				// reaches the caller. For example, GetUserAccountObject<UserCredentials> on an
				// empty scope yields null.
				return await cache.GetObject<T>(key);
			}
			catch (KeyNotFoundException)
			{
				return default;
			}
		}

		public Task<T> GetOrFetchInMemoryObject<T>(CacheKeyType key, Func<Task<T>> fetchFunc)
		{
			return GetOrFetchInMemoryObject(key.ToString(), fetchFunc);
		}
		public async Task<T> GetOrFetchInMemoryObject<T>(string key, Func<Task<T>> fetchFunc)
		{
			return await BlobCache.InMemory.GetOrFetchObject(key, fetchFunc);
		}
		public async Task InsertInMemoryObject<T>(string key, T value)
		{
			await BlobCache.InMemory.InsertObject(key, value);
		}
		public Task<T> GetInMemoryObject<T>(string key)
		{
			return Get<T>(BlobCache.InMemory, key);
		}

		/// <summary>
		/// Secure takes only enum keys here, so an entry written through these two methods is
		/// always named after a CacheKeyType member.
		/// </summary>
		public Task<T> GetSecurePersistentObject<T>(CacheKeyType key)
		{
			return Get<T>(BlobCache.Secure, key.ToString());
		}
		public async Task InsertSecurePersistentObject<T>(CacheKeyType key, T value)
		{
			await BlobCache.Secure.InsertObject(key.ToString(), value);
		}

		/// <summary>
		/// Removes one UserAccount entry; the parameterless overload empties the whole scope.
		/// </summary>
		public async Task ClearUserAccountCache(CacheKeyType key)
		{
			await BlobCache.UserAccount.Invalidate(key.ToString());
		}
		public Task<T> GetUserAccountObject<T>(CacheKeyType key)
		{
			return GetUserAccountObject<T>(key.ToString());
		}
		public Task<T> GetUserAccountObject<T>(string key)
		{
			return Get<T>(BlobCache.UserAccount, key);
		}
		public Task InsertUserAccountObject<T>(CacheKeyType key, T value)
		{
			return InsertUserAccountObject(key.ToString(), value);
		}
		public async Task<T> GetOrFectchUserAccountObject<T>(string key, Func<Task<T>> fetchFunc)
		{
			return await BlobCache.UserAccount.GetOrFetchObject(key, fetchFunc);
		}
		public async Task InsertUserAccountObject<T>(string key, T value)
		{
			await BlobCache.UserAccount.InsertObject(key, value);
		}
		public async Task InvalidateUserAccountObject<T>(string key)
		{
			await BlobCache.UserAccount.Invalidate(key);
		}

		/// <summary>
		/// Acts on the InMemory scope only, and removes the same entry that ClearInMemoryCache(key)
		/// would.
		/// </summary>
		public async Task InvalidateObject<T>(CacheKeyType key, T value)
		{
			await BlobCache.InMemory.Invalidate(key.ToString());
		}

		public async Task ClearAllInMemoryCache()
		{
			await BlobCache.InMemory.InvalidateAll();
		}
		public Task ClearInMemoryCache(CacheKeyType key)
		{
			return ClearInMemoryCache(key.ToString());
		}
		public async Task ClearInMemoryCache(string key)
		{
			await BlobCache.InMemory.Invalidate(key);
		}
		public async Task ClearUserAccountCache()
		{
			await BlobCache.UserAccount.InvalidateAll();
		}

		/// <summary>
		/// Writes the three persistent scopes one after another; InMemory is left out. If one Flush
		/// throws, the scopes after it are not flushed.
		/// </summary>
		public async Task Flush()
		{
			await BlobCache.Secure.Flush();
			await BlobCache.UserAccount.Flush();
			await BlobCache.LocalMachine.Flush();
		}

		public async Task InsertLocalMachineObject<T>(string key, T value)
		{
			await BlobCache.LocalMachine.InsertObject(key, value);
		}
		public Task<T> GetLocalMachineObject<T>(string key)
		{
			return Get<T>(BlobCache.LocalMachine, key);
		}
		public async Task RemoveLocalMachineObject<T>(string key)
		{
			await BlobCache.LocalMachine.Invalidate(key);
		}
		public async Task<T> GetOrFetchLocalObject<T>(string key, Func<Task<T>> fetchFunc)
		{
			return await BlobCache.LocalMachine.GetOrFetchObject(key, fetchFunc);
		}
	}
}
