// Stand-in for Akavache (the package is not served): entries held as JSON in a dictionary for the process's life.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public class InMemoryBlobCache : IBlobCache
    {
        readonly Dictionary<string, string> _entries = new Dictionary<string, string>();
        readonly ConcurrentDictionary<string, Lazy<Task<object>>> _inflight = new ConcurrentDictionary<string, Lazy<Task<object>>>();
        readonly object _gate = new object();

        protected virtual Dictionary<string, string> Load() => _entries;
        protected virtual void Save(Dictionary<string, string> entries) { }

        IObservable<Unit> Change(Action<Dictionary<string, string>> change)
        {
            lock (_gate) { var entries = Load(); change(entries); Save(entries); }
            return Observable.Return(Unit.Default);
        }

        bool TryGet<T>(string key, out T value)
        {
            string json;
            lock (_gate) Load().TryGetValue(key, out json);
            value = json == null ? default : JsonConvert.DeserializeObject<T>(json);
            return json != null;
        }

        public IObservable<Unit> InsertObject<T>(string key, T value) => Change(e => e[key] = JsonConvert.SerializeObject(value));

        public IObservable<T> GetObject<T>(string key) =>
            TryGet(key, out T value) ? Observable.Return(value) : Observable.Throw<T>(new KeyNotFoundException(key));

        public IObservable<T> GetOrFetchObject<T>(string key, Func<Task<T>> fetchFunc) => Observable.FromAsync(async () =>
        {
            if (TryGet(key, out T cached)) return cached;
            var fetch = _inflight.GetOrAdd(key, k => new Lazy<Task<object>>(async () =>
            {
                try
                {
                    var value = await fetchFunc();
                    InsertObject(k, value);
                    return value;
                }
                finally { _inflight.TryRemove(k, out _); }
            }));
            return (T)await fetch.Value;
        });

        public IObservable<Unit> Invalidate(string key) => Change(e => e.Remove(key));
        public IObservable<Unit> InvalidateAll() => Change(e => e.Clear());
        public IObservable<Unit> Flush() => Observable.Return(Unit.Default);
    }
}
