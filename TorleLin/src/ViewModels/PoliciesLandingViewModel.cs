/*
 * Loads the user's policy summaries from AccountProvider and turns those flagged
 * IncludeInPolicyList into PolicyListItem rows for the page to bind to. PopulateFields starts the
 * load. ItemSelected finds a loaded summary by number, fetches its documents (and life detail for
 * life policies), then pushes a PolicyDetailPage. InspectionPopup picks out DIY inspections that
 * are unstarted and unexpired, then shows either the single-policy prompt or the multi-policy
 * prompt. The load, selection and prompt methods set IsBusy on entry and clear it in finally, and
 * send errors to HandlePageError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
   public class PoliciesLandingViewModel : BaseViewModel
    {
        /// <summary>
        /// Holds the summaries from the latest load; ItemSelected and InspectionPopup search this
        /// list, so both depend on SetUserPolicies having run first.
        /// </summary>
        private List<PolicyAccountSummary> _userPolicies;

        public List<PolicyAccountSummary> UserPolicies
        {
            get { return _userPolicies; }
            set
            {
                // Equals on lists compares references, so assigning the same instance raises no
                // change notification even if its contents changed.
                if (Equals(_userPolicies, value))
                    return;

                _userPolicies = value;
                OnPropertyChanged(nameof(UserPolicies));
            }
        }

        public List<PolicyListItem> PolicyList
        {
            get { return policyList; }
            set
            {
                if (Equals(policyList, value))
                    return;

                policyList = value;
                OnPropertyChanged(nameof(PolicyList));
            }
        }

        public List<PolicyRowListItem> PolicyRowList
        {
            get { return policyRowList; }
            set
            {
                if (Equals(policyRowList, value))
                    return;

                policyRowList = value;
                OnPropertyChanged(nameof(PolicyRowList));
            }
        }

        /// <summary>
        /// Starts empty rather than null, so bindings see an empty list before the first load
        /// finishes.
        /// </summary>
        private List<PolicyListItem> policyList = new List<PolicyListItem>();
        private List<PolicyRowListItem> policyRowList = new List<PolicyRowListItem>();

        public PoliciesLandingViewModel(INavigation navigation) : base(navigation) { }

        public void PopulateFields()
        {
            IsBusy = false;
            PageDefaultTitle = "Policies".ToUpper();
            // Loading starts on the UI thread, so SetUserPolicies updates bound properties there,
            // and PopulateFields returns before loading finishes.
            Device.BeginInvokeOnMainThread(async () => { await SetUserPolicies(); });
        }

        private async Task InspectionPopup()
        {
            // GetValueOrDefault(true) treats a missing HasUserStarted as started: null gives true,
            // negated to false, so that policy is excluded; only an explicit false passes, and
            // then only if not expired.
            var inspections = UserPolicies
                .Where(x => x.IsDiyInspectionEligiblePolicy &&
                       x.DiyInspectionSummary != null &&
                       (!x.DiyInspectionSummary.HasUserStarted.GetValueOrDefault(true) && !IsExpired(x)))
                .ToList();

            if (inspections.Any())
            {
                // Two or more matches go to a list page for choosing; exactly one goes straight to
                // that policy's prompt.
                if (inspections.Count() > 1)
                {
                    await OnDIYInspectionNotStartedMultiplePolicies(inspections);
                }
                else
                {
                    await OnDIYInspectionNotStartedOnePolicy(inspections.First());
                }
            }
        }

        private bool IsExpired(PolicyAccountSummary policyAccountSummary)
        {
            var endDate = policyAccountSummary.DiyInspectionSummary.EndDate;
            // A null EndDate counts as not expired; the comparison uses local time from
            // DateTime.Now.
            return (endDate != null && endDate < DateTime.Now)
                    ? true
                    : false;
        }

        private async Task SetUserPolicies()
        {
            IsBusy = true;
            try
            {
                // Clearing first notifies the page of an empty list; if the fetch below throws,
                // UserPolicies stays empty rather than keeping stale data.
                UserPolicies = new List<PolicyAccountSummary>();

                // The provider may return null, which the check below turns into an empty
                // PolicyList.
                UserPolicies = await AccountProvider.GetPolicyAccountSummary();
                var rows = new List<PolicyListItem>();
                if (UserPolicies != null && UserPolicies.Any())
                {
                    // Rows go into a new list that replaces the bound one, so the setter notifies
                    // the page.
                    foreach (var item in UserPolicies.Where(x => x.IncludeInPolicyList))
                        AddPolicyItem(item, rows);
                }
                // Assigned even when nothing was loaded, so the page shows an empty list instead
                // of old rows.
                PolicyList = rows;

                // With no disclaimer text, LifeDisclaimer and ShowLifeDisclaimer keep whatever
                // values they had before.
                if (AppSelectOptions != null && (!string.IsNullOrEmpty(AppSelectOptions.LifeDisclaimerText)))
                {
                    LifeDisclaimer = AppSelectOptions.LifeDisclaimerText;
                    // Checks the built rows, not UserPolicies, so a life policy excluded from the
                    // list does not turn on the disclaimer.
                    ShowLifeDisclaimer = rows.Any(x => x.IsLife);
                }

                // Reached only when loading succeeds; an exception skips straight to
                // HandlePageError.
                DisplayWarningMessage(SupportingSystem.MobileAppGeneral);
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

        public async Task ItemSelected(string policyNumber)
        {
            IsBusy = true;
            try
            {
                // A null or empty number does nothing, and an unknown number returns early;
                // finally still clears IsBusy in both cases.
                if (!String.IsNullOrEmpty(policyNumber))
                {
                    var policyOverview = UserPolicies.FirstOrDefault(x => x.Number == policyNumber);

                    if (policyOverview == null)
                        return;

                    // Documents for every policy are fetched and then filtered; when none match,
                    // policyDocuments is null and is passed to the page as is.
                    var documents = await AccountProvider.GetPolicyDocuments();
                    var policyDocuments = documents.FirstOrDefault(x => x.PolicyNumber == policyNumber);

                    // Only life policies fetch extra detail; every other policy opens the detail
                    // page with null detail.
                    if (policyOverview.IsLifePolicy)
                    {
                        var policyDetail = await AccountProvider.GetLifePolicy(policyNumber);
                        await _navigation.PushAsync(new PolicyDetailPage(policyOverview, policyDocuments, policyDetail));
                    }
                    else
                    {
                        await _navigation.PushAsync(new PolicyDetailPage(policyOverview, policyDocuments, null));
                    }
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


        private void AddPolicyItem(PolicyAccountSummary userPolicy, List<PolicyListItem> policyList)
        {
            var policyListItem = CreatePolicyListItem(userPolicy);
            policyList.Add(policyListItem);
        }


        #region [ Private Helper Functions ]

        private PolicyListItem CreatePolicyListItem(PolicyAccountSummary userPolicy)
        {
            var item = new PolicyListItem();

            item.Name = userPolicy.Name;
            item.Number = userPolicy.Number;
            item.Status = userPolicy.Status;

            // #cc092f is used only when HasWarning is not false and Status is non-empty; every
            // other case gets #737577.
            if (userPolicy.HasWarning == false)
            {
                item.StatusColor = Color.FromHex("#737577");
            }
            else
            {
                if (!string.IsNullOrEmpty(userPolicy.Status))
                {
                    item.StatusColor = Color.FromHex("#cc092f");
                }
                else
                {
                    item.StatusColor = Color.FromHex("#737577");
                }
            }

            // Both images come from the same ProductIcon value.
            item.ImageSource = GetProductImageName(userPolicy.ProductIcon);
            item.BackgroundImageSource = GetProductBackgroundImageName(userPolicy.ProductIcon);
            item.IsLife = userPolicy.IsLifePolicy;

            return item;
        }
        #endregion

        /// <summary>
        /// Returns a fresh fetch without storing it in UserPolicies or touching IsBusy or
        /// PolicyList.
        /// </summary>
        public async Task<List<PolicyAccountSummary>> GetPolicyData()
        {
            return await AccountProvider.GetPolicyAccountSummary();
        }

        /// <summary>
        /// Choosing Later does nothing further; choosing Start marks the inspection started before
        /// loading the data the inspection page needs.
        /// </summary>
        public async Task OnDIYInspectionNotStartedOnePolicy(PolicyAccountSummary policy)
        {
            IsBusy = true;
            try
            {
                TrackEvent("DIY Inspection First Prompt");
                var confirmed = await DisplayAlertAsync("DIY Inspection", "To keep your discount, please complete your DIY Inspection.", "Start", "Later");
                if (confirmed)
                {
                    TrackEvent("DIY Inspection work on submission.", policy.Number);
                    // Relies on DiyInspectionSummary being non-null, which the InspectionPopup
                    // filter ensures. If this call or a later fetch throws, no page is pushed,
                    // even if the inspection was already marked started.
                    await AccountProvider.InspectionStarted(policy.DiyInspectionSummary.InspectionId, policy.Number);

                    var photoTypeCategories = await AccountProvider.GetPhotoTypesAndCatgories();
                    var inspectionDetail = await AccountProvider.GetInspection(policy.Number);

                    await _navigation.PushAsync(new InspectionLandingPage(inspectionDetail, photoTypeCategories));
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

        public async Task OnDIYInspectionNotStartedMultiplePolicies(List<PolicyAccountSummary> policies)
        {
            IsBusy = true;
            try
            {
                TrackEvent("DIY Inspection First Prompt");
                var confirmed = await DisplayAlertAsync("DIY Inspection", "To keep your discount, please complete your DIY Inspection.", "Start", "Later");
                if (confirmed)
                {
                    // Unlike the single-policy prompt, no inspection is marked started here; the
                    // list page receives every policy that matched.
                    await _navigation.PushAsync(new InspectionPolicyListPage(policies));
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
    }
}
