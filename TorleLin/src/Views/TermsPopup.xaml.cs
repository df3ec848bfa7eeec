/*
 * Shows a bottom-sliding popup for one user profile, bound to a view model that holds its state.
 * The two tap handlers switch which check state is visible and whether submit is enabled. The
 * button handlers pass agree and decline on to the view model.
 */
namespace TorleLin.Views {
	using TorleLin.Contracts.MyAccount;
	using TorleLin.ViewModels;
	using Rg.Plugins.Popup.Animations;
	using Rg.Plugins.Popup.Enums;
	using Rg.Plugins.Popup.Pages;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TermsPopup : PopupPage {
		private TermsConditionsPopupViewModel _termsConditionsPopupViewModel;

		public TermsPopup(UserProfile userProfile) {
			InitializeComponent();
			// Built after InitializeComponent from the page's Navigation and the profile; every
			// handler below dereferences it.
			_termsConditionsPopupViewModel = new TermsConditionsPopupViewModel(Navigation, userProfile);
			Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom);
			BindingContext = _termsConditionsPopupViewModel;
		}

		/// <summary>
		/// Sets all three flags together, so the visible state always matches the submit button.
		/// </summary>
		private void Checked_OnTapped(object sender, System.EventArgs e) {
			_termsConditionsPopupViewModel.ShowChecked = true;
			_termsConditionsPopupViewModel.ShowUnchecked = false;
			_termsConditionsPopupViewModel.SubmitButtonEnabled = true;
		}

		/// <summary>
		/// Reverses each flag that Checked_OnTapped sets.
		/// </summary>
		private void Unchecked_OnTapped(object sender, System.EventArgs e) {
			_termsConditionsPopupViewModel.ShowChecked = false;
			_termsConditionsPopupViewModel.ShowUnchecked = true;
			_termsConditionsPopupViewModel.SubmitButtonEnabled = false;
		}

		/// <summary>
		/// Being async void, any exception from the view model call is not returned to the event
		/// source.
		/// </summary>
		private async void OnOKButtonClicked(object sender, System.EventArgs e) {
			await _termsConditionsPopupViewModel.AgreeCommandClicked();
		}

		private async void OnDeclineButtonClicked(object sender, System.EventArgs e) {
			await _termsConditionsPopupViewModel.DeclineCommandClicked();
		}
	}
}
