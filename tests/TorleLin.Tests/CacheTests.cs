/*
 * These xUnit tests cover CacheProvider's get-or-fetch, default and persistence behaviour through
 * its in-memory, user-account, local-machine and secure stores. Concurrent in-memory reads must
 * share one fetch, and missing keys must return the type's default. User-account entries must
 * reach a JSON file on disk that a fresh provider can read back, and a failed fetch must reach the
 * caller without leaving anything cached. Each test builds its own provider and, apart from one
 * enum key, uses a fresh key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Akavache;
using TorleLin.Data.MyAccount;
using Xunit;

namespace TorleLin.Tests
{
    public class CacheTests
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each key is practically unique
        /// across runs, which matters for the disk-backed stores.
        /// </summary>
        static string NewKey() => "test_" + Guid.NewGuid().ToString("N");

        [Fact]
        public async Task SecondRead_IsServedFromCache_AndConcurrentReadsShareOneFetch()
        {
            var cache = new CacheProvider();
            var key = NewKey();
            var fetches = 0;
            // The fetch stays pending until the gate is set. All three reads therefore start
            // before any value exists. If the fetch finished at once, the later reads could simply
            // hit the cache.
            var gate = new TaskCompletionSource<string>();
            Func<Task<string>> fetch = () => { fetches++; return gate.Task; };

            // ToList starts all three calls now, before the gate opens.
            var reads = Enumerable.Range(0, 3).Select(_ => cache.GetOrFetchInMemoryObject(key, fetch)).ToList();
            gate.SetResult("value");
            Assert.All(await Task.WhenAll(reads), v => Assert.Equal("value", v));
            Assert.Equal("value", await cache.GetOrFetchInMemoryObject(key, fetch));
            // One fetch in total covers both the three concurrent reads and the later cached read.
            Assert.Equal(1, fetches);

            // An entry inserted under an enum key's name is found through the enum key.
            await cache.InsertInMemoryObject(CacheKeyType.GetPrivacySecurity.ToString(), 7);
            // The fallback fetch yields 0, so getting 7 shows the string-keyed entry was found.
            Assert.Equal(7, await cache.GetOrFetchInMemoryObject(CacheKeyType.GetPrivacySecurity, () => Task.FromResult(0)));
            await cache.ClearInMemoryCache(CacheKeyType.GetPrivacySecurity);
        }

        [Fact]
        public async Task MissingKey_GivesDefault()
        {
            var cache = new CacheProvider();
            Assert.Null(await cache.GetInMemoryObject<string>(NewKey()));
            Assert.Null(await cache.GetUserAccountObject<List<string>>(NewKey()));
            Assert.Equal(0, await cache.GetLocalMachineObject<int>(NewKey()));
            // With bool?, the default is null, which cannot be confused with a stored false.
            Assert.Null(await cache.GetSecurePersistentObject<bool?>(CacheKeyType.GetPrivacySecurity));
        }

        [Fact]
        public async Task UserAccountEntry_WrittenByOneProvider_IsReadBackByANewOne_FromDisk()
        {
            var key = NewKey();
            // Writing and reading through separate provider instances means the value must come
            // from the persistent store, not from per-instance state.
            await new CacheProvider().InsertUserAccountObject(key, new List<string> { "a", "b" });
            try
            {
                Assert.Equal(new[] { "a", "b" }, await new CacheProvider().GetUserAccountObject<List<string>>(key));
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    BlobCache.ApplicationName, "BlobCache", "userblobs.json");
                Assert.Contains(key, File.ReadAllText(file));
            }
            finally
            {
                // The finally block removes the test entry even when an assertion fails, so the
                // file does not collect leftover keys.
                await new CacheProvider().InvalidateUserAccountObject<List<string>>(key);
            }
        }

        [Fact]
        public async Task FailedFetch_ReachesCaller_AndCachesNothing()
        {
            var cache = new CacheProvider();
            var key = NewKey();
            var ex = await Assert.ThrowsAsync<InvalidOperationException>(() =>
                cache.GetOrFetchInMemoryObject<string>(key, () => throw new InvalidOperationException("down")));
            Assert.Equal("down", ex.Message);
            Assert.Null(await cache.GetInMemoryObject<string>(key));
            // The next fetch runs normally, so the failure left nothing stuck under the key.
            Assert.Equal("ok", await cache.GetOrFetchInMemoryObject(key, () => Task.FromResult("ok")));
        }
    }
}
