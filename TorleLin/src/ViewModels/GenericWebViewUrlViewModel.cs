/*
 * Holds the URL for a generic web-view page and sets the page title to the given title in upper
 * case.
 */
using System;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class GenericWebViewUrlViewModel : BaseViewModel
    {
        #region binding parameters
        private string webViewUrl;

        public string WebViewUrl
        {
            get => webViewUrl;
            set
            {
                if (string.Equals(webViewUrl, value))
                {
                    return;
                }
                webViewUrl = value;
                OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Note the argument order is url then title, the reverse of the HTML view model.
        /// </summary>
        public GenericWebViewUrlViewModel(INavigation navigation, string url, string title) : base(navigation)
        {
            WebViewUrl = url;
            PageDefaultTitle = title.ToUpper();
        }
    }
}
