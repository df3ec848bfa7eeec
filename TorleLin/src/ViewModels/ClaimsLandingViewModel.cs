/*
 * Drives the claims landing page. The constructor sets the title, wires up three commands and
 * shows any warning for SupportingSystem.MobileAppClaims. The view and report handlers follow the
 * same pattern: set IsBusy, load data through AccountProvider, track an event, push the next page,
 * and pass any exception to HandlePageError, while finally clears IsBusy on every path.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ClaimsLandingViewModel : BaseViewModel
    {
        private ICommand _reportClaimTapped;
        private ICommand _viewClaimsTapped;
        private ICommand _roadsideTapped;

        public ICommand ReportClaimTapped
        {
            get => _reportClaimTapped;
            // The setters are private; each command is assigned once in the constructor.
            private set
            {
                if (Equals(_reportClaimTapped, value))
                {
                    return;
                }

                _reportClaimTapped = value;
                OnPropertyChanged(nameof(ReportClaimTapped));
            }
        }

        public ICommand ViewClaimsTapped
        {
            get => _viewClaimsTapped;
            private set
            {
                if (Equals(_viewClaimsTapped, value))
                {
                    return;
                }

                _viewClaimsTapped = value;
                OnPropertyChanged(nameof(ViewClaimsTapped));
            }
        }

        public ICommand RoadsideTapped
        {
            get => _roadsideTapped;
            private set
            {
                if (Equals(_roadsideTapped, value))
                {
                    return;
                }

                _roadsideTapped = value;
                OnPropertyChanged(nameof(RoadsideTapped));
            }
        }

        public ClaimsLandingViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Claims".ToUpper();

            // Command takes a synchronous action, so each async handler is wrapped in an async
            // lambda; the two handlers below catch their own exceptions.
            ReportClaimTapped = new Command(async () => await OnReportClaimTapped());
            ViewClaimsTapped = new Command(async () => await OnViewClaimsTapped());
            // Passes an empty string and the label "Claims Landing" to the base OnRoadsideClicked.
            RoadsideTapped = new Command(async () => await OnRoadsideClicked(string.Empty, "Claims Landing"));
            DisplayWarningMessage(SupportingSystem.MobileAppClaims);
        }

        private async Task OnViewClaimsTapped()
        {
            IsBusy = true;

            try
            {
                // Policies and claims are awaited one after the other; if either throws, the
                // exception goes to HandlePageError and no page is pushed.
                var policies = await AccountProvider.GetPolicyAccountSummary();
                var claims = await AccountProvider.GetClaims();

                // Only a null claims result counts as having no claims; the return still runs
                // finally, which clears IsBusy again.
                if (claims == null)
                {
                    IsBusy = false;
                    ShowToast("No claims available for viewing", 3000);
                    return;
                }

                // The event is tracked before navigation, so it is recorded even if PushAsync then
                // throws.
                TrackEvent("View Claims Clicked");
                await _navigation.PushAsync(new ClaimDetailPage(policies, claims));
            }
            catch (Exception e)
            {
                HandlePageError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task OnReportClaimTapped()
        {
            IsBusy = true;

            try
            {
                var policies = await AccountProvider.GetPolicyAccountSummary();

                TrackEvent("Report Claim Clicked");
                // Opens the policy list page in its ReportClaim display type.
                await _navigation.PushAsync(new PolicyListPage(policies, PolicyListPageDisplayType.ReportClaim));
            }
            catch (Exception e)
            {
                HandlePageError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task BuildAndDisplayPopupForNonClaimEligible()
        {
            // Builds the popup content with PopupHelper from AppSelectOptions and shows it with
            // the Rg.Plugins.Popup PushPopupAsync extension on the same navigation.
            var page = new CustomPopupPage(PopupHelper.GetNonClaimEligiblePopup(AppSelectOptions));
            await _navigation.PushPopupAsync(page);
        }
    }
}
