/*
 * Displays a billing schedule through a view model built from the page's navigation and the given
 * schedule, and clears the list's selection whenever an item is selected.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BillingSchedulePage : ContentPage
	{
		BillingScheduleViewModel billingScheduleViewModel;
		public BillingSchedulePage (BillingSchedule billingSchedule)
		{
            // Must run first so listBillingSchedule exists before the handler is attached.
            InitializeComponent();
            billingScheduleViewModel = new BillingScheduleViewModel(Navigation, billingSchedule);
            BindingContext = billingScheduleViewModel;
            // Clearing raises ItemSelected again with null, which just reassigns null and stops.
            listBillingSchedule.ItemSelected += (s, args) => listBillingSchedule.SelectedItem = null;
        }
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            listBillingSchedule.SelectedItem = null;
        }
    }
}
