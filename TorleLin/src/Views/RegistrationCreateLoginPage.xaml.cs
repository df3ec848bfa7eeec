/*
 * Hosts the login-creation step of registration by binding the page to a view model built from the
 * page's navigation and the given customer info.
 */
using TorleLin.Contracts.MyAccount.Registration;
using TorleLin.Behaviors;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationCreateLoginPage : ContentPage
    {
        private RegistrationCreateLoginViewModel viewModel;

        public RegistrationCreateLoginPage(RegistrationCustomerInfo customerInfo)
        {
            InitializeComponent();

            viewModel = new RegistrationCreateLoginViewModel(Navigation, customerInfo);

            BindingContext = viewModel;

            // Re-validates the confirmation each time the password field loses focus, so its
            // result reflects the current password; an empty confirmation is skipped so a field
            // not yet filled in is not flagged.
            Password.Unfocused += (sender, args) =>
            {
                if (string.IsNullOrEmpty(ConfirmPassword.Text))
                {
                    return;
                }

                ConfirmValidationBehaviors.Validate(ConfirmPassword);
            };
        }
    }
}
