/*
 * Fills the bindable properties of a billing detail screen from one PolicyAccountSummary given to
 * the constructor, and a constructor flag switches the same screen into a make-payment mode. The
 * constructor stores the summary, runs BuildBillingList once to copy billing, notes, EFT and
 * contact-card values into properties, then wires SubmitCommand and applies payment texts when the
 * flag is set. BuildBillingList takes one of two paths: billing and EFT fields when the summary's
 * BillingDetail exists and asks to be shown, or a contact card with support and agent details
 * otherwise. The async handlers fetch a billing schedule, start an EFT edit, open a payment copy
 * of this screen, or start a payment through AccountProvider. Each handler sets IsBusy while it
 * works and resets it in a finally block; the EFT edit and payment paths first refuse to run when
 * IsReadOnly is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.Views;
using Xamarin.Forms;


namespace TorleLin.ViewModels
{
    public class BillingDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Set only in the constructor; it drives ShowMakePayment and decides whether
        /// SetPaymentText replaces the default title and texts.
        /// </summary>
        private bool _isMakingPayment;

        /// <summary>
        /// Source of every value BuildBillingList copies, and also used by the EFT edit, pay-now
        /// and payment handlers, so it must be set before BuildBillingList runs.
        /// </summary>
        private PolicyAccountSummary _policyAccountSummary;

        /// <summary>
        /// Written by BuildBillingList's EFT branch; when both edit and signup are allowed it ends
        /// as Signup, because that check runs second.
        /// </summary>
        private TorleLin.Models.EftType _eftType;

        private string _name;

        private string _number;

        private bool _showStatus;

        private string _status;

        private string _minimumDue;

        private string _dueDate;

        private string _paidToDate;

        private string _totalDue;

        private string _summaryDetail;

        private string _billingMethodDetails;

        private string _billingMethodHeading;

        private string _summaryHeading;

        private string _businessOwners;

        private string _accountNumber;

        private ImageSource _productIcon;

        private List<BillingAccountPolicy> _billingAccountPolicies;

        /// <summary>
        /// Starts null and is built by appending, so a second build on the same instance would add
        /// to the earlier text rather than replace it.
        /// </summary>
        private string _notes;

        private bool _isVisibleBillingDetails;

        private bool _isVisibleNote;

        private bool _isVisibleBillingDetailsLife;

        private bool _allowViewSchedule;

        /// <summary>
        /// Set true only on the path where no billing detail is shown, the path that also fills the
        /// contact card and support fields.
        /// </summary>
        private bool _showContactCardForCancelled;

        private string _customerSupportHeaderText;

        private string _customerSupportPhone;

        private string _customerSupportHours;

        /// <summary>
        /// Backing field for ShowAgentInfo.
        /// </summary>
        private bool _showAgenInfo;

        private bool _showBillingAccountPolicies;

        /// <summary>
        /// Backing field for AgentNameText; the field names differ from the property names, while
        /// the notifications use the property names that bindings listen for.
        /// </summary>
        private string _customerSupportAgenNameText;

        private string _customerSupportAddressLinkText;

        private string _customerSupportPhoneNoLinkText;

        private bool _shouldVisibleAgencyWebsite;

        /// <summary>
        /// Created with the instance so BuildBillingList can set its header and detail texts
        /// without a null check.
        /// </summary>
        private TorleLin.ViewModels.Partial.ContactCardHeaderPartialViewModel contactCardHeaderPartialViewModel = new TorleLin.ViewModels.Partial.ContactCardHeaderPartialViewModel();

        public TorleLin.ViewModels.Partial.ContactCardHeaderPartialViewModel ContactCardHeaderPartialViewModel
        {
            get
            {
                return contactCardHeaderPartialViewModel;
            }

            set
            {
                // Object.Equals falls back to reference equality unless the type overrides Equals;
                // an equal value returns early so no redundant change notification is raised.
                if (Object.Equals(contactCardHeaderPartialViewModel, value))
                {
                    return;
                }

                contactCardHeaderPartialViewModel = value;
                OnPropertyChanged("ContactCardHeaderPartialViewModel");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // Ordinal comparison matches exact characters, so a value differing only in case
                // still updates and notifies; null compared with null counts as equal and is
                // skipped.
                if (String.Equals(_name, value, StringComparison.Ordinal))
                {
                    return;
                }

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Number
        {
            get
            {
                return _number;
            }

            set
            {
                if (String.Equals(_number, value, StringComparison.Ordinal))
                {
                    return;
                }

                _number = value;
                OnPropertyChanged("Number");
            }
        }

        public bool ShowStatus
        {
            get
            {
                return _showStatus;
            }

            set
            {
                if (_showStatus == value)
                {
                    return;
                }

                _showStatus = value;
                OnPropertyChanged("ShowStatus");
            }
        }

        public string Status
        {
            get
            {
                return _status;
            }

            set
            {
                if (String.Equals(_status, value, StringComparison.Ordinal))
                {
                    return;
                }

                _status = value;
                OnPropertyChanged("Status");
            }
        }

        public string MinimumDue
        {
            get
            {
                return _minimumDue;
            }

            set
            {
                if (String.Equals(_minimumDue, value, StringComparison.Ordinal))
                {
                    return;
                }

                _minimumDue = value;
                OnPropertyChanged("MinimumDue");
            }
        }

        public string DueDate
        {
            get
            {
                return _dueDate;
            }

            set
            {
                if (String.Equals(_dueDate, value, StringComparison.Ordinal))
                {
                    return;
                }

                _dueDate = value;
                OnPropertyChanged("DueDate");
            }
        }

        public string PaidToDate
        {
            get
            {
                return _paidToDate;
            }

            set
            {
                if (String.Equals(_paidToDate, value, StringComparison.Ordinal))
                {
                    return;
                }

                _paidToDate = value;
                OnPropertyChanged("PaidToDate");
            }
        }

        public string TotalDue
        {
            get
            {
                return _totalDue;
            }

            set
            {
                if (String.Equals(_totalDue, value, StringComparison.Ordinal))
                {
                    return;
                }

                _totalDue = value;
                OnPropertyChanged("TotalDue");
            }
        }

        public string SummaryDetail
        {
            get
            {
                return _summaryDetail;
            }

            set
            {
                if (String.Equals(_summaryDetail, value, StringComparison.Ordinal))
                {
                    return;
                }

                _summaryDetail = value;
                OnPropertyChanged("SummaryDetail");
            }
        }

        public string BillingMethodDetails
        {
            get
            {
                return _billingMethodDetails;
            }

            set
            {
                if (String.Equals(_billingMethodDetails, value, StringComparison.Ordinal))
                {
                    return;
                }

                _billingMethodDetails = value;
                OnPropertyChanged("BillingMethodDetails");
            }
        }

        public string BillingMethodHeading
        {
            get
            {
                return _billingMethodHeading;
            }

            set
            {
                if (String.Equals(_billingMethodHeading, value, StringComparison.Ordinal))
                {
                    return;
                }

                _billingMethodHeading = value;
                OnPropertyChanged("BillingMethodHeading");
            }
        }

        public string SummaryHeading
        {
            get
            {
                return _summaryHeading;
            }

            set
            {
                if (String.Equals(_summaryHeading, value, StringComparison.Ordinal))
                {
                    return;
                }

                _summaryHeading = value;
                OnPropertyChanged("SummaryHeading");
            }
        }

        public string BusinessOwners
        {
            get
            {
                return _businessOwners;
            }

            set
            {
                if (String.Equals(_businessOwners, value, StringComparison.Ordinal))
                {
                    return;
                }

                _businessOwners = value;
                OnPropertyChanged("BusinessOwners");
            }
        }

        public string AccountNumber
        {
            get
            {
                return _accountNumber;
            }

            set
            {
                if (String.Equals(_accountNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                _accountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }

        public ImageSource ProductIcon
        {
            get
            {
                return _productIcon;
            }

            set
            {
                if (Object.Equals(_productIcon, value))
                {
                    return;
                }

                _productIcon = value;
                OnPropertyChanged("ProductIcon");
            }
        }

        public List<BillingAccountPolicy> BillingAccountPolicies
        {
            get
            {
                return _billingAccountPolicies;
            }

            set
            {
                // List<T> does not override Equals, so this is a reference check: changing the
                // same list in place and assigning it again raises no notification.
                if (Object.Equals(_billingAccountPolicies, value))
                {
                    return;
                }

                _billingAccountPolicies = value;
                OnPropertyChanged("BillingAccountPolicies");
            }
        }

        public string Notes
        {
            get
            {
                return _notes;
            }

            set
            {
                if (String.Equals(_notes, value, StringComparison.Ordinal))
                {
                    return;
                }

                _notes = value;
                OnPropertyChanged("Notes");
            }
        }

        public bool IsVisibleBillingDetails
        {
            get
            {
                return _isVisibleBillingDetails;
            }

            set
            {
                if (_isVisibleBillingDetails == value)
                {
                    return;
                }

                _isVisibleBillingDetails = value;
                OnPropertyChanged("IsVisibleBillingDetails");
            }
        }

        public bool IsVisibleNote
        {
            get
            {
                return _isVisibleNote;
            }

            set
            {
                if (_isVisibleNote == value)
                {
                    return;
                }

                _isVisibleNote = value;
                OnPropertyChanged("IsVisibleNote");
            }
        }

        public bool IsVisibleBillingDetailsLife
        {
            get
            {
                return _isVisibleBillingDetailsLife;
            }

            set
            {
                if (_isVisibleBillingDetailsLife == value)
                {
                    return;
                }

                _isVisibleBillingDetailsLife = value;
                OnPropertyChanged("IsVisibleBillingDetailsLife");
            }
        }

        public bool AllowViewSchedule
        {
            get
            {
                return _allowViewSchedule;
            }

            set
            {
                if (_allowViewSchedule == value)
                {
                    return;
                }

                _allowViewSchedule = value;
                OnPropertyChanged("AllowViewSchedule");
            }
        }

        public bool ShowContactCardForCancelled
        {
            get
            {
                return _showContactCardForCancelled;
            }

            set
            {
                if (_showContactCardForCancelled == value)
                {
                    return;
                }

                _showContactCardForCancelled = value;
                OnPropertyChanged("ShowContactCardForCancelled");
            }
        }

        public string CustomerSupportHeaderText
        {
            get
            {
                return _customerSupportHeaderText;
            }

            set
            {
                if (String.Equals(_customerSupportHeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customerSupportHeaderText = value;
                OnPropertyChanged("CustomerSupportHeaderText");
            }
        }

        public string CustomerSupportPhone
        {
            get
            {
                return _customerSupportPhone;
            }

            set
            {
                if (String.Equals(_customerSupportPhone, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customerSupportPhone = value;
                OnPropertyChanged("CustomerSupportPhone");
            }
        }

        public string CustomerSupportHours
        {
            get
            {
                return _customerSupportHours;
            }

            set
            {
                if (String.Equals(_customerSupportHours, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customerSupportHours = value;
                OnPropertyChanged("CustomerSupportHours");
            }
        }

        /// <summary>
        /// Backed by _showAgenInfo; BuildBillingList sets it from whether the summary has an
        /// Agency.
        /// </summary>
        public bool ShowAgentInfo
        {
            get
            {
                return _showAgenInfo;
            }

            set
            {
                if (_showAgenInfo == value)
                {
                    return;
                }

                _showAgenInfo = value;
                OnPropertyChanged("ShowAgentInfo");
            }
        }

        public bool ShowBillingAccountPolicies
        {
            get
            {
                return _showBillingAccountPolicies;
            }

            set
            {
                if (_showBillingAccountPolicies == value)
                {
                    return;
                }

                _showBillingAccountPolicies = value;
                OnPropertyChanged("ShowBillingAccountPolicies");
            }
        }

        /// <summary>
        /// Reads and writes _customerSupportAgenNameText.
        /// </summary>
        public string AgentNameText
        {
            get
            {
                return _customerSupportAgenNameText;
            }

            set
            {
                if (String.Equals(_customerSupportAgenNameText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customerSupportAgenNameText = value;
                OnPropertyChanged("AgentNameText");
            }
        }

        /// <summary>
        /// Holds both agency address lines joined with a space, as set by BuildBillingList.
        /// </summary>
        public string AgentLocationLinkText
        {
            get
            {
                return _customerSupportAddressLinkText;
            }

            set
            {
                if (String.Equals(_customerSupportAddressLinkText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customerSupportAddressLinkText = value;
                OnPropertyChanged("AgentLocationLinkText");
            }
        }

        public string PhoneNoLinkText
        {
            get
            {
                return _customerSupportPhoneNoLinkText;
            }

            set
            {
                if (String.Equals(_customerSupportPhoneNoLinkText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _customerSupportPhoneNoLinkText = value;
                OnPropertyChanged("PhoneNoLinkText");
            }
        }

        public bool ShouldVisibleAgencyWebsite
        {
            get
            {
                return _shouldVisibleAgencyWebsite;
            }

            set
            {
                if (_shouldVisibleAgencyWebsite == value)
                {
                    return;
                }

                _shouldVisibleAgencyWebsite = value;
                OnPropertyChanged("ShouldVisibleAgencyWebsite");
            }
        }

        /// <summary>
        /// Get-only and assigned in the constructor; executing it runs MakePayment.
        /// </summary>
        public Command SubmitCommand { get; }

        private bool _showMakePayment;
        public bool ShowMakePayment
        {
            get
            {
                return _showMakePayment;
            }

            set
            {
                if (_showMakePayment == value)
                {
                    return;
                }

                _showMakePayment = value;
                OnPropertyChanged("ShowMakePayment");
            }
        }

        private string _paymentHeaderText;
        public string PaymentHeaderText
        {
            get
            {
                return _paymentHeaderText;
            }

            set
            {
                if (String.Equals(_paymentHeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _paymentHeaderText = value;
                OnPropertyChanged("PaymentHeaderText");
            }
        }

        private string _paymentBodyText;
        public string PaymentBodyText
        {
            get
            {
                return _paymentBodyText;
            }

            set
            {
                if (String.Equals(_paymentBodyText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _paymentBodyText = value;
                OnPropertyChanged("PaymentBodyText");
            }
        }

        private string _importantNoteHeaderText;
        public string ImportantNoteHeaderText
        {
            get
            {
                return _importantNoteHeaderText;
            }

            set
            {
                if (String.Equals(_importantNoteHeaderText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _importantNoteHeaderText = value;
                OnPropertyChanged("ImportantNoteHeaderText");
            }
        }

        private string _importantNoteBodyText;
        public string ImportantNoteBodyText
        {
            get
            {
                return _importantNoteBodyText;
            }

            set
            {
                if (String.Equals(_importantNoteBodyText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _importantNoteBodyText = value;
                OnPropertyChanged("ImportantNoteBodyText");
            }
        }

        private bool _showEFTSection;
        public bool ShowEFTSection
        {
            get
            {
                return _showEFTSection;
            }

            set
            {
                if (_showEFTSection == value)
                {
                    return;
                }

                _showEFTSection = value;
                OnPropertyChanged("ShowEFTSection");
            }
        }

        private string _eftLabelText;
        public string EftLabelText
        {
            get
            {
                return _eftLabelText;
            }

            set
            {
                if (String.Equals(_eftLabelText, value, StringComparison.Ordinal))
                {
                    return;
                }

                _eftLabelText = value;
                OnPropertyChanged("EftLabelText");
            }
        }

        private bool _showEftPayNowLink;
        public bool ShowEftPayNowLink
        {
            get
            {
                return _showEftPayNowLink;
            }

            set
            {
                if (_showEftPayNowLink == value)
                {
                    return;
                }

                _showEftPayNowLink = value;
                OnPropertyChanged("ShowEftPayNowLink");
            }
        }

        /// <summary>
        /// The order matters: the summary must be stored before BuildBillingList reads it, and the
        /// default title must be set before SetPaymentText may overwrite it.
        /// </summary>
        public BillingDetailViewModel(INavigation navigation, PolicyAccountSummary policyAccountSummary, bool isMakingPayment) : base(navigation)
        {
            _policyAccountSummary = policyAccountSummary;
            _isMakingPayment = isMakingPayment;
            // ToUpper makes the title "BILLING DETAILS".
            PageDefaultTitle = "Billing details".ToUpper();
            IsBusy = false;
            BuildBillingList();
            // Command takes a plain Action here, so the async lambda runs fire-and-forget;
            // MakePayment catches its own exceptions, so none escape to the caller.
            SubmitCommand = new Command(async () =>
            {
                await MakePayment();
            });
            ShowMakePayment = _isMakingPayment;
            // Runs after BuildBillingList, so in payment mode the billing fields are still filled
            // and only the title and payment texts are added on top.
            if (_isMakingPayment)
            {
                SetPaymentText();
            }
        }

        /// <summary>
        /// Replaces the title and fills the fixed payment header, accepted-methods, and cut-off
        /// note texts; the constructor calls it only when the payment flag is set.
        /// </summary>
        private void SetPaymentText()
        {
            PageDefaultTitle = "Make a payment".ToUpper();
            PaymentHeaderText = "Payments handled by Speedpay, an ACI Worldwide company";
            PaymentBodyText = "Accepted payment methods: Electronic check, ATM debit card, Credit or check card";
            ImportantNoteHeaderText = "Important note:";
            ImportantNoteBodyText = "Your payment will be applied to your policy or account if made before 6:00 PM ET, or 4 PM ET on Saturday.\u200B Payments made after 6:00 PM ET Monday through Friday, or 4PM ET Saturday, will be applied the next business day.\u200B";
        }

        /// <summary>
        /// Uses two separate checks on BillingDetail: the first fills status and amounts whenever
        /// it exists, and the second picks between the billing-detail view and the contact-card
        /// view.
        /// </summary>
        private void BuildBillingList()
        {
            try
            {
                ProductIcon = GetProductImageName(_policyAccountSummary.ProductIcon);
                Name = _policyAccountSummary.Name;
                Number = _policyAccountSummary.Number;

                // Without a BillingDetail, status, amounts and the life-policy flag keep their
                // defaults (null or false).
                if (_policyAccountSummary.BillingDetail != null)
                {
                    Status = _policyAccountSummary.BillingDetail.StatusDetail;
                    ShowStatus = _policyAccountSummary.BillingDetail.HasStatusDetailWarning;
                    MinimumDue = _policyAccountSummary.BillingDetail.MinimumDue;
                    DueDate = _policyAccountSummary.BillingDetail.DueDate;
                    TotalDue = _policyAccountSummary.BillingDetail.Balance;

                    // Only ever set to true: if MinimumDue, TotalDue and DueDate are all null it
                    // keeps its default false. Empty strings count as present, because only null
                    // is tested.
                    if (MinimumDue != null || TotalDue != null || DueDate != null)
                    {
                        IsVisibleBillingDetails = true;
                    }

                    IsVisibleBillingDetailsLife = _policyAccountSummary.IsLifePolicy;
                }

                // The else branch below covers both a missing BillingDetail and one whose
                // ShowBillingDetail is false.
                if (_policyAccountSummary.BillingDetail != null && _policyAccountSummary.BillingDetail.ShowBillingDetail)
                {
                    PaidToDate = _policyAccountSummary.BillingDetail.PaidToDate;
                    SummaryDetail = _policyAccountSummary.BillingDetail.SummaryDetail;
                    BillingMethodDetails = _policyAccountSummary.BillingDetail.BillingMethodDetail;
                    BillingMethodHeading = _policyAccountSummary.BillingDetail.BillingMethodHeading;
                    SummaryHeading = _policyAccountSummary.BillingDetail.SummaryHeading;
                    AllowViewSchedule = _policyAccountSummary.BillingDetail.AllowViewSchedule;

                    // Only null is tested, so an empty list still sets ShowBillingAccountPolicies
                    // to true.
                    if (_policyAccountSummary.BillingDetail.AccountPolicies != null)
                    {
                        ShowBillingAccountPolicies = true;

                        BillingAccountPolicies = _policyAccountSummary.BillingDetail.AccountPolicies;
                    }

                    // Each note is followed by two newlines; for example, notes "A" and "B" give
                    // "A\n\nB\n\n". The first += starts from null, which concatenation treats as
                    // empty.
                    if (_policyAccountSummary.BillingDetail.Notes != null)
                    {
                        foreach (string note in _policyAccountSummary.BillingDetail.Notes)
                        {
                            // Every pass goes through the Notes setter, so one change notification
                            // is raised per note.
                            Notes += note + "\n\n";
                        }

                        IsVisibleNote = true;
                    }
                    else
                    {
                        IsVisibleNote = false;
                    }

                    // The EFT section is shown when editing, signing up, or both are allowed.
                    ShowEFTSection = _policyAccountSummary.BillingDetail.AllowEftEdit || _policyAccountSummary.BillingDetail.AllowEftSignup;
                    if (ShowEFTSection)
                    {
                        if (_policyAccountSummary.BillingDetail.AllowEftEdit)
                        {
                            EftLabelText = "Update payment information";
                            _eftType = EftType.Modify;
                        }
                        // Checked after the edit case, so when both are allowed the signup label
                        // and type win. The pay-now link appears only on this signup path, and
                        // only when AllowPayment is also true.
                        if (_policyAccountSummary.BillingDetail.AllowEftSignup)
                        {
                            EftLabelText = "Sign up for Easy Pay (EFT)";
                            _eftType = EftType.Signup;

                            if (_policyAccountSummary.BillingDetail.AllowPayment)
                            {
                                ShowEftPayNowLink = true;
                            }
                        }
                    }
                }
                else
                {
                    // Without a BillingDetail the label falls back to "Policy ".
                    var label = _policyAccountSummary.BillingDetail != null && _policyAccountSummary.BillingDetail.IsAccount ? "Account " : "Policy ";

                    // The null-conditional yields a null StatusDetail when BillingDetail is
                    // missing; string concatenation treats it as empty, so the header reads just
                    // "Policy ".
                    ContactCardHeaderPartialViewModel.ContactCardHeaderText = label + _policyAccountSummary.BillingDetail?.StatusDetail;
                    ContactCardHeaderPartialViewModel.ContactCardDetailText = string.Format("For assistance, please contact your agent or {0} Customer Support", AppSelectOptions.CompanyName);

                    CustomerSupportHeaderText = string.Format("{0} Customer Support", AppSelectOptions.CompanyName);
                    // Indexes .Phone directly on the result of GetDomainPhone; any exception
                    // thrown here lands in the catch below.
                    CustomerSupportPhone = GetDomainPhone(PhoneType.CustomerCare).Phone;
                    CustomerSupportHours = AppSelectOptions.CustomerSupportHours;

                    ShowContactCardForCancelled = true;

                    // The agent fields are filled only when the summary carries an Agency;
                    // otherwise they keep their defaults.
                    ShowAgentInfo = _policyAccountSummary.Agency != null;
                    if (ShowAgentInfo && _policyAccountSummary.Agency != null)
                    {
                        AgentNameText = _policyAccountSummary.Agency.Name;
                        // A null AddressLine2 leaves a trailing space; for example, "A" and null
                        // give "A ".
                        AgentLocationLinkText = _policyAccountSummary.Agency.AddressLine1 + " " + _policyAccountSummary.Agency.AddressLine2;
                        PhoneNoLinkText = _policyAccountSummary.Agency.PhoneNumber;
                        ShouldVisibleAgencyWebsite = false;                        
                    }
                }
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
        }

        /// <summary>
        /// The expression body builds a new Command on every read. The parameter must be non-null
        /// because ToString is called on it; parentheses, hyphens and spaces are stripped, so
        /// "(800) 555-0100" becomes "8005550100", while other characters such as dots or a plus
        /// sign stay.
        /// </summary>
        public Command UrlPhoneNoClicked => new Command((p) =>
        {
            string phoneNumber = $"{p.ToString().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "")}";
            CallPhoneNumber(phoneNumber);
        });

        /// <summary>
        /// Also builds a new Command on every read and hands its parameter to ShowDirections.
        /// </summary>
        public Command UrlAgentLocationClicked => new Command(ShowDirections);

        /// <summary>
        /// Loads the billing schedule for the given policy number and opens BillingSchedulePage
        /// only when it has at least one item; a null or empty Items list shows the no-records
        /// message instead. A null schedule throws on the Items check, and that exception is caught
        /// below.
        /// </summary>
        public async Task ItemSelected(string policyNumber)
        {
            IsBusy = true;
            try
            {
                var billingSchedule = await AccountProvider.GetBillingSchedule(policyNumber);

                if (billingSchedule.Items != null && billingSchedule.Items.Count > 0)
                {
                    await _navigation.PushAsync(new BillingSchedulePage(billingSchedule));
                }
                else
                {
                    HandlePageMessage(TorleLin.UI.AppMessages.NoFilteredRecordsFound, "Message");
                }
            }
            catch (Exception e)
            {
                HandlePageError(e);
            }
            finally
            {
                // Runs on every path, so the busy indicator never stays on after an error or a
                // navigation.
                IsBusy = false;
            }
        }

        public async Task UpdatePaymentItemSelected()
        {
            // The read-only check runs before IsBusy is set, so declining here never flips the
            // busy state.
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;

            try
            {
                // The whole summary is passed on, not just its number.
                await HandleEftEditClicked(_policyAccountSummary);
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

        /// <summary>
        /// Opens another BillingDetailPage for the same summary with the payment flag set to true.
        /// </summary>
        public async Task PayNowItemSelected()
        {
            IsBusy = true;

            try
            {
                await _navigation.PushAsync(new BillingDetailPage(_policyAccountSummary, true));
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



        #region Make Payment 

        /// <summary>
        /// Runs from SubmitCommand. It records a tracking event, asks AccountProvider whether
        /// payment is allowed for this summary's number, and either opens MakePaymentPage or shows
        /// the ineligible message.
        /// </summary>
        async Task MakePayment()
        {
            // Returns before the try block, so IsBusy is never touched on the read-only path.
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            try
            {
                // The event is tracked before the provider call, so it is recorded even when the
                // call later fails or payment is refused.
                TrackEvent("Make Payment Clicked", _policyAccountSummary.Number);

                IsBusy = true;

                PaymentStartResult paymentStartResult = await AccountProvider.GetPaymentSubmissionDetails(_policyAccountSummary.Number);

                // A null result and a result with PaymentAllowed false both lead to the same
                // ineligible message.
                if (paymentStartResult != null && paymentStartResult.PaymentAllowed)
                {
                    // Uses the displayed MinimumDue and TotalDue strings; a null value
                    // interpolates as empty, giving for example "Min Due:  Total Due: ".
                    string paymentNote = $"Min Due: {MinimumDue} Total Due: {TotalDue}";

                    // The URL is the plain join PaymentUrl + "/?" + VendorPostData, so "P" and "D"
                    // give "P/?D". A string that is not a valid absolute URI makes the Uri
                    // constructor throw, and the catch below handles it.
                    var paymentSubmissionUri = new Uri(paymentStartResult.PaymentUrl + "/?" + paymentStartResult.VendorPostData);

                    await _navigation.PushAsync(new MakePaymentPage(paymentSubmissionUri, paymentNote));
                }
                else
                {
                    HandlePageError(TorleLin.UI.AppMessages.IneligibleForPayment, null);
                }
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
            finally
            {
                // Resets the busy state after success, refusal, or error alike.
                IsBusy = false;
            }
        }
        #endregion 
    }
}
