/*
 * Forgot-password screen bound to a view model that gets the page's navigation.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;

namespace TorleLin.Views
{
    public partial class ForgotPasswordPage : ContentPage
    {
        public ForgotPasswordPage()
        {
            InitializeComponent();
            var forgotPasswordViewModel = new ForgotPasswordViewModel(Navigation);
            this.BindingContext = forgotPasswordViewModel;
            // Runs once binding is set, so the view picks up the filled fields.
            forgotPasswordViewModel.PopulateFields();
        }
    }
}
