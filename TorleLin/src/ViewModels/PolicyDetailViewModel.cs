/*
 * Backs a policy detail page. It takes one policy account summary, its documents and an optional
 * life policy detail, and turns them into bindable texts, visibility flags, list heights and
 * commands. The constructor sets the claim button text, chooses between the detail layout and a
 * status contact card, and evaluates DIY inspection state. PopulateFields must then run to fill
 * the payment, headline and life fields and to create the button commands, which stay null until
 * it does. Click handlers fetch more data through AccountProvider and push pages or popups on the
 * shared navigation, setting IsBusy around the work. UpdateDIYDetailFromCache replaces the stored
 * summary from a fresh list and reruns only the DIY inspection step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.UI;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.ViewModels.Partial;
using TorleLin.Views;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Members used here but not declared in the class, such as _navigation, IsBusy,
    /// AccountProvider and AppSelectOptions, come from BaseViewModel. The fields below hold the
    /// constructor inputs and the backing values for the bindable properties.
    /// </summary>
    public class PolicyDetailViewModel : BaseViewModel
    {
        #region Private fields

        private List<DocumentInfo> _sortedDeclarationDocsList;
        /// <summary>
        /// Almost every computed value is read from this summary. The constructor sets it, and
        /// UpdateDIYDetailFromCache may replace it, after which later taps on every handler read
        /// the new instance.
        /// </summary>
        private PolicyAccountSummary _policyAccountSummary;
        private PolicyDocuments _policyDocuments;
        /// <summary>
        /// Holds the last ID card fetched by OnProofOfInsuranceClicked. Each tap overwrites it,
        /// including with null when nothing is found.
        /// </summary>
        private IdCardData _idCardData;
        /// <summary>
        /// Optional. When it is null, SetLifePolicyDetails leaves every life field at its current
        /// value.
        /// </summary>
        private LifePolicyDetail _lifePolicyDetail;

        private string _ContractDate;
        private string _CoverageStatus;
        private string _benefitAmount;
        private string _cashValue;
        private bool _cashValueVisible;
        private bool _ShowMakePaymentCard;
        private string _PaymentAmountText;
        private bool _ShowPaymentAmountText;
        private bool _showMinimumDueText;
        private string _MakePaymentText;
        private bool _ShowMakePaymentImage;
        private bool _ShowPaymentActionText;
        private bool _ShowDetailsActionText;
        private string _MinDueAmountText;
        private string _PolicyNumber;
        private string _PolicyType;
        private string _EffectiveDateText;
        private string _ExpirationDateText;
        private string _PolicyHolderText;
        private string _AgentNameText;
        private string _AgentLocationLinkText;
        private string _PhoneNoLinkText;
        private string _websiteUrl;
        private bool _ShouldVisibleProofofInsurance;
        private bool _roadsideEligible;
        private bool _ShouldEnableMakePayment;
        private bool _shouldVisibleAgencyWebsite;
        private bool _showPolicyDetail;
        private bool _showLifeDetail;
        private bool _showLifeRiders;
        private bool _showLifeParties;
        private bool _showLifeAddresses;
        private string _claimButtonText;
        /// <summary>
        /// The three life lists start out empty, but SetLifePolicyDetails assigns the detail's
        /// lists directly, so they can become null. The height and visibility code therefore checks
        /// for null before counting.
        /// </summary>
        private List<LifePolicyAddress> _lifeAddressList = new List<LifePolicyAddress>();
        private List<LifePolicyAssociatedParty> _lifePartiesList = new List<LifePolicyAssociatedParty>();
        private List<LifePolicyRider> _lifeRidersList = new List<LifePolicyRider>();
        private double _addressListHeight;
        private double _partiesListHeight;
        private double _ridersListHeight;
        private double _riderRowHeight;
        private bool _showRiderParties;
        private ICommand _PaymentCardActionClick;
        private ICommand _FileClaimClicked;
        private ICommand _DocumentsClicked;
        private ICommand _ProofOfInsuranceClicked;
        private ICommand _RoadsideClicked;
        private ICommand _InspectionClicked;
        private bool _showClaimsDocumentsButtons;
        private bool _showAgentInfo;
        /// <summary>
        /// Created with the instance so the constructor's no-detail branch can write header and
        /// detail texts into it before any binding reads it.
        /// </summary>
        private ContactCardHeaderPartialViewModel _contactCardHeaderPartialViewModel = new ContactCardHeaderPartialViewModel();
        private bool _showContactCardForCancelled;
        private string _customerSupportHeaderText;
        private string _customerSupportPhone;
        private string _customerSupportHours;
        private bool _showDiyInspection;
        private bool _isActiveDiyInspection;
        private bool _isViewDiyPhotosOnly;
        private string _diyInspectionButtonText;
        private string _diyInspectionButtonMessage;

        #endregion

        #region PolicyDetail Bindable properties

        /// <summary>
        /// Every bindable property below follows one pattern: the setter returns early on an equal
        /// value, so PropertyChanged fires only on a real change. Strings compare ordinally, so a
        /// change of case alone still counts as a change.
        /// </summary>
        public string ContractDate
        {
            get => _ContractDate;

            set
            {
                if (string.Equals(_ContractDate, value, StringComparison.Ordinal)) return;

                _ContractDate = value;
                OnPropertyChanged(nameof(ContractDate));
            }
        }

        public string CoverageStatus
        {
            get => _CoverageStatus;

            set
            {
                if (string.Equals(_CoverageStatus, value, StringComparison.Ordinal)) return;

                _CoverageStatus = value;
                OnPropertyChanged(nameof(CoverageStatus));
            }
        }

        public string BenefitAmount
        {
            get => _benefitAmount;

            set
            {
                if (string.Equals(_benefitAmount, value, StringComparison.Ordinal)) return;

                _benefitAmount = value;
                OnPropertyChanged(nameof(BenefitAmount));
            }
        }

        public string CashValue
        {
            get => _cashValue;

            set
            {
                if (string.Equals(_cashValue, value, StringComparison.Ordinal)) return;

                _cashValue = value;
                OnPropertyChanged(nameof(CashValue));
            }
        }

        public bool CashValueVisible
        {
            get => _cashValueVisible;

            set
            {
                if (_cashValueVisible == value) return;

                _cashValueVisible = value;
                OnPropertyChanged(nameof(CashValueVisible));
            }
        }

        /// <summary>
        /// Only SetMakePaymentCard sets this, and only to true when a card exists. Nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool ShowMakePaymentCard
        {
            get => _ShowMakePaymentCard;
            set
            {
                if (_ShowMakePaymentCard == value) return;
                _ShowMakePaymentCard = value;
                OnPropertyChanged(nameof(ShowMakePaymentCard));
            }
        }

        public string PaymentAmountText
        {
            get => _PaymentAmountText;

            set
            {
                if (string.Equals(_PaymentAmountText, value, StringComparison.Ordinal)) return;

                _PaymentAmountText = value;
                OnPropertyChanged(nameof(PaymentAmountText));
            }
        }

        // Payment amount text visibility
        public bool ShowPaymentAmountText
        {
            get => _ShowPaymentAmountText;

            set
            {
                if (_ShowPaymentAmountText == value) return;

                _ShowPaymentAmountText = value;
                OnPropertyChanged(nameof(ShowPaymentAmountText));
            }
        }

        public bool ShowMinimumDueText
        {
            get => _showMinimumDueText;

            set
            {
                if (_showMinimumDueText == value) return;

                _showMinimumDueText = value;
                OnPropertyChanged(nameof(ShowMinimumDueText));
            }
        }       

        // Payment button text
        public string MakePaymentText
        {
            get => _MakePaymentText;

            set
            {
                if (string.Equals(_MakePaymentText, value, StringComparison.Ordinal)) return;

                _MakePaymentText = value;
                OnPropertyChanged(nameof(MakePaymentText));
            }
        }

        // Payment image visible
        public bool ShowMakePaymentImage
        {
            get => _ShowMakePaymentImage;

            set
            {
                if (_ShowMakePaymentImage == value) return;

                _ShowMakePaymentImage = value;
                OnPropertyChanged(nameof(ShowMakePaymentImage));
            }
        }

        // Payment action text visibility
        public bool ShowPaymentActionText
        {
            get => _ShowPaymentActionText;

            set
            {
                if (_ShowPaymentActionText == value) return;

                _ShowPaymentActionText = value;
                OnPropertyChanged(nameof(ShowPaymentActionText));
            }
        }

        // Details action text visibility
        public bool ShowDetailsActionText
        {
            get => _ShowDetailsActionText;

            set
            {
                if (_ShowDetailsActionText == value) return;

                _ShowDetailsActionText = value;
                OnPropertyChanged(nameof(ShowDetailsActionText));
            }
        }   

        public string MinDueAmountText
        {
            get => _MinDueAmountText;

            set
            {
                if (string.Equals(_MinDueAmountText, value, StringComparison.Ordinal)) return;

                _MinDueAmountText = value;
                OnPropertyChanged(nameof(MinDueAmountText));
            }
        }

        public string PolicyNumber
        {
            get => _PolicyNumber;

            set
            {
                if (string.Equals(_PolicyNumber, value, StringComparison.Ordinal)) return;

                _PolicyNumber = value;
                OnPropertyChanged(nameof(PolicyNumber));
            }
        }

        public string PolicyType
        {
            get => _PolicyType;

            set
            {
                if (string.Equals(_PolicyType, value, StringComparison.Ordinal)) return;

                _PolicyType = value;
                OnPropertyChanged(nameof(PolicyType));
            }
        }

        public string EffectiveDateText
        {
            get => _EffectiveDateText;

            set
            {
                if (string.Equals(_EffectiveDateText, value, StringComparison.Ordinal)) return;

                _EffectiveDateText = value;
                OnPropertyChanged(nameof(EffectiveDateText));
            }
        }

        public string ExpirationDateText
        {
            get => _ExpirationDateText;

            set
            {
                if (string.Equals(_ExpirationDateText, value, StringComparison.Ordinal)) return;

                _ExpirationDateText = value;
                OnPropertyChanged(nameof(ExpirationDateText));
            }
        }

        public string PolicyHolderText
        {
            get => _PolicyHolderText;

            set
            {
                if (string.Equals(_PolicyHolderText, value, StringComparison.Ordinal)) return;

                _PolicyHolderText = value;
                OnPropertyChanged(nameof(PolicyHolderText));
            }
        }

        public string AgentNameText
        {
            get => _AgentNameText;

            set
            {
                if (string.Equals(_AgentNameText, value, StringComparison.Ordinal)) return;

                _AgentNameText = value;
                OnPropertyChanged(nameof(AgentNameText));
            }
        }

        public string AgentLocationLinkText
        {
            get => _AgentLocationLinkText;

            set
            {
                if (string.Equals(_AgentLocationLinkText, value, StringComparison.Ordinal)) return;

                _AgentLocationLinkText = value;
                OnPropertyChanged(nameof(AgentLocationLinkText));
            }
        }

        public string PhoneNoLinkText
        {
            get => _PhoneNoLinkText;

            set
            {
                if (string.Equals(_PhoneNoLinkText, value, StringComparison.Ordinal)) return;

                _PhoneNoLinkText = value;
                OnPropertyChanged(nameof(PhoneNoLinkText));
            }
        }

        public string WebsiteUrl
        {
            get => _websiteUrl;

            set
            {
                if (string.Equals(_websiteUrl, value, StringComparison.Ordinal)) return;

                _websiteUrl = value;
                OnPropertyChanged(nameof(WebsiteUrl));
            }
        }

        /// <summary>
        /// Set only in the constructor's detail branch, from IsEligibleToHaveIDCard. Policies
        /// without the detail layout leave it false.
        /// </summary>
        public bool ShouldVisibleProofofInsurance
        {
            get => _ShouldVisibleProofofInsurance;
            set
            {
                if (_ShouldVisibleProofofInsurance == value) return;
                _ShouldVisibleProofofInsurance = value;
                OnPropertyChanged(nameof(ShouldVisibleProofofInsurance));
            }
        }

        // RoadsideEligible
        public bool RoadsideEligible
        {
            get => _roadsideEligible;
            set
            {
                if (_roadsideEligible == value) return;
                _roadsideEligible = value;
                OnPropertyChanged(nameof(RoadsideEligible));
            }
        }

        public bool ShouldEnableMakePayment
        {
            get => _ShouldEnableMakePayment;
            set
            {
                if (_ShouldEnableMakePayment == value) return;
                _ShouldEnableMakePayment = value;
                OnPropertyChanged(nameof(ShouldEnableMakePayment));
            }
        }

        public bool ShouldVisibleAgencyWebsite
        {
            get => _shouldVisibleAgencyWebsite;
            set
            {
                if (_shouldVisibleAgencyWebsite == value) return;
                _shouldVisibleAgencyWebsite = value;
                OnPropertyChanged(nameof(ShouldVisibleAgencyWebsite));
            }
        }

        public bool ShowPolicyDetail
        {
            get => _showPolicyDetail;
            set
            {
                if (_showPolicyDetail == value) return;
                _showPolicyDetail = value;
                OnPropertyChanged(nameof(ShowPolicyDetail));
            }
        }

        public bool ShowLifeDetail
        {
            get => _showLifeDetail;
            set
            {
                if (_showLifeDetail == value) return;
                _showLifeDetail = value;
                OnPropertyChanged(nameof(ShowLifeDetail));
            }
        }

        public bool ShowLifeRiders
        {
            get => _showLifeRiders;
            set
            {
                if (_showLifeRiders == value )return;
                _showLifeRiders = value;
                OnPropertyChanged(nameof(ShowLifeRiders));
            }
        }

        public bool ShowLifeParties
        {
            get => _showLifeParties;
            set
            {
                if (_showLifeParties == value) return;
                _showLifeParties = value;
                OnPropertyChanged(nameof(ShowLifeParties));
            }
        }

        public bool ShowLifeAddresses
        {
            get => _showLifeAddresses;
            set
            {
                if (_showLifeAddresses == value) return;
                _showLifeAddresses = value;
                OnPropertyChanged(nameof(ShowLifeAddresses));
            }
        }

        public string ClaimButtonText
        {
            get => _claimButtonText;
            set
            {
                if (string.Equals(_claimButtonText, value, StringComparison.Ordinal)) return;
                _claimButtonText = value;
                OnPropertyChanged(nameof(ClaimButtonText));
            }
        }

        /// <summary>
        /// List&lt;T&gt; compares by reference, so assigning a different list with the same items
        /// still raises a change. Adding to or removing from the current list raises nothing,
        /// because the setter is not involved.
        /// </summary>
        public List<LifePolicyAddress> LifeAddressList
        {
            get => _lifeAddressList;

            set
            {
                if (Equals(_lifeAddressList, value)) return;

                _lifeAddressList = value;
                OnPropertyChanged(nameof(LifeAddressList));
            }
        }

        public List<LifePolicyAssociatedParty> LifePartiesList
        {
            get => _lifePartiesList;

            set
            {
                if (Equals(_lifePartiesList, value)) return;

                _lifePartiesList = value;
                OnPropertyChanged(nameof(LifePartiesList));
            }
        }

        public List<LifePolicyRider> LifeRidersList
        {
            get => _lifeRidersList;

            set
            {
                if (Equals(_lifeRidersList, value)) return;

                _lifeRidersList = value;
                OnPropertyChanged(nameof(LifeRidersList));
            }
        }

        /// <summary>
        /// SetLifePolicyDetails computes these heights as row count times a fixed row size. Exact
        /// double comparison is enough here because the values are whole-number products.
        /// </summary>
        public double AddressListHeight
        {
            get => _addressListHeight;
            set
            {
                if (_addressListHeight == value) return;
                _addressListHeight = value;
                OnPropertyChanged(nameof(AddressListHeight));
            }
        }

        public double PartiesListHeight
        {
            get => _partiesListHeight;
            set
            {
                if (_partiesListHeight == value) return;
                _partiesListHeight = value;
                OnPropertyChanged(nameof(PartiesListHeight));
            }
        }

        public double RidersListHeight
        {
            get => _ridersListHeight;
            set
            {
                if (_ridersListHeight == value) return;
                _ridersListHeight = value;
                OnPropertyChanged(nameof(RidersListHeight));
            }
        }

        /// <summary>
        /// Kept as its own property so the view and RidersListHeight use the same per-row value.
        /// SetLifePolicyDetails fixes it at 85.
        /// </summary>
        public double RiderRowHeight
        {
            get => _riderRowHeight;
            set
            {
                if (_riderRowHeight == value) return;
                _riderRowHeight = value;
                OnPropertyChanged(nameof(RiderRowHeight));
            }
        }

        public bool ShowRiderParties
        {
            get => _showRiderParties;
            set
            {
                if (_showRiderParties == value) return;
                _showRiderParties = value;
                OnPropertyChanged(nameof(ShowRiderParties));
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// The command setters are private and only PopulateFields assigns them, so these
        /// properties are null until PopulateFields has run.
        /// </summary>
        public ICommand PaymentCardActionClick
        {
            get => _PaymentCardActionClick;

            private set
            {
                if (Equals(_PaymentCardActionClick, value)) return;

                _PaymentCardActionClick = value;
                OnPropertyChanged(nameof(PaymentCardActionClick));
            }
        }

        public ICommand FileClaimClicked
        {
            get => _FileClaimClicked;

            private set
            {
                if (Equals(_FileClaimClicked, value)) return;

                _FileClaimClicked = value;
                OnPropertyChanged(nameof(FileClaimClicked));
            }
        }

        public ICommand DocumentsClicked
        {
            get => _DocumentsClicked;

            private set
            {
                if (Equals(_DocumentsClicked, value)) return;

                _DocumentsClicked = value;
                OnPropertyChanged(nameof(DocumentsClicked));
            }
        }

        public ICommand ProofOfInsuranceClicked
        {
            get => _ProofOfInsuranceClicked;

            private set
            {
                if (Equals(_ProofOfInsuranceClicked, value)) return;

                _ProofOfInsuranceClicked = value;
                OnPropertyChanged(nameof(ProofOfInsuranceClicked));
            }
        }

        public ICommand RoadsideClicked
        {
            get => _RoadsideClicked;

            private set
            {
                if (Equals(_RoadsideClicked, value)) return;

                _RoadsideClicked = value;
                OnPropertyChanged(nameof(RoadsideClicked));
            }
        }

        public ICommand InspectionClicked
        {
            get => _InspectionClicked;

            private set
            {
                if (Equals(_InspectionClicked, value)) return;

                _InspectionClicked = value;
                OnPropertyChanged(nameof(InspectionClicked));
            }
        }
        #endregion

        public bool ShowClaimsDocumentsButtons
        {
            get => _showClaimsDocumentsButtons;
            set
            {
                if (_showClaimsDocumentsButtons == value) return;

                _showClaimsDocumentsButtons = value;
                OnPropertyChanged(nameof(ShowClaimsDocumentsButtons));
            }
        }

        public bool ShowAgentInfo
        {
            get => _showAgentInfo;
            set
            {
                if (_showAgentInfo == value) return;

                _showAgentInfo = value;
                OnPropertyChanged(nameof(ShowAgentInfo));
            }
        }

        /// <summary>
        /// The constructor writes into the existing instance rather than replacing it, so this
        /// setter's change notification does not fire for those header texts.
        /// </summary>
        public ContactCardHeaderPartialViewModel ContactCardHeaderPartialViewModel
        {
            get => _contactCardHeaderPartialViewModel;
            set
            {
                if (Equals(_contactCardHeaderPartialViewModel, value)) return;
                _contactCardHeaderPartialViewModel = value;
                OnPropertyChanged(nameof(ContactCardHeaderPartialViewModel));
            }
        }

        /// <summary>
        /// Set true only in the constructor's branch for policies without the detail layout.
        /// Nothing here turns it back off.
        /// </summary>
        public bool ShowContactCardForCancelled
        {
            get => _showContactCardForCancelled;
            set
            {
                if (_showContactCardForCancelled == value) return;
                _showContactCardForCancelled = value;
                OnPropertyChanged(nameof(ShowContactCardForCancelled));
            }
        }

        public string CustomerSupportHeaderText
        {
            get => _customerSupportHeaderText;

            set
            {
                if (string.Equals(_customerSupportHeaderText, value, StringComparison.Ordinal)) return;

                _customerSupportHeaderText = value;
                OnPropertyChanged(nameof(CustomerSupportHeaderText));
            }
        }

        public string CustomerSupportPhone
        {
            get => _customerSupportPhone;

            set
            {
                if (string.Equals(_customerSupportPhone, value, StringComparison.Ordinal)) return;

                _customerSupportPhone = value;
                OnPropertyChanged(nameof(CustomerSupportPhone));
            }
        }

        public string CustomerSupportHours
        {
            get => _customerSupportHours;

            set
            {
                if (string.Equals(_customerSupportHours, value, StringComparison.Ordinal)) return;

                _customerSupportHours = value;
                OnPropertyChanged(nameof(CustomerSupportHours));
            }
        }

        /// <summary>
        /// Only ProcessDIYInspection writes the DIY properties in this group. OnInspectionClicked
        /// reads IsViewDIYPhotosOnly and IsActiveDIYInspection to choose its path.
        /// </summary>
        public bool ShowDiyInspection
        {
            get => _showDiyInspection;
            set
            {
                if (_showDiyInspection == value)
                {
                    return;
                }

                _showDiyInspection = value;
                OnPropertyChanged(nameof(ShowDiyInspection));
            }
        }

        public bool IsActiveDIYInspection
        {
            get => _isActiveDiyInspection;
            set
            {
                if (_isActiveDiyInspection == value)
                {
                    return;
                }

                _isActiveDiyInspection = value;
                OnPropertyChanged(nameof(IsActiveDIYInspection));
            }
        }

        public bool IsViewDIYPhotosOnly
        {
            get => _isViewDiyPhotosOnly;
            set
            {
                if (_isViewDiyPhotosOnly == value)
                {
                    return;
                }

                _isViewDiyPhotosOnly = value;
                OnPropertyChanged(nameof(IsViewDIYPhotosOnly));
            }
        }

        public string DiyInspectionButtonText
        {
            get => _diyInspectionButtonText;
            set
            {
                if (string.Equals(_diyInspectionButtonText, value, StringComparison.Ordinal))
                    return;
                _diyInspectionButtonText = value;
                OnPropertyChanged(nameof(DiyInspectionButtonText));
            }
        }

        public string DiyInspectionButtonMessage
        {
            get => _diyInspectionButtonMessage;
            set
            {
                if (string.Equals(_diyInspectionButtonMessage, value, StringComparison.Ordinal))
                    return;
                _diyInspectionButtonMessage = value;
                OnPropertyChanged(nameof(DiyInspectionButtonMessage));
            }
        }

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public Command AgentWebsiteClicked =>
            new Command(OpenWebsite);

        /// <summary>
        /// Like AgentWebsiteClicked, this getter builds a new Command on every read.
        /// </summary>
        public Command UrlPhoneNoClicked => new Command(CallPhoneNumber);

        /// <summary>
        /// The view supplies the address as the command parameter. Its ToString text is what
        /// DeviceHelper receives to open the map app.
        /// </summary>
        public Command UrlAgentLocationClicked => new Command(p =>
        {
            DeviceHelper.OpenMapAppForAddress(p.ToString());
        });

        /// <summary>
        /// lifePolicyDetail defaults to null for callers without a life detail. The summary and its
        /// PolicyDetail are read without null checks, so both must be present.
        /// </summary>
        public PolicyDetailViewModel(
            INavigation navigation,
            PolicyAccountSummary policyAccountSummary,
            PolicyDocuments policyDocuments,
            LifePolicyDetail lifePolicyDetail = null
            ) : base(navigation)
        {
            // Every handler below uses this navigation to push pages, modals and popups.
            _navigation = navigation;
            _policyAccountSummary = policyAccountSummary;
            _policyDocuments = policyDocuments;
            _lifePolicyDetail = lifePolicyDetail;
            // Life policies get "How to report a claim" and all others get "Report a claim". A tap
            // on either goes through OnFileClaimClicked.
            ClaimButtonText = _policyAccountSummary.IsLifePolicy ? "How to report a claim" : "Report a claim";
            // Policies whose PolicyDetail allows the detail view get the detail layout and its
            // buttons. All others get a contact card headed by the policy status, plus customer
            // support details.
            if (_policyAccountSummary.PolicyDetail.ShowPolicyDetail)
            {
                ShowClaimsDocumentsButtons = true;
                // Inside this branch PolicyDetail.ShowPolicyDetail is already true, so
                // ShowPolicyDetail reduces to "not life" and ShowLifeDetail reduces to "life".
                // Exactly one of the two is switched on.
                ShowPolicyDetail = !_policyAccountSummary.IsLifePolicy && _policyAccountSummary.PolicyDetail.ShowPolicyDetail;
                ShowLifeDetail = _policyAccountSummary.IsLifePolicy && _policyAccountSummary.PolicyDetail.ShowPolicyDetail;
                ShouldVisibleProofofInsurance = _policyAccountSummary.IsEligibleToHaveIDCard;
            }
            else
            {
                // The header is "Policy " followed by the Status value. For example, a status of
                // Cancelled gives "Policy Cancelled".
                ContactCardHeaderPartialViewModel.ContactCardHeaderText = "Policy " + _policyAccountSummary.Status;
                ContactCardHeaderPartialViewModel.ContactCardDetailText = $"For assistance, please contact your agent or {AppSelectOptions.CompanyName} Customer Support";
                CustomerSupportHeaderText = AppSelectOptions.CompanyName + " Customer Support";
                // The same customer care phone lookup is reused in the alert for an expired
                // inspection.
                CustomerSupportPhone = GetDomainPhone(PhoneType.CustomerCare).Phone;
                CustomerSupportHours = AppSelectOptions.CustomerSupportHours;

                ShowContactCardForCancelled = true;
            }
            // The agent section is shown only when an agency exists. PopulateFields and
            // SetBasePolicyDetails read Agency members through null-conditional access.
            ShowAgentInfo = _policyAccountSummary.Agency != null;
            // Roadside needs both the policy's own flag and the inherited RoadsideVisible switch.
            // If either is false, roadside stays hidden.
            RoadsideEligible = _policyAccountSummary.PolicyDetail.RoadsideEligible && RoadsideVisible;
            // The disclaimer text is copied whenever the app options supply a non-empty one, but
            // it is only shown for life policies.
            if (AppSelectOptions != null && !string.IsNullOrEmpty(AppSelectOptions.LifeDisclaimerText))
            {
                LifeDisclaimer = AppSelectOptions.LifeDisclaimerText;
                ShowLifeDisclaimer = policyAccountSummary.IsLifePolicy;
            }

            // This runs last, so the DIY state reflects the summary exactly as passed in.
            // UpdateDIYDetailFromCache calls it again after a refresh.
            ProcessDIYInspection();
        }

        /// <summary>
        /// Reloads all summaries, keeps the one with the same Number and reruns
        /// ProcessDIYInspection. No other bound field or command is recomputed, although the
        /// handlers will read the new summary. Any exception is reported through HandlePageError
        /// with the general error message, and finally clears IsBusy either way.
        /// </summary>
        public async Task UpdateDIYDetailFromCache()
        {
            IsBusy = true;
            try
            {
                var policies = await AccountProvider.GetPolicyAccountSummary();

                // FirstOrDefault yields null when the policy is no longer in the list.
                // The current summary is kept in that case.
                _policyAccountSummary = policies.FirstOrDefault(x => x.Number == _policyAccountSummary.Number) ?? _policyAccountSummary;

                ProcessDIYInspection();
            }
            catch (Exception ex)
            {
                await HandlePageError(AppMessages.Error_General, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Turns the DIY section on and copies its button text and state, but only when the policy
        /// is eligible and has a summary. Otherwise it hides the section and sets the active and
        /// photos-only flags back to false.
        /// </summary>
        private void ProcessDIYInspection()
        {
            // The DIY button text and message are only written on the eligible path. When the
            // section is hidden they keep whatever values they held before.
            if (_policyAccountSummary.IsDiyInspectionEligiblePolicy && _policyAccountSummary.DiyInspectionSummary != null)
            {
                ShowDiyInspection = true;
                DiyInspectionButtonText = _policyAccountSummary.DiyInspectionSummary.DiyActionButtonText;
                DiyInspectionButtonMessage = _policyAccountSummary.DiyInspectionSummary.DiyActionButtonMessage;
                IsActiveDIYInspection = _policyAccountSummary.DiyInspectionSummary.IsActive;
                IsViewDIYPhotosOnly = _policyAccountSummary.DiyInspectionSummary.IsViewPhotosOnly;
            }
            else
            {
                ShowDiyInspection = false;
                IsActiveDIYInspection = false;
                IsViewDIYPhotosOnly = false;
            }
        }

        /// <summary>
        /// Must be called after construction, before the page is used. It fills the payment card
        /// first, then the headline fields, then the life fields, then the website link and
        /// commands. Calling it again builds new Command objects, which never equal the old ones,
        /// so each command property raises a change notification again.
        /// </summary>
        public void PopulateFields()
        {
            IsBusy = false;
            // The title is uppercased with the current culture's casing rules.
            PageDefaultTitle = "Policy details".ToUpper();
            SetMakePaymentCard();
            SetBasePolicyDetails();
            SetLifePolicyDetails();

            // The null-conditional access makes a missing agency count as having no website.
            // WebsiteUrl is assigned only when the URL has non-whitespace text; otherwise it keeps
            // its earlier value.
            ShouldVisibleAgencyWebsite = !string.IsNullOrWhiteSpace(_policyAccountSummary.Agency?.WebsiteUrl);
            if (ShouldVisibleAgencyWebsite)
            {
                WebsiteUrl = _policyAccountSummary.Agency.WebsiteUrl;
            }

            // The payment, claim, document and ID card buttons run through the inherited
            // BlockingTaskWrapper. The roadside and inspection commands await their handlers
            // directly, and OnInspectionClicked manages IsBusy itself.
            PaymentCardActionClick = new Command(async () => { await BlockingTaskWrapper(OnPaymentCardActionClick()); });
            FileClaimClicked = new Command(async () => { await BlockingTaskWrapper(OnFileClaimClicked()); });
            DocumentsClicked = new Command(async () => { await BlockingTaskWrapper(OnDocumentsClicked()); });
            ProofOfInsuranceClicked = new Command(async () => { await BlockingTaskWrapper(OnProofOfInsuranceClicked()); });
            // Payment is enabled only when a card exists and its MakeAPaymentVisible flag is set.
            // OnPaymentCardActionClick reads this flag at tap time to choose between the
            // no-payment popup and the billing page, so setting it after the commands is enough.
            ShouldEnableMakePayment = _policyAccountSummary.PolicyDetail.MakeAPaymentCard != null && _policyAccountSummary.PolicyDetail.MakeAPaymentCard.MakeAPaymentVisible;
            // Passes the policy number and the "Policy Details" label to the inherited roadside
            // handler.
            RoadsideClicked = new Command(async () => await OnRoadsideClicked(_policyAccountSummary.Number, "Policy Details"));
            InspectionClicked = new Command(async () => await OnInspectionClicked());
        }

        /// <summary>
        /// Checks photos-only before active. A photos-only inspection opens the gallery, an active
        /// one opens the landing page, and when both flags are false an expired-inspection alert
        /// with the customer care phone is shown. Errors go to HandlePageError, and IsBusy is reset
        /// in finally.
        /// </summary>
        private async Task OnInspectionClicked()
        {
            IsBusy = true;
            try
            {
                // The analytics label comes from the same flag that picks the branch. For example,
                // photos-only gives "DIY Inspection View Photos for Completed Inspection."
                var buttonType = IsViewDIYPhotosOnly ? "View Photos for Completed Inspection." : "work on submission.";
                TrackEvent($"DIY Inspection {buttonType}", _policyAccountSummary.Number);

                if (IsViewDIYPhotosOnly)
                {
                    var detail = await AccountProvider.GetInspection(_policyAccountSummary.Number);
                    var types = await AccountProvider.GetPhotoTypesAndCatgories();
                    // Both data calls finish before the gallery is pushed, so a failure in either
                    // one stops navigation and ends in the catch block.
                    await _navigation.PushAsync(new InspectionPhotoGalleryPage(detail, types, new PhotoRequirements(types.PhotoTypes, detail.PhotoList, false)));
                }
                else if (IsActiveDIYInspection)
                {
                    var detail = await AccountProvider.GetInspection(_policyAccountSummary.Number);
                    // HasUserStarted is nullable, and null and false both count as not started. In
                    // that case the start call is sent using the InspectionId from the cached DIY
                    // summary, not from the fetched detail.
                    if (!detail.HasUserStarted.HasValue || !detail.HasUserStarted.Value)
                    {
                        await AccountProvider.InspectionStarted(_policyAccountSummary.DiyInspectionSummary.InspectionId, _policyAccountSummary.Number);
                    }
                    var types = await AccountProvider.GetPhotoTypesAndCatgories();

                    // The detail passed on here was fetched before the start call, so its
                    // HasUserStarted still holds the earlier value.
                    await _navigation.PushAsync(new InspectionLandingPage(detail, types));
                }
                else
                {
                    // Reached when neither flag is set. That includes the case where
                    // ProcessDIYInspection cleared both because the policy is not eligible.
                    await this.DisplayAlertAsync("DIY Inspection", $"Your inspection has expired. Need help? Contact us at {GetDomainPhone(PhoneType.CustomerCare).Phone}", "OK");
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

        private void SetLifePolicyDetails()
        {
            // Runs only for a life policy that came with a detail. Otherwise every life field
            // keeps its prior value, which is the default on the first call.
            if (_lifePolicyDetail != null && _policyAccountSummary.IsLifePolicy)
            {
                ContractDate = _lifePolicyDetail.ContractDate;
                CoverageStatus = _lifePolicyDetail.CoverageStatus;
                // Follows the constructor's rule but assigns the flag directly, so here it can
                // also switch the buttons off when the detail view is not allowed.
                ShowClaimsDocumentsButtons = _policyAccountSummary.PolicyDetail.ShowPolicyDetail;
                BenefitAmount = _lifePolicyDetail.PolicyBenefitAmount;
                CashValue = _lifePolicyDetail.CashValueAsOf;
                CashValueVisible = _lifePolicyDetail.CashValueVisible;

                ShowLifeAddresses = _lifePolicyDetail.Addresses != null && _lifePolicyDetail.Addresses.Any();
                // Rider visibility comes from HasRiders, not from the list, unlike addresses and
                // parties.
                ShowLifeRiders = _lifePolicyDetail.HasRiders;
                ShowLifeParties = _lifePolicyDetail.Parties != null && _lifePolicyDetail.Parties.Any();

                //Addresses
                LifeAddressList = _lifePolicyDetail.Addresses;
                // Each address row counts as 60, and an empty or null list still reserves one row.
                // For example, 3 addresses give 180 and none gives 60.
                AddressListHeight = LifeAddressList != null && LifeAddressList.Any() ? LifeAddressList.Count * 60 : 60;

                //Parties
                LifePartiesList = _lifePolicyDetail.Parties;
                // Parties use 20 per row with a one-row minimum. For example, 4 parties give 80
                // and none gives 20.
                PartiesListHeight = LifePartiesList != null && LifePartiesList.Any() ? LifePartiesList.Count * 20 : 20;

                //Riders
                LifeRidersList = _lifePolicyDetail.Riders;
                // RiderRowHeight must be set before RidersListHeight, because the next line reads
                // it. For example, 2 riders give 2 × 85 = 170 and none gives 85.
                RiderRowHeight = 85;
                RidersListHeight = LifeRidersList != null && LifeRidersList.Any() ? LifeRidersList.Count * RiderRowHeight : RiderRowHeight;
                // Switched on for every life policy that reaches this point, whatever the rider
                // list holds.
                ShowRiderParties = true;
            }
        }

        /// <summary>
        /// Copies the headline fields. The agent fields stay empty when the summary has no
        /// agency.
        /// </summary>
        private void SetBasePolicyDetails()
        {
            PolicyNumber = _policyAccountSummary.Number;
            PolicyType = _policyAccountSummary.Name;
            EffectiveDateText = _policyAccountSummary.PolicyDetail.EffectiveDate;
            ExpirationDateText = _policyAccountSummary.PolicyDetail.ExpirationDate;
            PolicyHolderText = _policyAccountSummary.PolicyDetail.Policyholder;
            AgentNameText = _policyAccountSummary.Agency?.Name;
            // When Agency is null, string concatenation treats the two nulls as empty, so this
            // text becomes a single space, not null. The name and phone lines do become null.
            AgentLocationLinkText = _policyAccountSummary.Agency?.AddressLine1 + " " + _policyAccountSummary.Agency?.AddressLine2;
            PhoneNoLinkText = _policyAccountSummary.Agency?.PhoneNumber;
        }

        /// <summary>
        /// The card is shown only when PolicyDetail has one. With no card, the payment flags and
        /// texts keep their current values, which are false and null on the first run. Life
        /// policies get a fixed layout with just the image and action text; other policies copy
        /// amount, timing and visibility flags from the card.
        /// </summary>
        private void SetMakePaymentCard()
        {
            if (_policyAccountSummary.PolicyDetail.MakeAPaymentCard != null)
            {
                var cardDetails = _policyAccountSummary.PolicyDetail.MakeAPaymentCard;
                ShowMakePaymentCard = true;

                if (_policyAccountSummary.IsLifePolicy)
                {
                    // Chained assignment: both flags become true, and the next line sets the other
                    // three to false in one statement.
                    ShowMakePaymentImage = ShowPaymentActionText = true;
                    ShowDetailsActionText = ShowPaymentAmountText = ShowMinimumDueText = false;
                    MakePaymentText = "How to make a payment";
                }
                else
                {
                    MakePaymentText = "Make a payment";
                    PaymentAmountText = cardDetails.Amount;
                    ShowPaymentAmountText = cardDetails.AmountVisible;
                    // For non-life policies the image visibility comes from the card's
                    // UnknownAmountVisible flag.
                    ShowMakePaymentImage = cardDetails.UnknownAmountVisible;
                    MinDueAmountText = cardDetails.PaymentTiming;
                    ShowPaymentActionText = cardDetails.MakeAPaymentVisible;
                    ShowDetailsActionText = cardDetails.ViewBillingDetailsVisible;
                    // The minimum-due line is always shown for non-life cards, even when
                    // PaymentTiming is empty.
                    ShowMinimumDueText = true;
                }
            }
        }

        #region Onclick handlers

        /// <summary>
        /// When payment is not enabled, it builds the no-payment popup from the summary, colour and
        /// app options, pushes it and returns. The popup's event is wired to the EFT continuation
        /// only when the popup shows its header web link; otherwise nothing here listens to it.
        /// </summary>
        private async Task OnPaymentCardActionClick()
        {
            if (!ShouldEnableMakePayment)
            {
                CustomPopupPageViewModel popupVM = PopupHelper.GetNoPaymentPopupViewModel(_policyAccountSummary, HexColor, AppSelectOptions);
                CustomPopupPage noPaymentPopupPage = new CustomPopupPage(popupVM);
                if (popupVM.ShowHeaderStackWebLink)
                {
                    noPaymentPopupPage.OnNewEventTriggered += async (sender, commandString) => await PopupCompleted_ContinueEFT(sender, commandString, _policyAccountSummary);
                }
                await _navigation.PushPopupAsync(noPaymentPopupPage);
                return;
            }

            // The billing summary is looked up by the card's MakeAPaymentReferenceNumber, which
            // can differ from this policy's Number. FirstOrDefault gives null when no summary
            // matches, and that value goes to BillingDetailPage unchanged.
            var accountSummary = (await AccountProvider.GetPolicyAccountSummary()).FirstOrDefault(x => x.Number == _policyAccountSummary.PolicyDetail.MakeAPaymentCard.MakeAPaymentReferenceNumber);
            await _navigation.PushAsync(new BillingDetailPage(accountSummary, true));
        }

        /// <summary>
        /// Only a policy that allows both online reporting and glass claims gets the glass prompt.
        /// Every other case shows the eligibility popup. IsBusy is cleared before each popup so the
        /// indicator is off while the user reads it, and finally clears it again after any error.
        /// </summary>
        private async Task OnFileClaimClicked()
        {
            IsBusy = true;
            try
            {
                TrackEvent("File Claim Clicked", _policyAccountSummary.Number);
                //Claim should be filed online
                if (_policyAccountSummary.AllowReportClaim)
                {
                    ////The policy chosen has glass.
                    if (_policyAccountSummary.AllowGlassClaim)
                    {
                        IsBusy = false;
                        /*Display the max Glass coverage prompt.  
                         *  ~if yes -> load glass web page, 
                         *  ~if no -> load Online claims URL webpage
                        */
                        await BuildAndDisplayPopupThenReportClaimWorkFlowCompletion(_policyAccountSummary);
                    }
                    else
                    {
                        IsBusy = false;
                        await BuildAndDisplayPopupForNonClaimEligible();
                    }
                }
                else
                {
                    IsBusy = false;
                    await BuildAndDisplayPopupForNonClaimEligible();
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

        /// <summary>
        /// Chooses one popup by precedence: life policies first, then policies that allow online
        /// reporting, then the rest. Reached from OnFileClaimClicked and from a glass answer other
        /// than "Yes". On that glass path AllowReportClaim was true when the prompt opened, so a
        /// non-life policy gets the online-eligible popup.
        /// </summary>
        private async Task BuildAndDisplayPopupForNonClaimEligible()
        {
            CustomPopupPageViewModel popupVM;
            if (_policyAccountSummary.IsLifePolicy)
                popupVM = PopupHelper.GetLifeClaimEligiblePopup(_policyAccountSummary, AppSelectOptions);
            else if (_policyAccountSummary.AllowReportClaim)
                popupVM = PopupHelper.GetOnlineClaimEligiblePopup(_policyAccountSummary, IsBrameren, AppSelectOptions, HexColor);
            else
                popupVM = PopupHelper.GetNonOnlineClaimEligiblePopup(_policyAccountSummary, AppSelectOptions);

            CustomPopupPage customPopupPage = new CustomPopupPage(popupVM);
            await _navigation.PushPopupAsync(customPopupPage);
        }

        /// <summary>
        /// Shows the glass prompt and links its answer to PopupCompleted_ContinueReportClaim. The
        /// lambda captures the chosen policy, so the answer is handled with that summary even
        /// though it arrives later through the event.
        /// </summary>
        private async Task BuildAndDisplayPopupThenReportClaimWorkFlowCompletion(PolicyAccountSummary policyChosen)
        {
            CustomPopupPage customPopupPage = new CustomPopupPage(PopupHelper.GetGlassClaimPopup());
            customPopupPage.OnNewEventTriggered += (sender, commandString) => PopupCompleted_ContinueReportClaim(sender, commandString, policyChosen);
            await _navigation.PushPopupAsync(customPopupPage);
        }

        /// <summary>
        /// This is async void because it is an event handler. It runs after OnFileClaimClicked has
        /// returned, so that method's try block does not cover it. Only the exact string "Yes"
        /// opens the glass claim URL; any other answer, including null, falls back to the
        /// eligibility popup.
        /// </summary>
        private async void PopupCompleted_ContinueReportClaim(object sender, string commandString, PolicyAccountSummary policyChosen)
        {
            if (commandString == "Yes")
            {
                TrackEvent("Submit Claim Page Clicked", _policyAccountSummary.Number);
                Device.OpenUri(new Uri(GetDomainUrl(UrlType.GlassClaim).Url)); //open url in safari/chrome for authentication purposes
            }
            else
            {
                IsBusy = false;
                await BuildAndDisplayPopupForNonClaimEligible();
            }
        }

        private async Task OnDocumentsClicked()
        {
            // The documents page opens only when the document holder exists and has at least one
            // doc. Otherwise a toast tells the user there are none.
            if (_policyDocuments != null && _policyDocuments.Docs.Any())
            {
                await _navigation.PushAsync(new PolicyDocumentsPage(_policyDocuments.Docs, DocumentListType.PolicyDocuments));
            }
            else
            {
                ShowToast("No documents available for this policy.", 3000);
            }
        }

        /// <summary>
        /// Fetches the ID card for this policy on every tap and opens it modally. The card is
        /// wrapped in a one-item list because InsuranceCardPage takes a list. A null result shows
        /// the NoIdCardFound message instead, and errors go to HandlePageError.
        /// </summary>
        private async Task OnProofOfInsuranceClicked()
        {
            IsBusy = true;
            try
            {
                TrackEvent("ID card Clicked", _policyAccountSummary.Number);
                _idCardData = await AccountProvider.GetIdCardData(_policyAccountSummary.Number);
                if (_idCardData != null)
                {
                    await _navigation.PushModalAsync(new InsuranceCardPage(new List<IdCardData> { _idCardData }, _policyAccountSummary));
                }
                else
                {
                    HandlePageMessage(AppMessages.NoIdCardFound, "Message");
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
        #endregion
    }
}
