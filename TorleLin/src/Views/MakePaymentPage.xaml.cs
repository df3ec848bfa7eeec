/*
 * Hosts a payment web page in a web view bound to a view model built from the given address and
 * text. Each URL is checked before loading to pop the page, block it, or open it externally. A
 * counter keeps the busy flag set until the second completed navigation, and leaving may show a
 * feedback popup.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakePaymentPage : ContentPage
    {
        MakePaymentViewModel makePaymentViewModel;

        /// <summary>
        /// Counts completed navigations to decide when to clear the busy flag.
        /// </summary>
        private int _counter = 1;

        public MakePaymentPage(Uri urlToNavigateTo, string paymentText)
        {
            InitializeComponent();
            makePaymentViewModel = new MakePaymentViewModel(Navigation, urlToNavigateTo, paymentText);
            BindingContext = makePaymentViewModel;
        }

        private async void OnNavigating(Object sender, WebNavigatingEventArgs e)
        {
            // Lowercased so the substring checks ignore case.
            var url = e.Url.ToLower();

            if (url.Contains("logoff"))
            {
                await Navigation.PopAsync();
            }
            else if (url.Contains("gotofullwebsite"))
            {
                e.Cancel = true;
                await DisplayAlert("Billing", "Functionality not available in mobile application.", "Ok");
            }
            else if (url.Contains("westernuniontac_cf.asp"))
            {
                e.Cancel = true;
                // Opened by the device instead, using the original-case URL.
                Device.OpenUri(new Uri(e.Url));
            }
        }

        private async void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            // webview takes time to load all its components.  causes a rendering issue.
            if (_counter == 1)
            {
                makePaymentViewModel.IsBusy = true;
                _counter++;
            }
            // The first navigation runs both branches, taking the counter from 1 to 3; the second
            // clears IsBusy, and later ones change nothing.
            if(_counter == 2)
            {
                makePaymentViewModel.IsBusy = true;
                _counter++;

            }
            else if (_counter == 3)
            {
                makePaymentViewModel.IsBusy = false;
                _counter++;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if ((Application.Current as App).AllowFeedback == true) { DisplayUserFeedback(); }
        }

        private void DisplayUserFeedback()
        {
            Navigation.PushPopupAsync(new FeedBackPage(FeedbackJourney.PaymentMade));
        }
    }
}
