/*
 * Lets the user pick one insured from the customer's registration data. The constructor builds the
 * view model from the page's navigation and that data and binds it, and each tap marks only the
 * tapped insured as selected. After each accepted tap, the item list is rebuilt so its views show
 * the new selection.
 */
using System;
using System.Linq;
using TorleLin.Contracts.MyAccount.Registration;
using TorleLin.UI.CustomUI;
using TorleLin.UI.Views;
using TorleLin.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationSelectInsured : ContentPage
    {
        private readonly RegistrationSelectedInsuredViewModel _viewModel;

        public RegistrationSelectInsured(RegistrationCustomerInfo customerInfo)
        {
            InitializeComponent();
            _viewModel = new RegistrationSelectedInsuredViewModel(Navigation, customerInfo);
            BindingContext = _viewModel;
        }

        private void Insured_OnTapped(object sender, EventArgs e)
        {
            // The tap gesture's parameter must be an InsuredSelectModel, or this cast throws.
            RegistrationSelectedInsuredViewModel.InsuredSelectModel model = (RegistrationSelectedInsuredViewModel.InsuredSelectModel) ((TappedEventArgs) e).Parameter;
            // Tapping an insured that is already registered leaves the earlier selection and form
            // validity unchanged.
            if (model.AlreadyRegistered)
            {
                return;
            }
            foreach (RegistrationSelectedInsuredViewModel.InsuredSelectModel insured in _viewModel.Insureds)
            {
                // Matching is by instance, so only the tapped insured gets marked, even when
                // another insured shares its name. The count below is then 1, and
                // Next is enabled.
                insured.Selected = ReferenceEquals(insured, model);
            }
            _viewModel.IsFormValid = _viewModel.Insureds.Count(i=>i.Selected) == 1;
            // Clearing the source first makes the layout recreate its item views. Assigning the
            // same collection again would not refresh them.
            BindableLayout.SetItemsSource(listInsureds, null);
            BindableLayout.SetItemsSource(listInsureds, _viewModel.Insureds);
        }
    }
}
