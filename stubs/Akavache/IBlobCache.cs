// Stand-in for Akavache (the package is not served): the cache calls this app makes.
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Akavache
{
    public interface IBlobCache
    {
        IObservable<Unit> InsertObject<T>(string key, T value);
        /// <summary>Fails with KeyNotFoundException when the key is absent.</summary>
        IObservable<T> GetObject<T>(string key);
        /// <summary>Returns the stored value, or runs fetchFunc (once for concurrent callers) and stores its result; a failed fetch stores nothing.</summary>
        IObservable<T> GetOrFetchObject<T>(string key, Func<Task<T>> fetchFunc);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> Flush();
    }
}
