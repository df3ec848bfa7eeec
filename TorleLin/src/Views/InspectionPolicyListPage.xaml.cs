/*
 * Shows a list of policy summaries, keeps the list from holding a selection, and passes each
 * tapped policy to the view model, which also receives this page's navigation.
 */
using System.Collections.Generic;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionPolicyListPage : ContentPage
    {
        /// <summary>
        /// Kept as a field so the tap handler calls the same instance that serves as the binding
        /// context.
        /// </summary>
        InspectionPolicyListViewModel inspectionPolicyListViewModel;


        /// <summary>
        /// Instantiates the policy list page
        /// </summary>
        public InspectionPolicyListPage(List<PolicyAccountSummary> policies)
        {
            InitializeComponent();

            inspectionPolicyListViewModel = new InspectionPolicyListViewModel(Navigation, policies);
            BindingContext = inspectionPolicyListViewModel;
        }

        /// <summary>
        /// Deselects the selected policy.
        /// </summary>
        private void ListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            lsProperties.SelectedItem = null;
        }

        /// <summary>
        /// Triggered when the user clicks on a policy tile
        /// </summary>
        private async void OnTapGestureRecognizerTapped(object sender, System.EventArgs eventArgs)
        {
            lsProperties.SelectedItem = null;

            // Both casts throw InvalidCastException unless the tap carries a PolicyAccountSummary
            // as its parameter.
            var policy = (PolicyAccountSummary)((TappedEventArgs)eventArgs).Parameter;
            await inspectionPolicyListViewModel.ItemSelected(policy);
        }
    }
}
