/*
 * Code-behind for a paperless settings screen that builds a PaperlessSettingsViewModel from the
 * policies and user profile passed in, binds it, and passes user actions on to it. Three
 * MessagingCenter subscriptions keyed on "PaperLessPage" handle terms being agreed or declined and
 * an email change, either submitting the update or reloading from the profile. The billing and
 * policy-document switch handlers drop events raised before OnAppearing sets HasLoaded or while an
 * ignore flag is set. Otherwise they record the new value and then show the terms popup or submit
 * at once. The view model, created once in the constructor, is the state every handler shares.
 */
using System;
using System.Collections.Generic;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.Models;
using TorleLin.Contracts.MyAccount;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaperlessSettingsPage : ContentPage
    {
		/// <summary>
		/// Every handler reads this; the switch handlers use its HasLoaded and ignore flags to tell
		/// user toggles from ones raised by binding.
		/// </summary>
		PaperlessSettingsViewModel _paperlessSettingsViewModel;

		// Accepting the list of policies and the user profile
		public PaperlessSettingsPage(List<PolicyAccountSummary> policies, UserProfile userProfile)
		{
			InitializeComponent();

			_paperlessSettingsViewModel = new PaperlessSettingsViewModel(Navigation, policies, userProfile); ;
			BindingContext = _paperlessSettingsViewModel;
			// PopulateFields runs after BindingContext is set, so the bindings already point at
			// this view model when its fields are filled.
			_paperlessSettingsViewModel.PopulateFields();

            // The subscriber key is the same string literal each time, so removing these first
            // means a new instance of the page replaces the earlier handlers instead of adding a
            // second set for the same message.
            MessagingCenter.Unsubscribe<string>("PaperLessPage", "Agreed");
            MessagingCenter.Unsubscribe<string>("PaperLessPage", "Declined");
            MessagingCenter.Unsubscribe<string>("PaperLessPage", "EmailChanged");

            MessagingCenter.Subscribe<string>("PaperLessPage", "Agreed", async (sender) =>
            {
                _paperlessSettingsViewModel.IsBusy = true;

                try
                {
                    // The submit runs on a thread-pool task and is awaited, so IsBusy stays true
                    // until it finishes or throws.
                    await Task.Run(async () => await _paperlessSettingsViewModel.SubmitPaperlessUpdate());
                }
                finally
                {
                    _paperlessSettingsViewModel.IsBusy = false;
                }
            });

            MessagingCenter.Subscribe<string>("PaperLessPage", "Declined", (sender) =>
            {
                _paperlessSettingsViewModel.IsBusy = true;

                try
                {
                    var task = Task.Run(async () => await _paperlessSettingsViewModel.RepopulatePageWithProfile());

                }
                finally
                {
                    _paperlessSettingsViewModel.IsBusy = false;
                }
            });

			MessagingCenter.Subscribe<string>("PaperLessPage", "EmailChanged", (sender) =>
			{
				_paperlessSettingsViewModel.IsBusy = true;
				// Setting both ignore flags before reloading makes the switch handlers return
				// early for toggles raised as the reloaded values are bound; OnAppearing clears
				// them again.
				_paperlessSettingsViewModel.BillingToggleIgnore = true;
				_paperlessSettingsViewModel.PolicyDocToggleIgnore = true;

				try
				{
					var task = Task.Run(async () => await _paperlessSettingsViewModel.RepopulatePageWithProfile());
				}
				finally
				{
					_paperlessSettingsViewModel.IsBusy = false;
				}
			});
		}

		void ListPaperless_OnItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at once keeps a row from staying highlighted and lets the
            // same row be selected again.
            listPaperless.SelectedItem = null;
        }

        // need to override this because the List View takes a second to load -- causing confusion
        // over when it has loaded.
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _paperlessSettingsViewModel.HasLoaded = true;

            // the List view is not fully loaded yet, can cause false toggle events
            _paperlessSettingsViewModel.BillingToggleIgnore = false;
            _paperlessSettingsViewModel.PolicyDocToggleIgnore = false;

        }

        private void BillingSwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            // need to ignore the event if:
            // - the view hasn't loaded yet
            // - there was a mass modification of the toggles
            if (_paperlessSettingsViewModel.HasLoaded == false || _paperlessSettingsViewModel.BillingToggleIgnore == true)
            {
                return;
            }

            Switch mySwitch = (Switch)sender;
            // The switch sits in a list row, so its BindingContext is that row's PaperlessItem.
            var paperlessItemData = (PaperlessItem)mySwitch.BindingContext;
            // Returns when the stored HasPaperlessBilling already matches the switch, e.g. a
            // switch bound to true reporting true, so only a real change goes further.
            if (paperlessItemData == null || paperlessItemData.ItemPaperlessSettings.HasPaperlessBilling == mySwitch.IsToggled)
            {
                return;
            }

			// Because the read-only check comes after the change check, the alert shows only for a
			// real change.
			if (_paperlessSettingsViewModel.IsReadOnly)
			{
				_paperlessSettingsViewModel.DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
				return;
			}

            // The new value is stored on the item first so the popup path or the submit sees it;
            // when terms are not yet agreed, the submit comes later through the "Agreed" message.
            _paperlessSettingsViewModel.UpdateSettingBasedOnSwitch(paperlessItemData, PaperlessPrefType.Billing, mySwitch.IsToggled);

            if (_paperlessSettingsViewModel.ShowAgreedTermsConditions == false)
            {
                _paperlessSettingsViewModel.ShowTermsPopup();
                return;

            }

			_paperlessSettingsViewModel.SubmitPaperlessUpdate();
        }

        private void PolicySwitch_OnToggled(object sender, ToggledEventArgs e)
        {
            // need to ignore the event if:
            // - the view hasn't loaded yet
            // - there was a mass modification of the toggles
            if (_paperlessSettingsViewModel.HasLoaded == false || _paperlessSettingsViewModel.PolicyDocToggleIgnore == true)
            {
                return;
            }

            Switch mySwitch = (Switch)sender;
            var paperlessItemData = (PaperlessItem)mySwitch.BindingContext;
            // Same filter as the billing switch, compared against HasPaperlessPolicyDocs.
            if (paperlessItemData == null || paperlessItemData.ItemPaperlessSettings.HasPaperlessPolicyDocs == mySwitch.IsToggled)
            {
                return;
            }

			if (_paperlessSettingsViewModel.IsReadOnly)
			{
				_paperlessSettingsViewModel.DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
				return;
			}

            _paperlessSettingsViewModel.UpdateSettingBasedOnSwitch(paperlessItemData, PaperlessPrefType.PolicyDoc, mySwitch.IsToggled);

            if (_paperlessSettingsViewModel.ShowAgreedTermsConditions == false)
            {
                _paperlessSettingsViewModel.ShowTermsPopup();
                return;
            }

            _paperlessSettingsViewModel.SubmitPaperlessUpdate();
        }

		async void OnChange_Tapped(object sender, System.EventArgs e)
		{
			// The tap gesture's Parameter carries the row's ItemPaperlessSettings, which the view
			// model uses to start the email change.
			var selectedItem = (ItemPaperlessSettings)((TappedEventArgs)e).Parameter;

			await _paperlessSettingsViewModel.EmailChangeCommandClicked(selectedItem);
		}
    }

}
