/*
 * Drives the last, authorize, step of an Easy Pay (EFT) setup flow. The constructor takes the
 * policy summary, the EFT type and the account and authorize info gathered by earlier steps, and
 * wires the Cancel and Continue commands. PopulateFields must then be called to fill the bound
 * properties (step caption, terms text, banking details, policy list) and to reset the terms
 * checkbox to unchecked with Submit disabled. ToggleChecked flips that acceptance. Continue marks
 * the authorize info as authorized, submits it through AccountProvider and, on success, shows a
 * detail popup whose event pops the stack to root; on failure it reports an error and pops to
 * root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views;
using Rg.Plugins.Popup.Extensions;
using TorleLin.ViewModels;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using System.Threading.Tasks;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Every bindable property below follows one pattern: the setter returns early when the new
    /// value equals the stored one (ordinal compare for strings, == for bools, Object.Equals for
    /// references) and raises OnPropertyChanged with the property name only on a real change.
    /// </summary>
    public class EftStepThreeViewModel : BaseViewModel
    {
        /// <summary>
        /// The four inputs from earlier steps; only _eftSetupAuthorizeInfo is reassigned later, by
        /// Continue, with the object returned from the submit.
        /// </summary>
        EftType _eftType;
        PolicyAccountSummary _policyAccountSummary;
        EftSetupAccountInfo _eftSetupAccountInfo;
        EftSetupAuthorizeInfo _eftSetupAuthorizeInfo;

        string _stepNameText;
        string _name;
        string _number;
        string _productIcon;
        /// <summary>
        /// Backing field for ShowAccountPolicies despite its different name.
        /// </summary>
        bool _chkAccountPolicies;
        /// <summary>
        /// Set only when ShowAccountPolicies comes out true in PopulateFields.
        /// </summary>
        List<BillingAccountPolicy> _billingAccountPolicies;
        Command _cancelCommand;
        Command _continueCommand;
        string _messages;
        string _termsConditionsText;
        string _termsConditionsText2;
        string _authorizeText;
        string _userName;
        string _address;
        string _routingNumber;
        string _accountNumber;
        string _accountType;
        string _withdrawalDay;
        string _withdrawalDayLabel;
        /// <summary>
        /// Submit stays disabled until the terms checkbox is ticked; see ToggleChecked.
        /// </summary>
        bool _submitButtonEnabled;
        /// <summary>
        /// ShowChecked and ShowUnchecked drive the two checkbox images; PopulateFields and
        /// ToggleChecked always set them to opposite values so one image shows at a time.
        /// </summary>
        bool _showChecked;
        bool _showUnchecked;

        public string StepNameText
        {
            get { return _stepNameText; }
            set
            {
                if (string.Equals(_stepNameText, value, StringComparison.Ordinal))
                    return;

                _stepNameText = value;
                OnPropertyChanged("StepNameText");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;

                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Number
        {
            get { return _number; }
            set
            {
                if (string.Equals(_number, value, StringComparison.Ordinal))
                    return;

                _number = value;
                OnPropertyChanged("Number");
            }
        }

        public string ProductIcon
        {
            get { return _productIcon; }
            set
            {
                if (string.Equals(_productIcon, value, StringComparison.Ordinal))
                    return;

                _productIcon = value;
                OnPropertyChanged("ProductIcon");
            }
        }

        public bool ShowAccountPolicies
        {
            get { return _chkAccountPolicies; }
            set
            {
                if (_chkAccountPolicies == value)
                    return;

                _chkAccountPolicies = value;
                OnPropertyChanged("ShowAccountPolicies");
            }
        }

        public List<BillingAccountPolicy> BillingAccountPolicies { 
            get { return _billingAccountPolicies; }
            set {
                // List<T> does not override Equals, so this is a reference check: assigning the
                // same list instance again raises no change notice even if its contents changed.
                if (Object.Equals(_billingAccountPolicies, value))
                    return;

                _billingAccountPolicies = value;
                OnPropertyChanged("BillingAccountPolicies");
            }
        }

        public Command CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                if (Object.Equals(_cancelCommand, value))
                    return;

                _cancelCommand = value;
                OnPropertyChanged("CancelCommand");
            }
        }

        public Command ContinueCommand
        {
            get { return _continueCommand; }
            set
            {
                if (Object.Equals(_continueCommand, value))
                    return;

                _continueCommand = value;
                OnPropertyChanged("ContinueCommand");
            }
        }

        public string Messages
        {
            get { return _messages; }
            set
            {
                if (string.Equals(_messages, value, StringComparison.Ordinal))
                    return;

                _messages = value;
                OnPropertyChanged("Messages");
            }
        }

        public string TermsConditionsText
        {
            get { return _termsConditionsText; }
            set
            {
                if (string.Equals(_termsConditionsText, value, StringComparison.Ordinal))
                    return;

                _termsConditionsText = value;
                OnPropertyChanged("TermsConditionsText");
            }
        }

        public string TermsConditionsText2
        {
            get { return _termsConditionsText2; }
            set
            {
                if (string.Equals(_termsConditionsText2, value, StringComparison.Ordinal))
                    return;

                _termsConditionsText2 = value;
                OnPropertyChanged("TermsConditionsText2");
            }
        }

        public string AuthorizeText
        {
            get { return _authorizeText; }
            set
            {
                if (string.Equals(_authorizeText, value, StringComparison.Ordinal))
                    return;

                _authorizeText = value;
                OnPropertyChanged("AuthorizeText");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                    return;

                _userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (string.Equals(_address, value, StringComparison.Ordinal))
                    return;

                _address = value;
                OnPropertyChanged("Address");
            }
        }

        public string RoutingNumber
        {
            get { return _routingNumber; }
            set
            {
                if (string.Equals(_routingNumber, value, StringComparison.Ordinal))
                    return;

                _routingNumber = value;
                OnPropertyChanged("RoutingNumber");
            }
        }

        public string AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                if (string.Equals(_accountNumber, value, StringComparison.Ordinal))
                    return;

                _accountNumber = value;
                OnPropertyChanged("AccountNumber");
            }
        }

        public string AccountType
        {
            get { return _accountType; }
            set
            {
                if (string.Equals(_accountType, value, StringComparison.Ordinal))
                    return;

                _accountType = value;
                OnPropertyChanged("AccountType");
            }
        }

        public string WithdrawalDay
        {
            get { return _withdrawalDay; }
            set
            {
                if (string.Equals(_withdrawalDay, value, StringComparison.Ordinal))
                    return;

                _withdrawalDay = value;
                OnPropertyChanged("WithdrawalDay");
            }
        }

        public string WithdrawalDayLabel
        {
            get { return _withdrawalDayLabel; }
            set
            {
                if (string.Equals(_withdrawalDayLabel, value, StringComparison.Ordinal))
                    return;

                _withdrawalDayLabel = value;
                OnPropertyChanged("WithdrawalDayLabel");
            }
        }

        public bool SubmitButtonEnabled
        {
            get { return _submitButtonEnabled; }
            set
            {
                if (_submitButtonEnabled == value)
                    return;

                _submitButtonEnabled = value;
                OnPropertyChanged("SubmitButtonEnabled");
            }
        }

        public bool ShowChecked
        {
            get { return _showChecked; }
            set
            {
                if (_showChecked == value)
                    return;

                _showChecked = value;
                OnPropertyChanged("ShowChecked");
            }
        }

        public bool ShowUnchecked
        {
            get { return _showUnchecked; }
            set
            {
                if (_showUnchecked == value)
                    return;

                _showUnchecked = value;
                OnPropertyChanged("ShowUnchecked");
            }
        }

        /// <summary>
        /// Only stores the inputs, sets the title and creates commands; no bound field is filled
        /// until PopulateFields runs.
        /// </summary>
        public EftStepThreeViewModel(
            INavigation navigation, 
            PolicyAccountSummary policyAccountSummary,
            EftType eftType,
            EftSetupAccountInfo eftSetupAccountInfo,
            EftSetupAuthorizeInfo eftSetupAuthorizeInfo) 
            : base(navigation)
        {
            _eftType = eftType;
            _policyAccountSummary = policyAccountSummary;
            _eftSetupAccountInfo = eftSetupAccountInfo;
            _eftSetupAuthorizeInfo = eftSetupAuthorizeInfo;
            // The title depends only on the EFT type, so it is set once here rather than in
            // PopulateFields.
            SetPageTitle(_eftType);

            IsBusy = false;

            // Commands
            CancelCommand = new Command(async () => await Cancel());
            // Each command wraps its async task in an async lambda, so Execute returns at the
            // first await and the work continues in the background.
            ContinueCommand = new Command(async () => await Continue());
        }

        /// <summary>
        /// Fills every bound field from the stored inputs; needs _policyAccountSummary,
        /// _eftSetupAccountInfo and _eftSetupAuthorizeInfo to be non-null, or the first member
        /// access throws.
        /// </summary>
        public void PopulateFields()
        {
            // Runs first so the step caption, terms and banking fields are set before the header
            // fields.
            SetView();

            ProductIcon = GetProductImageName(_policyAccountSummary.ProductIcon);
            Name = _policyAccountSummary.Name;
            Number = _policyAccountSummary.Number;
            // The && short-circuits, so Any() is only evaluated when the list is marked visible; a
            // visible but empty list gives false, e.g. AccountPoliciesVisible true with zero
            // policies hides the section and leaves BillingAccountPolicies untouched.
            ShowAccountPolicies = _eftSetupAccountInfo.AccountPoliciesVisible
                    && _eftSetupAccountInfo.AccountPolicies.Any();
            if (ShowAccountPolicies)
                BillingAccountPolicies = _eftSetupAccountInfo.AccountPolicies;

            // Acceptance is reset on every call, so populating again requires the user to tick the
            // terms afresh before Submit is enabled.
            ShowChecked = false;
            ShowUnchecked = true;
            SubmitButtonEnabled = false;
        }

        /// <summary>
        /// A tap on either checkbox image flips the terms acceptance; Submit follows it.
        /// </summary>
        public void ToggleChecked()
        {
            // Trace from the state PopulateFields leaves: ShowChecked false becomes true,
            // ShowUnchecked becomes false and Submit is enabled; a second tap returns all three to
            // their starting values.
            ShowChecked = !ShowChecked;
            // Derived from the new ShowChecked rather than flipped on its own, so the pair cannot
            // drift into both true or both false.
            ShowUnchecked = !ShowChecked;
            SubmitButtonEnabled = ShowChecked;
        }

        void SetView()
        {
            // Signup skips the verify step, so the step count reads 2 of 2 rather than
            // 3 of 3.
            if (_eftType == EftType.Signup)
            {
                StepNameText = "Step 2 of 2: Authorize";
            }
            else
            {
                StepNameText = "Step 3 of 3: Authorize";
            }

            // Called from here so every PopulateFields call also refreshes the terms and banking
            // details.
            SetAuthorizeData();
        }

        void SetAuthorizeData()
        {
            // Fixed text for both policy kinds; only the terms below and the address and
            // withdrawal label vary.
            AuthorizeText = "I authorize Brameren to deduct my payment(s) from the checking/share draft or savings account listed. If at any future date I decide to discontinue this payment method, I will notify the company.";

            // IsLifePolicy from the account info selects the terms text here and also decides
            // below whether the address is set and which withdrawal label is used.
            if (_eftSetupAccountInfo.IsLifePolicy)
            {
                TermsConditionsText = "All your Life policies are eligible for Easy Pay (EFT). Easy Pay (EFT) transactions made in MyBrameren Account will be effective in 10 business days. Policyholders may request that Easy Pay(EFT) withdrawals be made from either a checking or savings account. Before requesting withdrawals from a savings account, the policyholder may want to check with\ttheir bank to be sure there are no restrictions they should consider Policyholders may select the Easy Pay(EFT) Monthly Withdrawal Day.Depending on the selected Monthly Withdrawal Day and paid - to - date of the policy, the first withdrawal may be two month's premium. A Withdrawal Day may only be selected twice per contract anniversary year. Once a policy is enrolled in Easy Pay (EFT), a 10-day notice is required to update banking information. All Terms and Conditions are subject to change.";
            }
            else
            {
                TermsConditionsText = "All your Auto, Home and Business policies are eligible for Easy Pay (EFT).\u200B Easy Pay (EFT) transactions made in MyBrameren Account will be effective immediately.\u200B Policies removed from Easy Pay (EFT) in MyBrameren Account will be billed directly to the insured.\u200B The Easy Pay (EFT) program is not available on policies paid by the mortgagee.\u200B Policyholders may request that Easy Pay (EFT) withdrawals be made from either a checking or savings account.\u200B Before requesting withdrawals from a savings account, the policyholder may want to check with their bank to be sure there are no restrictions they should consider\u200B Policyholders may select the Easy Pay (EFT) Withdrawal Day.\u200B Based on the Withdrawal Day selected, the first withdrawal may be two month's premium.\u200B A Withdrawal Day may only be selected one time per policy term.\u200B Once a policy is enrolled in Easy Pay (EFT), we require 10 days notice to update banking information or terminate the withdrawals.\u200B Once a policy is removed from Easy Pay (EFT), it may not be re-enrolled in Easy Pay (EFT) until the next renewal term.\u200B The first invoice that prints after a policy is enrolled in Easy Pay (EFT) will contain an installment schedule that will identify when all of the electronic withdrawals will occur. A new schedule will be generated with each renewal or if a change to the policy results in a revision to the premium due.\u200B A debit or credit will not be applied to any invoice which has been billed, but has not been paid. Current term debit or credit adjustments will be spread evenly over the installments remaining as of the date the adjustment was made through the end of the policy term. Prior term debits will bill in full on the next invoice.\u200B Based on the policy type, billing fees may apply.\u200B All Terms and Conditions are subject to change.";
            }

            TermsConditionsText2 = "This information is provided for the purpose of Easy Pay (EFT) transactions. The information is provided via a secured internet site.";
            // Clears any message left from an earlier population.
            Messages = null;

            UserName = _eftSetupAuthorizeInfo.InsuredName;
            // For life policies Address is not assigned, so it keeps whatever value it already had
            // (null on the first population).
            if (!_eftSetupAccountInfo.IsLifePolicy)
            {
                Address = _eftSetupAuthorizeInfo.InsuredAddress;
            }
            RoutingNumber = _eftSetupAuthorizeInfo.RoutingNumber;
            AccountNumber = _eftSetupAuthorizeInfo.AccountNumber;
            AccountType = _eftSetupAuthorizeInfo.AccountType;
            WithdrawalDay = _eftSetupAuthorizeInfo.WithdrawalDay;
            // E.g. a life policy shows "Monthly withdrawal date", any other shows "Withdrawal
            // day"; Continue copies this same label into the success popup.
            WithdrawalDayLabel = _eftSetupAccountInfo.IsLifePolicy ? "Monthly withdrawal date" : "Withdrawal day";
        }

        /// <summary>
        /// Submits the authorization; IsBusy is true for the whole call and is reset in finally
        /// whatever the outcome.
        /// </summary>
        async Task Continue()
        {
            IsBusy = true;
            try
            {
                // The policy number travels with the event so the click can be tied to a policy.
                TrackEvent("Authorize EFT Continue Clicked", _policyAccountSummary.Number);

                // Must be set before the submit, since the whole info object is what gets sent.
                _eftSetupAuthorizeInfo.Authorized = new EntryField { BooleanValue = true };
                // The returned object replaces the stored one, so the success check and all popup
                // details below read the server's copy rather than what the user entered.
                _eftSetupAuthorizeInfo = await AccountProvider.SetupAuthorizeAccountSubmit(_eftSetupAuthorizeInfo);

                // Any status other than Success takes the error branch.
                if (_eftSetupAuthorizeInfo.SubmitResult == SubmitResultStatus.Success)
                {
                    // Show success
                    var customPopupPageViewModel = PopupHelper.GetSuccessPopup("Thank you", "Transactions entered after 7:30 ET M-F, or 5:00 PM ET Saturday, will be processed on the next business day.", false);
                    customPopupPageViewModel.LabelPopupSubHeading = "Your Easy Pay (EFT) request submitted successfully.";
                    customPopupPageViewModel.ShowLabelPopupSubHeading = true;

                    // The name row is shown only when the returned name is neither null nor empty;
                    // otherwise ShowEftDetailName stays at its default.
                    if (!String.IsNullOrEmpty(_eftSetupAuthorizeInfo?.InsuredName))
                    {
                        customPopupPageViewModel.EFTUserName = _eftSetupAuthorizeInfo.InsuredName;
                        customPopupPageViewModel.ShowEftDetailName = true;
                    }
                    if (_eftSetupAuthorizeInfo != null)
                    {
                        customPopupPageViewModel.EFTAddress = _eftSetupAuthorizeInfo.InsuredAddress;
                        // Hides the address row for life policies, matching SetAuthorizeData,
                        // which never shows an address for them.
                        customPopupPageViewModel.ShowEftDetailAddress = (!_eftSetupAuthorizeInfo.IsLifePolicy);
                        customPopupPageViewModel.EftAccountNumber = _eftSetupAuthorizeInfo.AccountNumber;
                        customPopupPageViewModel.EftRoutingNumber = _eftSetupAuthorizeInfo.RoutingNumber;
                        customPopupPageViewModel.EftAccountType = _eftSetupAuthorizeInfo.AccountType;
                        customPopupPageViewModel.EftWithdrawalDay = _eftSetupAuthorizeInfo.WithdrawalDay;                        
                    }
                    // Taken from this view model, not the returned info, so it follows the
                    // IsLifePolicy of the account info.
                    customPopupPageViewModel.EftWithdrawalDayLabel = WithdrawalDayLabel;
                    // The detail section is enabled even when the returned info is null and its
                    // fields were not copied.
                    customPopupPageViewModel.ShowEftDetailSection = true;

                    var popup = new CustomPopupPage(customPopupPageViewModel);
                    // Every event from the popup finishes the flow; the command string is passed
                    // along but not inspected.
                    popup.OnNewEventTriggered += async (sender, commandString) => {
                        await PopupCompleted_FinishTransacation(sender, commandString);
                    };

                    // Continue returns once the popup is pushed, not when it closes, so IsBusy
                    // drops while the popup is still showing.
                    await _navigation.PushPopupAsync(popup);
                }
                else
                {
                    // Pop to root with failure message
                    await HandlePageError(AppMessages.Error_General);
                    // Failure path: the general error is shown first, then the whole EFT flow is
                    // discarded by returning to the root page.
                    await _navigation.PopToRootAsync();
                }
            }
            catch(Exception ex)
            {
                // Any exception from tracking, submitting or pushing the popup lands here; the
                // user stays on this page with the error shown and no navigation happens.
                HandlePageError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Ignores both arguments: sets the app-wide AllowEftFeedback flag and only then pops to
        /// root, so the flag is already set when the root page appears.
        /// </summary>
        async Task PopupCompleted_FinishTransacation(object sender, string commandString)
        {
            (Application.Current as App).AllowEftFeedback = true;
            await _navigation.PopToRootAsync();
        }

        /// <summary>
        /// Leaves without submitting; _eftSetupAuthorizeInfo is not touched, so Authorized is never
        /// set on this path.
        /// </summary>
        async Task Cancel()
        {
            await _navigation.PopToRootAsync();
        }
    }
}
