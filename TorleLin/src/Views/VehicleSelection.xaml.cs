/*
 * Code-behind for a vehicle list page: it binds a view model built from the page's Navigation and
 * an optional policy number, reloads vehicles each time the page appears, and hands each tapped
 * VehicleData to the view model.
 */
using TorleLin.Models;
using TorleLin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleSelection : ContentPage
    {
        private VehicleSelectionViewModel vehicleSelectionViewModel;

        public VehicleSelection(string policyNumber = "")
        {
            InitializeComponent();

            vehicleSelectionViewModel = new VehicleSelectionViewModel(Navigation, policyNumber);
            BindingContext = vehicleSelectionViewModel;
        }

        private async void OnTapGestureRecognizerTapped(object sender, System.EventArgs eventArgs)
        {
            // Deselect ListView item
            lsVehicles.SelectedItem = null;

            // The tap's Parameter must be a VehicleData, or this cast throws InvalidCastException.
            VehicleData vehicleData = (VehicleData)((TappedEventArgs)eventArgs).Parameter;
            await vehicleSelectionViewModel.ItemSelected(vehicleData);
        }

        /// <summary>
        /// The selected row is cleared so it never stays highlighted; the tap handler does the
        /// work.
        /// </summary>
        private void ListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Deselect ListView item
            lsVehicles.SelectedItem = null;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so the list reloads when the user returns to this
            // page.
            await vehicleSelectionViewModel.SetVehicles();
        }
    }
}
