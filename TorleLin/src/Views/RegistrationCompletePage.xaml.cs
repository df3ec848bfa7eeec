/*
 * Displays the registration-complete screen by handing the page's navigation and the received
 * customer info to a view model that becomes the page's binding source.
 */
using TorleLin.Contracts.MyAccount.Registration;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationCompletePage : ContentPage
    {
        public RegistrationCompletePage(RegistrationCustomerInfo customerInfo)
        {
            InitializeComponent();

            var viewModel = new RegistrationCompleteViewModel(Navigation, customerInfo);

            // Bindings declared in the page's XAML resolve against this view model once it is
            // assigned here.
            BindingContext = viewModel;
        }
    }
}
