/*
 * Declares a lookup that returns an instance of a requested reference type, chosen by its type
 * argument.
 */
namespace TorleLin.Helpers
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }
}
