/*
 * A WebView subclass that adds no members; only its type differs from WebView.
 */
using Xamarin.Forms;

namespace TorleLin.UI.CustomUI
{
    public class GeoWebView : WebView
    {
        public GeoWebView(): base()
        {
            
        }
    }
}
