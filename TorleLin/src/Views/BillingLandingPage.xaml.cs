/*
 * Binds the page to a view model that gets the page's navigation, and each time the page appears
 * it pushes an EFT feedback popup, but only when both app-wide feedback flags are set.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.ViewModels;
using TorleLin.Helpers;
using Xamarin.Essentials;
using TorleLin.Models;
using Rg.Plugins.Popup.Extensions;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingLandingPage : ContentPage
    {
        BillingLandingViewModel billingLandingViewModel;
        public BillingLandingPage()
        {
            InitializeComponent();

            this.billingLandingViewModel = new BillingLandingViewModel(Navigation);
            this.BindingContext = billingLandingViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Both flags are read on every appearance, so the popup can show again whenever the
            // page reappears.
            var isAllowedFeedback = (Application.Current as App).AllowFeedback;
            var isAllowedEft = (Application.Current as App).AllowEftFeedback;

            if (isAllowedFeedback && isAllowedEft)
            {
                DisplayUserFeedback();
            }
        }
        private void DisplayUserFeedback()
        {
            // The push is not awaited.
            Navigation.PushPopupAsync(new FeedBackPage(TorleLin.Contracts.MyAccount.FeedbackJourney.EFT));
        }
    }
}
