/*
 * Declares a lookup that returns the code build version as a string.
 */
namespace TorleLin.UI
{
    public interface IVersionHelper
    {
        string GetCodeBuildVersion();
    }
}
