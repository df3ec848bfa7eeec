/*
 * Builds the inspection landing page around a view model made from the inspection detail and photo
 * categories. A "RefreshDetail" message reloads the detail from cache, taps pass their string
 * parameter to the view model, and each appearance starts repopulating the page in the background.
 */
using System;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionLandingPage
    {
		private InspectionLandingViewModel inspectionLandingViewModel;
		
		public InspectionLandingPage(DiyInspectionDetail detail,PhotoTypesCategories photoTypeCategories)
		{
			InitializeComponent();

			inspectionLandingViewModel = new InspectionLandingViewModel(Navigation, detail, photoTypeCategories);

			BindingContext = inspectionLandingViewModel;

			MessagingCenter.Subscribe<string>(this, "RefreshDetail", async (sender) =>
			{
				try
				{
					await Task.Run(async () => await inspectionLandingViewModel.UpdateDIYDetailFromCache());

				}
				finally
				{
					// Runs in finally so IsBusy is cleared even when the cache reload throws.
					inspectionLandingViewModel.IsBusy = false;
				}
			});
		}

		async void OnTapGestureRecognizerTapped(object sender, EventArgs e)
		{
			// The tap's parameter must be a string, or this cast throws.
			var command = (String) ((TappedEventArgs) e).Parameter;

			await inspectionLandingViewModel.OnDiyInspectionCategorySelected(command);
        }


		protected override void OnAppearing()
		{
			base.OnAppearing();

			// This is not awaited, so OnAppearing returns before population finishes.
			Task.Run(async () => await inspectionLandingViewModel.PopulatePage());
			
		}
	}
}
