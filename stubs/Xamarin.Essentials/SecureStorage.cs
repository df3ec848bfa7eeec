// Stand-in for the Xamarin.Essentials package: the device's secure key-value store.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        // The store's contents, for the process.
        static readonly IDictionary<string, string> Store = new Dictionary<string, string>();

        // Null when the key is not stored.
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(Store.TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            Store[key] = value;
            return Task.CompletedTask;
        }
    }
}
