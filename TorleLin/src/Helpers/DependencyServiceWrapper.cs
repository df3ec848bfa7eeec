/*
 * Forwards IDependencyService.Get to Xamarin.Forms' static DependencyService, so resolution can be
 * injected.
 */
using Xamarin.Forms;

namespace TorleLin.Helpers
{
    public class DependencyServiceWrapper : IDependencyService
    {
        public T Get<T>() where T : class
        {
            return DependencyService.Get<T>();
        }
    }
}
