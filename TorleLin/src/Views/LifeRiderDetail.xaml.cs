/*
 * Shows one life policy rider by binding the page to a view model built from that rider and the
 * page's Navigation, and keeps the rider-parties list unselected.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifeRiderDetail : ContentPage
    {
        public LifeRiderDetail(LifePolicyRider selectedRider)
        {
            InitializeComponent();

            var viewModel = new LifeRiderDetailViewModel(Navigation, selectedRider);
            BindingContext = viewModel;
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection removes the row highlight; the event this raises again
            // carries a null item and is harmless.
            listRiderParties.SelectedItem = null;
        }        
    }
}
