/*
 * Declares opening a URL in an embedded native browser, with a title argument.
 */
namespace TorleLin.UI
{
    public interface INativeBrowserService
    {
        void LaunchNativeEmbeddedBrowser(string url, string optionalTitle);
    }
}
