/*
 * Shows claim details by building a view model from the given policy and claim lists, binding the
 * page to it and filling its fields. Tapping a claim row clears the list selection and pushes a
 * page of that claim's steps.
 */
using System;
using System.Collections.Generic;
using TorleLin.Models;
using TorleLin.ViewModels;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    public partial class ClaimDetailPage : ContentPage
    {
        private ClaimDetailViewModel ClaimDetailViewModel;

        public ClaimDetailPage(List<PolicyAccountSummary> policies, List<Claim> claims)
        {
            InitializeComponent();
            ClaimDetailViewModel = new ClaimDetailViewModel(Navigation, policies, claims);
            BindingContext = ClaimDetailViewModel;

            // Runs after BindingContext is set.
            ClaimDetailViewModel.PopulateFields();
        }

        private void LstClaims_OnItemSelectedistItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection lets the same row fire ItemSelected again.
            lstClaims.SelectedItem = null;
        }

        async void OnViewClaimStepsTapped(object sender, EventArgs e)
        {
            lstClaims.SelectedItem = null;

            // The tap gesture's parameter must be a ClaimDetailItem.
            var ccItem = (ClaimDetailItem)((TappedEventArgs)e).Parameter;

            try
            {
                await Navigation.PushAsync(new ClaimStepDetailPage(ccItem));
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }
    }
}
