/*
 * Forgot-email screen bound to a view model that gets the page's navigation.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;

namespace TorleLin.Views
{
    public partial class ForgotEmailPage : ContentPage
    {
        public ForgotEmailPage()
        {
            InitializeComponent();
            var forgotEmailViewModel = new ForgotEmailViewModel(Navigation);
            this.BindingContext = forgotEmailViewModel;
            // Filled after binding, so the bound view shows the values.
            forgotEmailViewModel.PopulateFields();
        }
    }
}
