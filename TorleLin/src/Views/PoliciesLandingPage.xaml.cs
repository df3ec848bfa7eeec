using TorleLin.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Views
{
	public partial class PoliciesLandingPage : ContentPage
	{
		PoliciesLandingViewModel policiesLandingViewModel;

		public PoliciesLandingPage()
		{
			this.InitializeComponent();
			// The view model takes this page's Navigation so it can push the inspection screens.
			policiesLandingViewModel = new PoliciesLandingViewModel(Navigation);
			BindingContext = policiesLandingViewModel;
			policiesLandingViewModel.PopulateFields();
		}

		async void OnTapGestureRecognizerTapped(object sender, EventArgs eventArgs)
		{
			// Deselect any selection
			this.lsPolicies.SelectedItem = null;

			// Parameter is expected to be set on the tap gesture, since ToString is called on it.
			var args = (TappedEventArgs)eventArgs;

			// The item selection changed event is being changed to a Tap for now due to an issue with the Layout Group and
			// Label inside a List.  There's a bug that disables the OnItemSelected event while allowing the tap to work
			// appropriately.
			await policiesLandingViewModel.ItemSelected(args.Parameter.ToString());
		}

		/// <summary>
		/// list Item Selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void listItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// de-select the listitem
			this.lsPolicies.SelectedItem = null;
		}

		protected override async void OnAppearing()
		{
			// Get the list of policy summaries that have not started DIY for this person
			var policies = (await policiesLandingViewModel.GetPolicyData()).Where(x =>
				x.IsDiyInspectionEligiblePolicy && x.DiyInspectionSummary != null &&
				!x.DiyInspectionSummary.HasUserStarted.GetValueOrDefault(true) && !IsExpired(x)
			).ToList();

			// If there's any policies
			if (policies.Any())
			{
				// Start Multi-DIY if there's more than one policy
				if (policies.Count() > 1)
				{
					// More than one matching policy goes to the multi-policy flow; exactly one
					// goes to the single-policy flow; none starts nothing.
					await policiesLandingViewModel.OnDIYInspectionNotStartedMultiplePolicies(policies);
				}
				else
				{
					// Otherwise start single DIY if there's only one policy
					await policiesLandingViewModel.OnDIYInspectionNotStartedOnePolicy(policies.First());
				}
			}
		}

		private bool IsExpired(PolicyAccountSummary policyAccountSummary)
		{
			var endDate = policyAccountSummary.DiyInspectionSummary.EndDate;
			if (!endDate.HasValue) return false;
	
			// An end date earlier than the local current time counts as expired; a missing end
			// date never expires.
			return endDate.GetValueOrDefault() < DateTime.Now;
		}
	}
}
