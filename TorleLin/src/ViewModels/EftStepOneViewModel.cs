/*
 * Runs the first page of an EFT setup flow for one policy account, either enrolling (Signup) or
 * changing an existing setup (Modify). The constructor stores the policy summary, the EFT type and
 * the setup info from the server, fills the account type and withdrawal day option lists, and
 * wires four commands. The page then calls PopulateFields to copy values into bound properties and
 * pick the preselected options. Continue checks the entered routing and account numbers locally,
 * writes them into the shared setup info object, submits it through AccountProvider, and pushes
 * step two or step three depending on the step the server names and the EFT type.
 * SelectedWithdrawalDayChanged is a separate public hook that shows a warning when the chosen day
 * is close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views;
using TorleLin.Contracts.MyAccount;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Signup and Modify share this view model. _eftType decides the step label, how strict
    /// validation is, and which next page Continue may open.
    /// </summary>
    public class EftStepOneViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed at construction and read by SetAccountView, PopulateFields, both validators and
        /// Continue.
        /// </summary>
        private EftType _eftType;
        /// <summary>
        /// Supplies the header icon, name and number. Its number is also sent with event tracking
        /// and removal, and the summary is passed on to the removal and next-step pages.
        /// </summary>
        private PolicyAccountSummary _policyAccountSummary;
        /// <summary>
        /// Accepts exactly nine digits: a two-digit prefix in 00–12, 21–32, 61–72 or 80, followed
        /// by seven more digits. For example 123456789 passes (prefix 12), while 131234567 fails
        /// because 13 is in none of the ranges. Eight- or ten-digit strings fail because of the
        /// anchors.
        /// </summary>
        const string RoutingRegex = @"^((0[0-9])|(1[0-2])|(2[1-9])|(3[0-2])|(6[1-9])|(7[0-2])|80)([0-9]{7})$";
        /// <summary>
        /// One to seventeen digits and nothing else, so "0" passes but an empty string, a space or
        /// an eighteen-digit number fails.
        /// </summary>
        const string AccountRegex = @"^[0-9]{1,17}$";

        private string _stepNameText;
        /// <summary>
        /// Like every bound property here, the setter returns early on an equal value so bindings
        /// are not told of a no-op change. string.Equals compares by content, so assigning the same
        /// text twice raises PropertyChanged once.
        /// </summary>
        public string StepNameText
        {
            get
            {
                return _stepNameText;
            }

            set
            {
                if (string.Equals(_stepNameText, value))
                {
                    return;
                }

                _stepNameText = value;

                OnPropertyChanged("StepNameText");
            }
        }

        private string _name;

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (string.Equals(_name, value))
                {
                    return;
                }

                _name = value;

                OnPropertyChanged("Name");
            }
        }

        private string _number;

        public string Number
        {
            get
            {
                return _number;
            }

            set
            {
                if (string.Equals(_number, value))
                {
                    return;
                }

                _number = value;

                OnPropertyChanged("Number");
            }
        }

        private string _productIcon;

        public string ProductIcon
        {
            get
            {
                return _productIcon;
            }

            set
            {
                if (string.Equals(_productIcon, value))
                {
                    return;
                }

                _productIcon = value;

                OnPropertyChanged("ProductIcon");
            }
        }

        private string _routingNumber;

        /// <summary>
        /// Holds the user's entry. In Modify an empty value means keep the current routing number,
        /// which is shown through RoutingNumberPlaceholder instead.
        /// </summary>
        public string RoutingNumber
        {
            get
            {
                return _routingNumber;
            }

            set
            {
                if (string.Equals(_routingNumber, value))
                {
                    return;
                }

                _routingNumber = value;

                OnPropertyChanged("RoutingNumber");
            }
        }

        private string _routingNumberPlaceholder;

        /// <summary>
        /// Set only in Modify, to the current routing number, so the entry shows it as a hint
        /// rather than as a value.
        /// </summary>
        public string RoutingNumberPlaceholder
        {
            get
            {
                return _routingNumberPlaceholder;
            }

            set
            {
                if (string.Equals(_routingNumberPlaceholder, value))
                {
                    return;
                }

                _routingNumberPlaceholder = value;

                OnPropertyChanged("RoutingNumberPlaceholder");
            }
        }

        /// <summary>
        /// Must equal RoutingNumber before the regex is applied; see IsRoutingNumberValid.
        /// </summary>
        private string _verifyRoutingNumber;

        public string VerifyRoutingNumber
        {
            get
            {
                return _verifyRoutingNumber;
            }

            set
            {
                if (string.Equals(_verifyRoutingNumber, value))
                {
                    return;
                }

                _verifyRoutingNumber = value;

                OnPropertyChanged("VerifyRoutingNumber");
            }
        }

        private string _accountNumber;

        /// <summary>
        /// Same keep-current rule as RoutingNumber, checked by IsAccountNumberValid against
        /// AccountRegex.
        /// </summary>
        public string AccountNumber
        {
            get
            {
                return _accountNumber;
            }

            set
            {
                if (string.Equals(_accountNumber, value))
                {
                    return;
                }

                _accountNumber = value;

                OnPropertyChanged("AccountNumber");
            }
        }

        private string _accountNumberPlaceholder;

        /// <summary>
        /// Set only in Modify, to the current account number, as a hint.
        /// </summary>
        public string AccountNumberPlaceholder
        {
            get
            {
                return _accountNumberPlaceholder;
            }

            set
            {
                if (string.Equals(_accountNumberPlaceholder, value))
                {
                    return;
                }

                _accountNumberPlaceholder = value;

                OnPropertyChanged("AccountNumberPlaceholder");
            }
        }

        private string _verifyAccountNumber;

        public string VerifyAccountNumber
        {
            get
            {
                return _verifyAccountNumber;
            }

            set
            {
                if (string.Equals(_verifyAccountNumber, value))
                {
                    return;
                }

                _verifyAccountNumber = value;

                OnPropertyChanged("VerifyAccountNumber");
            }
        }

        private bool _showAccountPolicies;

        /// <summary>
        /// True only when the server marks the policy list visible and the list has at least one
        /// entry.
        /// </summary>
        public bool ShowAccountPolicies
        {
            get
            {
                return _showAccountPolicies;
            }

            set
            {
                if (this._showAccountPolicies == value)
                {
                    return;
                }

                this._showAccountPolicies = value;

                OnPropertyChanged("ShowAccountPolicies");
            }
        }

        private bool _showBillingMethod;

        /// <summary>
        /// Set true only in Modify by PopulateFields; nothing here sets it back to false.
        /// </summary>
        public bool ShowBillingMethod
        {
            get
            {
                return _showBillingMethod;
            }

            set
            {
                if (this._showBillingMethod == value)
                {
                    return;
                }

                this._showBillingMethod = value;

                OnPropertyChanged("ShowBillingMethod");
            }
        }

        private List<BillingAccountPolicy> _billingAccountPolicies;

        /// <summary>
        /// Equality here is by list reference. Assigning a new list with the same items still
        /// raises PropertyChanged, while changing the current list's contents raises nothing.
        /// </summary>
        public List<BillingAccountPolicy> BillingAccountPolicies
        {
            get
            {
                return _billingAccountPolicies;
            }

            set
            {
                if (object.Equals(_billingAccountPolicies, value))
                {
                    return;
                }

                _billingAccountPolicies = value;

                OnPropertyChanged("BillingAccountPolicies");
            }
        }

        private bool _showRemoveEft;

        /// <summary>
        /// Copied directly from AllowRemoveEft by PopulateFields.
        /// </summary>
        public bool ShowRemoveEft
        {
            get
            {
                return _showRemoveEft;
            }

            set
            {
                if (this._showRemoveEft == value)
                {
                    return;
                }

                this._showRemoveEft = value;

                OnPropertyChanged("ShowRemoveEft");
            }
        }

        private Command _removeEftCommand;

        public Command RemoveEftCommand
        {
            get
            {
                return _removeEftCommand;
            }

            set
            {
                if (object.Equals(_removeEftCommand, value))
                {
                    return;
                }

                _removeEftCommand = value;

                OnPropertyChanged("RemoveEftCommand");
            }
        }

        private Command _cancelCommand;

        public Command CancelCommand
        {
            get
            {
                return _cancelCommand;
            }

            set
            {
                if (object.Equals(_cancelCommand, value))
                {
                    return;
                }

                _cancelCommand = value;

                OnPropertyChanged("CancelCommand");
            }
        }

        private Command _continueCommand;

        public Command ContinueCommand
        {
            get
            {
                return _continueCommand;
            }

            set
            {
                if (object.Equals(_continueCommand, value))
                {
                    return;
                }

                _continueCommand = value;

                OnPropertyChanged("ContinueCommand");
            }
        }

        private Command _helpCommand;

        public Command HelpCommand
        {
            get
            {
                return _helpCommand;
            }
            set
            {
                if (object.Equals(_helpCommand, value))
                {
                    return;
                }

                _helpCommand = value;

                OnPropertyChanged("HelpCommand");
            }
        }

        /// <summary>
        /// The account info is shared with the next pages: Continue writes the user's entries into
        /// this same instance and passes it on. The verify and authorize fields only hold the last
        /// next-step response before navigating.
        /// </summary>
        private EftSetupAccountInfo _eftSetupAccountInfo;
        private EftSetupVerifyInfo _eftSetupVerifyInfo;
        private EftSetupAuthorizeInfo _eftSetupAuthorizeInfo;
        /// <summary>
        /// Guards ShowHelp so repeated taps do not push a second popup before the first push call
        /// returns.
        /// </summary>
        private bool _userTappedHelp;

        private ObservableCollection<SelectOption> _accountTypes;
        /// <summary>
        /// Filled once in the constructor from AccountTypesOptions. PopulateFields picks the
        /// initial selection from it.
        /// </summary>
        public ObservableCollection<SelectOption> AccountTypes
        {
            get => _accountTypes;
            set
            {
                if (Equals(_accountTypes, value)) return;
                _accountTypes = value;
                OnPropertyChanged("AccountTypes");
            }
        }

        private SelectOption _selectedAccountType;
        /// <summary>
        /// Null means nothing is selected, which GetValidationResults reports before anything is
        /// submitted.
        /// </summary>
        public SelectOption SelectedAccountType
        {
            get => _selectedAccountType;
            set
            {
                if (Equals(_selectedAccountType, value)) return;
                _selectedAccountType = value;
                OnPropertyChanged("SelectedAccountType");
            }
        }

        private ObservableCollection<SelectOption> _withdrawlDays;
        /// <summary>
        /// OnPropertyChanged raises this same spelling, so bindings must use it.
        /// </summary>
        public ObservableCollection<SelectOption> WithdrawlDays
        {
            get => _withdrawlDays;
            set
            {
                if (Equals(_withdrawlDays, value)) return;
                _withdrawlDays = value;
                OnPropertyChanged("WithdrawlDays");
            }
        }

        private SelectOption _selectedWithdrawalDay;
        /// <summary>
        /// Setting this does not recalculate the warning; that happens only when
        /// SelectedWithdrawalDayChanged is called.
        /// </summary>
        public SelectOption SelectedWithdrawalDay
        {
            get => _selectedWithdrawalDay;
            set
            {
                if (Equals(_selectedWithdrawalDay, value)) return;
                _selectedWithdrawalDay = value;
                OnPropertyChanged("SelectedWithdrawalDay");
            }
        }

        private bool _withdrawalDayEnabled;
        /// <summary>
        /// Copied from AllowWithdrawalDayEdit by PopulateFields.
        /// </summary>
        public bool WithdrawalDayEnabled
        {
            get => _withdrawalDayEnabled;
            set
            {
                if (_withdrawalDayEnabled == value) return;
                _withdrawalDayEnabled = value;
                OnPropertyChanged("WithdrawalDayEnabled");
            }
        }

        private string _withdrawalDayNote;
        public string WithdrawalDayNote
        {
            get => _withdrawalDayNote;
            set
            {
                if (string.Equals(_withdrawalDayNote, value)) return;
                _withdrawalDayNote = value;
                OnPropertyChanged("WithdrawalDayNote");
            }
        }
        private string _messages;
        /// <summary>
        /// Holds all server messages joined into one string, one per line.
        /// </summary>
        public string Messages
        {
            get => _messages;
            set
            {
                if (string.Equals(_messages, value)) return;
                _messages = value;
                OnPropertyChanged("Messages");
            }
        }

        private string _submitButtonText;
        /// <summary>
        /// SetAccountView gives this the same text for both EFT types.
        /// </summary>
        public string SubmitButtonText
        {
            get
            {
                return _submitButtonText;
            }
            set
            {
                if (string.Equals(_submitButtonText, value))
                {
                    return;
                }

                _submitButtonText = value;

                OnPropertyChanged("SubmitButtonText");
            }
        }

        private bool _showWithdrawalDayWarning;
        /// <summary>
        /// Reset to false by PopulateFields and updated by SelectedWithdrawalDayChanged.
        /// </summary>
        public bool ShowWithdrawalDayWarning
        {
            get => _showWithdrawalDayWarning;
            set
            {
                if (_showWithdrawalDayWarning == value) return;
                _showWithdrawalDayWarning = value;
                OnPropertyChanged("ShowWithdrawalDayWarning");
            }
        }

        private string _withdrawalDayWarningText;
        public string WithdrawalDayWarningText
        {
            get => _withdrawalDayWarningText;
            set
            {
                if (string.Equals(_withdrawalDayWarningText, value)) return;
                _withdrawalDayWarningText = value;
                OnPropertyChanged("WithdrawalDayWarningText");
            }
        }

        /// <summary>
        /// The collections are filled here, before PopulateFields runs, because PopulateFields
        /// reads them to pick selections. _eftType is assigned before SetAccountView, which reads
        /// it.
        /// </summary>
        public EftStepOneViewModel(INavigation navigation, PolicyAccountSummary policyAccountSummary, EftType eftType, EftSetupAccountInfo eftSetupAccountInfo) : base(navigation)
        {
            _eftType = eftType;
            _policyAccountSummary = policyAccountSummary;
            _eftSetupAccountInfo = eftSetupAccountInfo;
            SetPageTitle(_eftType);
            SetAccountView();
            // Starts idle; the remove and continue handlers set IsBusy around their own server
            // calls.
            IsBusy = false;
            RemoveEftCommand = new Command(async () => await RemoveEft());
            CancelCommand = new Command(async () => await Cancel());
            ContinueCommand = new Command(async () => await Continue());
            HelpCommand = new Command(async () => await ShowHelp());

            // When a list is empty, its collection stays null. PopulateFields then leaves the
            // matching selection null.
            if (_eftSetupAccountInfo.AccountTypesOptions.Any())
            {
                AccountTypes = new ObservableCollection<SelectOption>(_eftSetupAccountInfo.AccountTypesOptions);
            }

            if (_eftSetupAccountInfo.WithdrawalDayOptions.Any())
            {
                WithdrawlDays = new ObservableCollection<SelectOption>(_eftSetupAccountInfo.WithdrawalDayOptions);
            }
        }


        /// <summary>
        /// Shows a help popup built from PopupHelper's check image content.
        /// </summary>
        private async Task ShowHelp()
        {
            // A tap that arrives while the flag is set is ignored.
            if (_userTappedHelp)
            {
                return;
            }

            try
            {
                // Set before the push, so a second tap during the await hits the early return.
                _userTappedHelp = true;
                var helpPopup = new CustomPopupPage(PopupHelper.GetCheckImagePopup());
                await _navigation.PushPopupAsync(helpPopup, true);
                // Cleared only after the awaited push returns, which lets a later tap show the
                // popup again.
                _userTappedHelp = false;
            }
            catch (Exception ex)
            {
                HandlePageError(ex);
            }
        }

        /// <summary>
        /// Only Signup gets the two-step label. Every other EftType, Modify included, gets the
        /// three-step label, and both get the same button text.
        /// </summary>
        private void SetAccountView()
        {
            switch (_eftType)
            {
                case EftType.Signup:
                    StepNameText = "Step 1 of 2: Enroll";
                    SubmitButtonText = "Continue";
                    break;
                default:
                    StepNameText = "Step 1 of 3: Modify";
                    SubmitButtonText = "Continue";
                    break;
            }
        }

        /// <summary>
        /// Public and separate from the constructor, so the page decides when it runs. It relies on
        /// AccountTypes and WithdrawlDays already being set by the constructor.
        /// </summary>
        public void PopulateFields()
        {
            // The header fields come from the policy summary and are set even when the setup info
            // is null.
            ProductIcon = GetProductImageName(_policyAccountSummary.ProductIcon);
            Name = _policyAccountSummary.Name;
            Number = _policyAccountSummary.Number;


            // Everything below depends on the server's setup info. When it is null, only the
            // header is filled.
            if (_eftSetupAccountInfo != null)
            {
                if (_eftType == EftType.Modify)
                {
                    // The current numbers go into placeholders, not values, so the entries stay
                    // empty and the validators treat empty as keep current.
                    AccountNumberPlaceholder = _eftSetupAccountInfo.CurrentAccountNumber;
                    RoutingNumberPlaceholder = _eftSetupAccountInfo.CurrentRoutingNumber;
                    ShowBillingMethod = true;
                }

                // Needs both the flag and a non-empty list. When false, BillingAccountPolicies
                // keeps whatever it held before.
                ShowAccountPolicies = _eftSetupAccountInfo.AccountPoliciesVisible && _eftSetupAccountInfo.AccountPolicies.Any();
                if (ShowAccountPolicies)
                {
                    BillingAccountPolicies = _eftSetupAccountInfo.AccountPolicies;
                }

                ShowRemoveEft = _eftSetupAccountInfo.AllowRemoveEft;
                // Takes the first option marked Selected. With none marked, or with a null
                // collection, the selection is null and Continue will ask the user to choose.
                SelectedAccountType = AccountTypes?.FirstOrDefault(x => x.Selected);
                SelectedWithdrawalDay = WithdrawlDays?.FirstOrDefault(x => x.Selected);
                WithdrawalDayNote = _eftSetupAccountInfo.WithdrawalDayChangeNote;
                WithdrawalDayEnabled = _eftSetupAccountInfo.AllowWithdrawalDayEdit;
                // For example, messages "A" and "B" become "A\nB".
                Messages = string.Join("\n", _eftSetupAccountInfo.Messages);
                // Hides any warning left over, since the selection just loaded has not been
                // checked by SelectedWithdrawalDayChanged.
                ShowWithdrawalDayWarning = false;
            }
        }

        /// <summary>
        /// Starts removal on the server for this policy account and opens the removal page with
        /// whatever the server returned. The finally block clears IsBusy whether navigation
        /// succeeded or HandlePageError ran.
        /// </summary>
        private async Task RemoveEft()
        {
            IsBusy = true;

            try
            {
                TrackEvent("Remove EFT Clicked", _policyAccountSummary.Number);
                var result = await AccountProvider.RemovEftStart(_policyAccountSummary.Number);
                await _navigation.PushAsync(new EftRemovalPage(_policyAccountSummary, result));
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
        /// Validates locally first, so only clean input reaches the server. After submission the
        /// next page depends on both the server's step and _eftType: Verify opens step two only in
        /// Modify, and Authorize opens step three only in Signup. Any other combination falls
        /// through to the error alerts.
        /// </summary>
        private async Task Continue()
        {
            IsBusy = true;

            try
            {
                TrackEvent("Modify EFT Continue Clicked", _policyAccountSummary.Number);
                String errMessage = GetValidationResults();
                if (string.IsNullOrEmpty(errMessage))
                {
                    // Each field gets a fresh EntryField, which drops whatever value or validation
                    // result the previous object carried. Value stays unset when the entry is
                    // empty, which in Modify means keep the current number.
                    _eftSetupAccountInfo.WithDrawalDaySelected = new EntryField();
                    // SelectedWithdrawalDay and SelectedAccountType are non-null here because
                    // GetValidationResults already rejected null or empty selections.
                    if (!String.IsNullOrEmpty(SelectedWithdrawalDay.Value))
                        _eftSetupAccountInfo.WithDrawalDaySelected.Value = SelectedWithdrawalDay.Value;

                    _eftSetupAccountInfo.AccountNumber = new EntryField();
                    if (!String.IsNullOrEmpty(AccountNumber))
                        _eftSetupAccountInfo.AccountNumber.Value = AccountNumber;

                    _eftSetupAccountInfo.VerifyAccountNumber = new EntryField();
                    if (!String.IsNullOrEmpty(VerifyAccountNumber))
                        _eftSetupAccountInfo.VerifyAccountNumber.Value = VerifyAccountNumber;

                    _eftSetupAccountInfo.RoutingNumber = new EntryField();
                    if (!String.IsNullOrEmpty(RoutingNumber))
                        _eftSetupAccountInfo.RoutingNumber.Value = RoutingNumber;

                    _eftSetupAccountInfo.VerifyRoutingNumber = new EntryField();
                    if (!String.IsNullOrEmpty(VerifyRoutingNumber))
                        _eftSetupAccountInfo.VerifyRoutingNumber.Value = VerifyRoutingNumber;

                    _eftSetupAccountInfo.AccountTypeSelected = new EntryField();
                    if (!String.IsNullOrEmpty(SelectedAccountType.Value))
                        _eftSetupAccountInfo.AccountTypeSelected.Value = SelectedAccountType.Value;
                    

                    // The submitted object is what later pages receive. result is used only to
                    // choose the branch and to build error text.
                    EftSetupAccountInfo result = await AccountProvider.SubmitEftAccountSetup(_eftSetupAccountInfo);

                    if (result.GotoEftSetupSteps == EftSetupSteps.Verify && _eftType == EftType.Modify)
                    {
                        // The next request is keyed by SetupID and PolicyAccountNumber from the
                        // submitted info, not from result. The returned verify info replaces this
                        // request object and goes to step two.
                        _eftSetupVerifyInfo = new EftSetupVerifyInfo() { SetupID = _eftSetupAccountInfo.SetupID, PolicyAccountNumber = _eftSetupAccountInfo.PolicyAccountNumber };
                        _eftSetupVerifyInfo = await AccountProvider.SetupVerifyAccountSubmit(_eftSetupVerifyInfo);
                        await _navigation.PushAsync(new EftStepTwoPage(_policyAccountSummary, _eftType, _eftSetupAccountInfo, _eftSetupVerifyInfo));
                    }
                    else if (result.GotoEftSetupSteps == EftSetupSteps.Authorize && _eftType == EftType.Signup)
                    {
                        // Same pattern for Signup: start authorization and hand its response to
                        // step three.
                        _eftSetupAuthorizeInfo = new EftSetupAuthorizeInfo() { SetupID = _eftSetupAccountInfo.SetupID, PolicyAccountNumber = _eftSetupAccountInfo.PolicyAccountNumber };
                        _eftSetupAuthorizeInfo = await AccountProvider.SetupAuthorizeAccountStart(_eftSetupAuthorizeInfo);
                        await _navigation.PushAsync(new EftStepThreePage(_policyAccountSummary, _eftType, _eftSetupAccountInfo, _eftSetupAuthorizeInfo));
                    }
                    else if (!string.IsNullOrEmpty(result.FormValidationMessage))
                    {
                        await DisplayAlertAsync("Error", result.FormValidationMessage, "Ok");
                    }
                    else
                    {
                        // Otherwise the alert text is built from the field results.
                        await DisplayAlertAsync("Update Failed", GetReturnedValidationError(result), "Ok");
                    }
                }
                else
                {
                    // Local validation failed, so nothing was sent to the server.
                    await DisplayAlertAsync("Error", errMessage, "Ok");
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

        /// <summary>
        /// Returns a generic apology with phone numbers when every field passed the server's
        /// checks, and otherwise joins each field's own message. For example, a routing error "Bad
        /// routing." and an account type error "Pick one." give "Bad routing. Pick one. " with a
        /// trailing space.
        /// </summary>
        private string GetReturnedValidationError(EftSetupAccountInfo result)
        {
            string message = string.Empty;

            if (AllIsValid(result))
            {
                message = "We're sorry, but we are unable to process your request.";

                // The contact text and phone numbers depend on whether this is a life policy. For
                // other policies they depend on a flag inherited from the base view model; all
                // phones come from GetDomainPhone.
                if (result.IsLifePolicy)
                {
                    message += " Contact Brameren Life Billing Department at " + GetDomainPhone(PhoneType.LifeBilling).Phone + ", " + GetDomainPhone(PhoneType.LifePolicyInfo).Phone + ", or try again later.";
                }
                else
                {
                    if (IsBrameren)
                    {
                        message += " Please try again or contact Brameren technical support for assistance at " + GetDomainPhone(PhoneType.TechSupport).Phone;
                    }
                    else
                    {
                        message += " Please try again or contact Brightwater technical support for assistance at " + GetDomainPhone(PhoneType.TechSupport).Phone;
                    }
                }

                return message;
            }

            // These four fields contribute text in this fixed order, each followed by a space.
            if (!string.IsNullOrEmpty(result.RoutingNumber.ValidationErrorMessage))
            {
                message += result.RoutingNumber.ValidationErrorMessage + " ";
            }

            if (!string.IsNullOrEmpty(result.AccountNumber.ValidationErrorMessage))
            {
                message += result.AccountNumber.ValidationErrorMessage + " ";
            }

            if (!string.IsNullOrEmpty(result.WithDrawalDaySelected.ValidationErrorMessage))
            {
                message += result.WithDrawalDaySelected.ValidationErrorMessage + " ";
            }

            if (!string.IsNullOrEmpty(result.AccountTypeSelected.ValidationErrorMessage))
            {
                message += result.AccountTypeSelected.ValidationErrorMessage + " ";
            }

            return message;
        }

        /// <summary>
        /// True only when all six entry fields, the two verify fields included, report IsValid.
        /// </summary>
        private bool AllIsValid(EftSetupAccountInfo result)
        {
            return result.RoutingNumber.IsValid && result.AccountNumber.IsValid && result.WithDrawalDaySelected.IsValid && result.AccountTypeSelected.IsValid && result.VerifyRoutingNumber.IsValid && result.VerifyAccountNumber.IsValid;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so the user sees one message
        /// at a time: routing, then account, then account type, then withdrawal day.
        /// </summary>
        private string GetValidationResults()
        {
            if (!IsRoutingNumberValid())
            {
                return "Please enter a valid routing number that is 9 digits and does not start with a 5. The routing numbers must match.";
            }

            if (!IsAccountNumberValid())
            {
                return "Please enter a valid account number that does not exceed 17 digits. The account numbers must match.";
            }

            // A null SelectedAccountType or SelectedWithdrawalDay counts as nothing selected.
            if (string.IsNullOrEmpty(SelectedAccountType?.Value))
            {
                return "Please select an account type.";
            }

            if (string.IsNullOrEmpty(SelectedWithdrawalDay?.Value))
            {
                return "Please select a withdrawal day.";
            }

            return string.Empty;
        }

        /// <summary>
        /// In Modify an empty RoutingNumber means keep the current number and passes at once. In
        /// Signup both the entry and its confirmation are required. For example, in Modify
        /// "123456789" confirmed as "123456789" reaches the regex and passes.
        /// </summary>
        private bool IsRoutingNumberValid()
        {
            if (string.IsNullOrEmpty(RoutingNumber) && _eftType != EftType.Signup)
            {
                return true;
            }
            else
            {
                if (_eftType == EftType.Signup)
                {
                    if (string.IsNullOrEmpty(RoutingNumber) || string.IsNullOrEmpty(VerifyRoutingNumber))
                    {
                        return false;
                    }
                }
            }
            
            // Re-entering the current number without confirming it is accepted without the regex.
            // In Signup this cannot apply, because the confirmation was already required above.
            if (RoutingNumber == _eftSetupAccountInfo.CurrentRoutingNumber && string.IsNullOrEmpty(VerifyRoutingNumber))
            {
                return true;
            }
            // Compared before matching, so a mismatch fails even when both are well formed, e.g.
            // "123456789" against "123456780". This also rejects a filled entry with an empty
            // confirmation.
            if (RoutingNumber != VerifyRoutingNumber)
            {
                return false;
            }

            // Both strings are equal and non-empty here, so either match alone decides the result.
            Match routingMatch = Regex.Match(RoutingNumber, RoutingRegex);
            Match verifyMatch = Regex.Match(VerifyRoutingNumber, RoutingRegex);

            if (routingMatch.Success && verifyMatch.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same rules as IsRoutingNumberValid, using AccountRegex and the current account number.
        /// </summary>
        private bool IsAccountNumberValid()
        {
            if (string.IsNullOrEmpty(AccountNumber) && _eftType != EftType.Signup)
            {
                return true;
            }
            else
            {
                if (_eftType == EftType.Signup)
                {
                    if (string.IsNullOrEmpty(AccountNumber) || string.IsNullOrEmpty(VerifyAccountNumber))
                    {
                        return false;
                    }
                }
            }
            
            if (AccountNumber == _eftSetupAccountInfo.CurrentAccountNumber && string.IsNullOrEmpty(VerifyAccountNumber))
            {
                return true;
            }
            // For example, "12345" and "12345" go on to the regex, while "12345" and "" fail here.
            if (AccountNumber != VerifyAccountNumber)
            {
                return false;
            }

            Match accountMatch = Regex.Match(AccountNumber, AccountRegex);
            Match verifyMatch = Regex.Match(VerifyAccountNumber, AccountRegex);

            if (accountMatch.Success && verifyMatch.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pops back to the navigation root, leaving the setup flow without submitting anything.
        /// </summary>
        private async Task Cancel()
        {
            await _navigation.PopToRootAsync();
        }

        /// <summary>
        /// Shows a warning when the chosen day of the month is less than ten whole days away. The
        /// day is placed in the current month and moved to the same day next month if that moment
        /// has passed. For example, on the 20th at 09:00, choosing 25 gives 4 days 15 hours, so the
        /// warning shows; choosing 5 gives the 5th of next month, over ten days ahead, so it hides.
        /// </summary>
        public void SelectedWithdrawalDayChanged()
        {
            DateTime now = DateTime.Now;
            // A non-numeric Value leaves the warning as it was.
            bool isWithdrawalDayAnInt = int.TryParse(SelectedWithdrawalDay.Value, out var myInt);

            if (isWithdrawalDayAnInt)
            {
                // The time is midnight, so choosing today's day counts as already passed and moves
                // a month ahead.
                DateTime selectedDay = new DateTime(now.Year, now.Month, myInt);

                if (now > selectedDay)
                {
                    // AddMonths keeps the day when the next month has it and otherwise uses that
                    // month's last day.
                    selectedDay = selectedDay.AddMonths(1);                    
                }

                TimeSpan ts = selectedDay - now;
                // Days truncates, so 9 days 23 hours counts as 9 and still warns.
                int differenceInDays = ts.Days;

                // After the month shift the difference is never negative, so zero through nine
                // whole days triggers the warning.
                if (differenceInDays < 10 && differenceInDays >= 0)
                {   
                    WithdrawalDayWarningText = "Based on the withdrawal day selected, two month's premium may be withdrawn.";
                    ShowWithdrawalDayWarning = true;
                }
                else
                {
                    ShowWithdrawalDayWarning = false;
                }
            }
        }
    }
}
