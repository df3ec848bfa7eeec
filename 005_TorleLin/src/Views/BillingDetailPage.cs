using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    /// <summary>
    /// Billing details of one policy or account, or the start of a payment when isMakingPayment
    /// is set. BillingDetailPage.xaml.cs and .2.xaml.cs hold another app's page of the same name
    /// and stay out of the build.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingDetailPage : ContentPage
    {
        readonly BillingDetailViewModel viewModel;

        public BillingDetailPage(PolicyAccountSummary policyAccountSummary, bool isMakingPayment)
        {
            InitializeComponent();
            viewModel = new BillingDetailViewModel(Navigation, policyAccountSummary, isMakingPayment);
            BindingContext = viewModel;
        }

        async void OnUpdatePaymentTapped(object sender, EventArgs e) => await viewModel.UpdatePaymentItemSelected();

        async void OnPayNowTapped(object sender, EventArgs e) => await viewModel.PayNowItemSelected();

        async void OnTapGestureRecognizerTapped(object sender, EventArgs e) => await viewModel.ItemSelected(((TappedEventArgs)e).Parameter.ToString());
    }
}
