/*
 * Page that passes a title and HTML string, with its navigation, to the view model it binds to.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;

namespace TorleLin.Views
{
    public partial class GenericWebViewHtml : ContentPage
    {
        public GenericWebViewHtml(string title, string htmlDisplay)
        {
            InitializeComponent();
            this.BindingContext = new GenericWebViewHtmlViewModel(Navigation, title, htmlDisplay);
        }
    }
}
