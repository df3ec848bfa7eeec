using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    /// <summary>
    /// Billing details of one policy or account, or the start of a payment when isMakingPayment
    /// is set. BillingDetailPage.xaml.cs and .2.xaml.cs stay out of the build: their layout is the
    /// one BillingDetailPage.xaml carries, and the rest names another app's types.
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

        async void OnUpdatePaymentTapped(object sender, EventArgs e)
        {
            await viewModel.UpdatePaymentItemSelected();
        }

        async void OnPayNowTapped(object sender, EventArgs e)
        {
            await viewModel.PayNowItemSelected();
        }

        async void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            await viewModel.ItemSelected(((TappedEventArgs)e).Parameter.ToString());
        }
    }
}
