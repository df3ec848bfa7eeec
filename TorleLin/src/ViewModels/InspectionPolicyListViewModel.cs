/*
 * Lists the user's policies for DIY inspection and starts an inspection when one is chosen. The
 * list is built once in the constructor from the summaries passed in. Selecting a policy records
 * the start, then loads the photo type catalogue and then the policy's inspection detail, and
 * pushes the landing page with both results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Models;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class InspectionPolicyListViewModel : BaseViewModel
    {
        private List<PolicyAccountSummary> _policies;
        private List<InspectionPolicyListItem> _inspectionPolicies;

        public List<InspectionPolicyListItem> InspectionPolicies
        {
            get { return _inspectionPolicies; }
            set
            {
                if (Equals(_inspectionPolicies, value))
                {
                    return;
                }
                _inspectionPolicies = value;
                OnPropertyChanged();
            }
        }

        public InspectionPolicyListViewModel(INavigation navigation, List<PolicyAccountSummary> policies) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "DIY Inspection".ToUpper();
            _policies = policies;
            BuildInspectionPoliciesList();
        }

        /// <summary>
        /// Builds one item per summary, in the given order, showing the address text and the
        /// days-remaining message. Items are added after the new list is assigned, so only that
        /// assignment raises a notification.
        /// </summary>
        private void BuildInspectionPoliciesList()
        {
            InspectionPolicies = new List<InspectionPolicyListItem>();

            foreach (var policy in _policies)
            {

                InspectionPolicies.Add(
                    new InspectionPolicyListItem
                    {
                        AddressLabelText = policy.Address.ToString(),
                        Policy = policy,
                        StatusLabelText = policy.DiyInspectionSummary.DaysRemainingMessage
                    }
                );
            }
        }

        /// <summary>
        /// A null policy does nothing beyond setting IsBusy and clearing it again.
        /// </summary>
        public async Task ItemSelected(PolicyAccountSummary policy)
        {
            IsBusy = true;

            try
            {
                if (policy != null)
                {
                    TrackEvent("DIY Inspection work on submission.", policy.Number);                   

                    //Record that the inspection has been started
                    await AccountProvider.InspectionStarted(policy.DiyInspectionSummary.InspectionId, policy.Number);

                    //First get the phototype categories - lets us set up the phototypes - exterior, interior. 
                    var photoTypeCategories = await AccountProvider.GetPhotoTypesAndCatgories();

                    //Second, retrieve the policy specific DIY data i.e. thumbnail images and requirements met
                    var diyDetail = await AccountProvider.GetInspection(policy.Number);

                    // Reached only after all three provider calls succeed; any exception goes to
                    // the catch below and nothing is pushed.
                    await _navigation.PushAsync(new InspectionLandingPage(diyDetail, photoTypeCategories));

                }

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
    }
}
