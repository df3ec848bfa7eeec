/*
 * Displays the steps of one selected claim: the constructor binds a view model built from the
 * page's navigation and that claim, and tapped list rows are deselected immediately.
 */
using TorleLin.UI.Views;
using TorleLin.Models;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClaimStepDetailPage : ContentPage
	{
		public ClaimStepDetailPage(ClaimDetailItem selectedClaim)
		{
			InitializeComponent();

			var viewModel = new ClaimStepDetailViewModel(this.Navigation, selectedClaim);

			BindingContext = viewModel;
		}

		/// <summary>
		/// Resetting SelectedItem to null clears the highlight after a tap, so tapping the same row
		/// again registers as a new selection.
		/// </summary>
		void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			((ListView)listClaimSteps).SelectedItem = null;
		}
	}
}
