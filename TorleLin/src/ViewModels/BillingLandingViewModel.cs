/*
 * Backs the billing landing page, where each of four tap commands pushes a PolicyListPage of the
 * user's policy summaries in a different display mode. The constructor starts a background fetch
 * of those summaries through AccountProvider. When the fetch returns, it decides whether the
 * history and documents entries should show. Until the fetch completes, _userPolicies is null and
 * the tap handlers use it as they find it. Every handler sets IsBusy for its duration, clears it
 * in finally, and sends exceptions to HandlePageError.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class BillingLandingViewModel : BaseViewModel
    {
        /// <summary>
        /// This field is filled only by GetPolicyAccountSummary and is null until that call
        /// completes. A tap on history or documents before then makes Any throw
        /// ArgumentNullException, which that handler's catch passes to HandlePageError.
        /// </summary>
        public List<PolicyAccountSummary> _userPolicies;
        public BillingLandingViewModel(INavigation navigation) 
            : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Billing & Payments".ToUpper();

            MakePaymentTapped = new Command(async () => await OnMakePaymentTapped());

            BillingDetailsTapped = new Command(async () => await OnBillingDetailsTapped());

            BillingHistoryTapped = new Command(async () => await OnBillingHistoryTapped());

            BillingDocumentsTapped = new Command(async () => await OnBillingDocumentsTapped());

            DisplayWarningMessage(SupportingSystem.MobileAppBilling);

            // The task is not awaited, so the constructor returns at once and the fetch finishes
            // later on a thread-pool thread. As a result, the visibility flag can change after the
            // page is already shown.
            Task.Run(async () => await GetPolicyAccountSummary());
        }

        /// <summary>
        /// The order matters here: the flag is computed only after the summaries arrive, because
        /// ShouldShowBillingHistoryAndDocuments enumerates _userPolicies.
        /// </summary>
        private async Task GetPolicyAccountSummary()
        {
            _userPolicies = await AccountProvider.GetPolicyAccountSummary();
            ShowBillingHistoryAndDocuments = ShouldShowBillingHistoryAndDocuments();
        }

        private ICommand _makePaymentTapped;
        public ICommand MakePaymentTapped
        {
            get => _makePaymentTapped;
            private set
            {
                if (Equals(_makePaymentTapped, value)) { return; }
                _makePaymentTapped = value;
                OnPropertyChanged();
            }
        }

        private ICommand _billingDetailsTapped;
        public ICommand BillingDetailsTapped
        {
            get => _billingDetailsTapped;
            private set
            {
                if (Equals(_billingDetailsTapped, value)) { return; }
                _billingDetailsTapped = value;
                OnPropertyChanged();
            }
        }

        private ICommand _billingHistoryTapped;
        public ICommand BillingHistoryTapped
        {
            get => _billingHistoryTapped;
            private set
            {
                if (Equals(_billingHistoryTapped, value)) { return; }
                _billingHistoryTapped = value;
                OnPropertyChanged();
            }
        }

        private ICommand _billingDocumentsTapped;
        public ICommand BillingDocumentsTapped
        {
            get => _billingDocumentsTapped;
            private set
            {
                if (Equals(_billingDocumentsTapped, value)) { return; }
                _billingDocumentsTapped = value;
                OnPropertyChanged();
            }
        }

        private bool _showBillingHistoryAndDocuments;
        /// <summary>
        /// The flag starts false, so the history and documents entries stay hidden until the
        /// background fetch sets it.
        /// </summary>
        public bool ShowBillingHistoryAndDocuments
        {
            get => _showBillingHistoryAndDocuments;
            set
            {
                if (_showBillingHistoryAndDocuments == value) { return; }
                _showBillingHistoryAndDocuments = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Returns false only when every policy is a life policy. For example, two life policies
        /// plus one other policy give true. All is true for an empty sequence, so a user with no
        /// policies also gets false.
        /// </summary>
        private bool ShouldShowBillingHistoryAndDocuments()
        {
            var userIsLifePolicyOnly = _userPolicies.All(x => x.IsLifePolicy == true);

            return userIsLifePolicyOnly ? false : true;
        }

        private async Task OnBillingDocumentsTapped()
        {
            IsBusy = true;
            try
            {
                var displayType = PolicyListPageDisplayType.BillingDocuments;

                // If at least one policy allows billing documents and history, the list opens with
                // all policies, not just the allowed ones. Otherwise a 3-second toast appears and
                // navigation does not happen.
                if (_userPolicies.Any(x => x.AllowViewBillingDocumentsAndHistory))
                {
                    TrackEvent("View Billing Documents Clicked");
                    await _navigation.PushAsync(new PolicyListPage(_userPolicies, displayType));
                }
                else
                {
                    ShowToast("No policies with billing documents available", 3000);
                }

            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task OnBillingHistoryTapped()
        {
            IsBusy = true;
            try
            {
                // This uses the same eligibility rule as documents, so one allowing policy is
                // enough to open either list.
                if (_userPolicies.Any(x => x.AllowViewBillingDocumentsAndHistory))
                {
                    var displayType = PolicyListPageDisplayType.BillingHistory;
                    TrackEvent("View Payment History Clicked");
                    await _navigation.PushAsync(new PolicyListPage(_userPolicies, displayType));
                }
                else
                {
                    ShowToast("No policies eligible for viewing payment history", 3000);
                }
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task OnBillingDetailsTapped()
        {
            IsBusy = true;
            try
            {
                var displayType = PolicyListPageDisplayType.BillingDetail;
                TrackEvent("View Billing Details Clicked");
                // There is no eligibility check here. The current _userPolicies goes straight to
                // the page, whether or not it is null.
                await _navigation.PushAsync(new PolicyListPage(_userPolicies, displayType));

            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// This works the same way as billing details but makes no TrackEvent call.
        /// </summary>
        private async Task OnMakePaymentTapped()
        {
            IsBusy = true;
            try
            {
                var displayType = PolicyListPageDisplayType.MakeAPayment;
                await _navigation.PushAsync(new PolicyListPage(_userPolicies, displayType));

            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

    }
}
