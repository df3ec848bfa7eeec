/*
 * Holds the header text and the HTML string that a generic web-view page displays, both set once
 * in the constructor.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class GenericWebViewHtmlViewModel : BaseViewModel
    {
        #region binding parameters
        private string htmlToDisplay;
        private string headerText;
        public string HeaderText
        {
            get => headerText;
            set
            {
                if (string.Equals(headerText, value))
                {
                    return;
                }
                headerText = value;
                OnPropertyChanged();
            }
        }

        public string HtmlToDisplay
        {
            get => htmlToDisplay;
            set
            {
                if (string.Equals(htmlToDisplay, value))
                {
                    return;
                }
                htmlToDisplay = value;
                OnPropertyChanged();
            }
        }

        #endregion
        /// <summary>
        /// The title is used twice: as the header and, uppercased, as the page title, so it must
        /// not be null or ToUpper throws.
        /// </summary>
        public GenericWebViewHtmlViewModel(INavigation navigation, string title, string htmlDisplay) : base(navigation)
        {
            HtmlToDisplay = htmlDisplay;
            HeaderText = title;
            PageDefaultTitle = title.ToUpper();
        }
    }
}
