/*
 * Shows one policy by passing its summary, documents and life detail to a view model that becomes
 * the binding context and fills its fields at construction. Each time the page appears, the view
 * model updates from cache. Tapping a rider opens that rider's detail page.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;

namespace TorleLin.Views
{
    /// <summary>
    /// Details of one policy; lifePolicyDetail is null for a policy that is not life.
    /// </summary>
    public partial class PolicyDetailPage : ContentPage
    {
        private readonly PolicyDetailViewModel policyDetailViewModel;

        public PolicyDetailPage(PolicyAccountSummary policyAccountSummary, PolicyDocuments policyDocuments, LifePolicyDetail lifePolicyDetail)
        {
            InitializeComponent();
            policyDetailViewModel = new PolicyDetailViewModel(Navigation, policyAccountSummary, policyDocuments, lifePolicyDetail);
            BindingContext = policyDetailViewModel;
            policyDetailViewModel.PopulateFields();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await policyDetailViewModel.UpdateDIYDetailFromCache();
        }

        private async void OnRiderTapped(object sender, EventArgs eventArgs)
        {
            // Clearing the selection lets the same rider be tapped again after coming back. The
            // tap parameter must be a LifePolicyRider or the cast throws.
            lstRiders.SelectedItem = null;
            await Navigation.PushAsync(new LifeRiderDetail((LifePolicyRider)((TappedEventArgs)eventArgs).Parameter));
        }
    }
}
