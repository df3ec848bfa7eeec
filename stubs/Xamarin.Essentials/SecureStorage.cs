// Stand-in for the Xamarin.Essentials package: the device's secure key-value store.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        // Hook: the store's contents; the device stand-in may replace it (e.g. to keep it between runs).
        public static IDictionary<string, string> Store { get; set; } = new Dictionary<string, string>();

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
