/*
 * Shows the contact landing screen and binds it to a ContactUsLandingViewModel, which is handed
 * this page's Navigation when the page is built.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsLandingPage : ContentPage
    {
        public ContactUsLandingPage()
        {
            InitializeComponent();
            BindingContext = new ContactUsLandingViewModel(Navigation);
        }
    }
}
