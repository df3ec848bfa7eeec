using Xamarin.Forms;

namespace TorleLin
{
    // Since MVVMCross cannot bind to the source or URL we create a
    // bindable CustomWebView class that has a bindable URI property that
    // expects a string.
    public class CustomWebView : WebView
    {
        /// <summary>
        /// Backed by UriProperty, which is registered under the name "Uri" with a null default and
        /// one-way binding. The two names must stay equal for bindings to resolve.
        /// </summary>
        public string Uri
        {
            get
            {
                return (string)GetValue(UriProperty);
            }
            set
            {
                SetValue(UriProperty, value);
            }
        }

        //Bindable Properties
        public static readonly BindableProperty UriProperty =
         BindableProperty.Create(
            "Uri",
            typeof(string),
            typeof(CustomWebView),
            null,
            BindingMode.OneWay
            );
    }
}
