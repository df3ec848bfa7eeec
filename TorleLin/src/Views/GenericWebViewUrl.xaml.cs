using System;
using TorleLin.ViewModels;
using Xamarin.Forms;

namespace TorleLin.Views
{
    public partial class GenericWebViewUrl : ContentPage
    {
        /// <summary>
        /// Takes the URL first, then the title, the reverse of GenericWebViewHtml.
        /// </summary>
        public GenericWebViewUrl(string url, string title)
        {
            InitializeComponent();
            this.BindingContext = new GenericWebViewUrlViewModel(Navigation, url, title);
            webViewRef.Navigating += browser_Navigating;
            webViewRef.Navigated += browser_Navigated;
        }
        private void browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Any URL containing mailto: anywhere goes to the mail app instead of the web view.
            if (e.Url.Contains("mailto:"))
            {
                //User wants to send an email
                e.Cancel = true;
                //Navigate the user to their email app
                Device.OpenUri(new Uri(e.Url));
            }
            else if (e.Url.Contains("tel:"))
            {
                // The web view stays put while the dialer opens. For example, tel:(555) 123-4567
                // dials tel:15551234567.
                e.Cancel = true;
                //Get the phone number
                var formattedPhone = e.Url.Replace("tel:", "").Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "");
                //Navigate user to their phone app with the number
                Device.OpenUri(new Uri(String.Format((formattedPhone.StartsWith("1") || formattedPhone.StartsWith("+")) ? "tel:{0}" : "tel:1{0}", formattedPhone)));
            }
            else
            {
                //allow the url and do not go to browser
            }
        }
        private void browser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Hides the loading indicator after each navigation finishes.
            loading.IsVisible = false;
        }
    }
}
