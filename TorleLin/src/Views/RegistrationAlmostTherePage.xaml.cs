/*
 * Shows a registration step whose view model is built from a policy registration lookup and bound
 * as the page's data context; when the month picker changes, the day list is rebuilt for that
 * month and the earlier day choice is put back if it still fits.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationAlmostTherePage
    {
        private readonly RegistrationAlmostThereViewModel _viewModel;

        public RegistrationAlmostTherePage(FindPolicyRegistrationResult findRegistration)
        {
            InitializeComponent();

            _viewModel = new RegistrationAlmostThereViewModel(Navigation, findRegistration);

            BindingContext = _viewModel;
        }

        private void PickMonth_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Captured before the refresh so it can be restored afterwards.
            var selectedDayIndex = pickDay.SelectedIndex;

            // Picker indexes start at zero, so index 1 becomes month 2.
            _viewModel.RefreshDays(pickMonth.SelectedIndex + 1);

            // If the new list is shorter than the old index, for example index 30 after switching
            // to a 29-day month, the earlier day is not restored.
            if (selectedDayIndex < pickDay.Items.Count)
            {
                pickDay.SelectedIndex = selectedDayIndex;
            }
        }
    }
}
