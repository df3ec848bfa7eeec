/*
 * Backs a page that shows one policy's account summary together with its Easy Pay (EFT) removal
 * details, and submits the request to remove that payment method. The constructor only stores the
 * two input objects and wires the commands; PopulateFields must be called afterwards to copy their
 * values into the bindable properties. Submit reuses the same RemoveEftInfo instance it displayed,
 * stamps it as authorized with the policy number, and sends it through AccountProvider. A
 * successful result pushes a popup whose event enables EFT feedback on the app and returns to the
 * root page, while any other result shows the failure popup; Cancel returns to the root without
 * submitting.
 */
using TorleLin.Helpers;
using TorleLin.Contracts.MyAccount;
using TorleLin.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class EftRemovalViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of the insured details, messages and policy list shown on the page, and also the
        /// object sent to the server, so Submit changes it in place.
        /// </summary>
        private RemoveEftInfo _removeEftInfo;
        /// <summary>
        /// Supplies the icon, name and number shown in the header; Number also becomes the policy
        /// number on the submitted request and the tracking label.
        /// </summary>
        private PolicyAccountSummary _policyAccountSummary;

        string name;
        /// <summary>
        /// Each property here raises PropertyChanged only when its value actually changes; strings
        /// use an ordinal, case-sensitive comparison, so "abc" replacing "ABC" still notifies.
        /// </summary>
        public string Name
        {
            get => name;

            set
            {
                if (string.Equals(name, value, StringComparison.Ordinal))
                    return;

                name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        string number;
        public string Number
        {
            get => number;

            set
            {
                if (string.Equals(number, value, StringComparison.Ordinal))
                    return;

                number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        string productIcon;
        public string ProductIcon
        {
            get => productIcon;

            set
            {
                if (string.Equals(productIcon, value, StringComparison.Ordinal))
                    return;

                productIcon = value;
                OnPropertyChanged(nameof(ProductIcon));
            }
        }

        /// <summary>
        /// Set by PopulateFields and true only when the server marks the policy list visible and
        /// that list has at least one entry.
        /// </summary>
        bool showAccountPolicies;
        public bool ShowAccountPolicies
        {
            get => showAccountPolicies; set
            {
                if (showAccountPolicies == value)
                    return;
                showAccountPolicies = value;
                OnPropertyChanged(nameof(ShowAccountPolicies));
            }
        }

        List<BillingAccountPolicy> billingAccountPolicies;
        public List<BillingAccountPolicy> BillingAccountPolicies
        {
            get => billingAccountPolicies; set
            {
                // List does not override Equals, so this is a reference check: a new list with the
                // same items still raises a notification.
                if (Equals(billingAccountPolicies, value))
                    return;
                billingAccountPolicies = value;
                OnPropertyChanged(nameof(BillingAccountPolicies));
            }
        }

        string messages;
        public string Messages
        {
            get => messages; set
            {
                if (string.Equals(messages, value, StringComparison.Ordinal))
                    return;
                messages = value;
                OnPropertyChanged(nameof(Messages));
            }
        }

        /// <summary>
        /// Created once in the constructor; the setter exists only to notify bindings if a command
        /// is replaced.
        /// </summary>
        Command cancelCommand;
        public Command CancelCommand
        {
            get => cancelCommand; set
            {
                if (Equals(cancelCommand, value))
                    return;
                cancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }

        Command submitCommand;
        public Command SubmitCommand
        {
            get => submitCommand; set
            {
                if (Equals(submitCommand, value))
                    return;
                submitCommand = value;
                OnPropertyChanged(nameof(SubmitCommand));
            }
        }

        Command checkedCommand;
        public Command CheckedCommand
        {
            get => checkedCommand; set
            {
                if (Equals(checkedCommand, value))
                    return;
                checkedCommand = value;
                OnPropertyChanged(nameof(CheckedCommand));
            }
        }

        string text1;
        public string Text1
        {
            get => text1;

            set
            {
                if (string.Equals(text1, value, StringComparison.Ordinal))
                    return;

                text1 = value;
                OnPropertyChanged(nameof(Text1));
            }
        }

        string text2;
        public string Text2
        {
            get => text2;

            set
            {
                if (string.Equals(text2, value, StringComparison.Ordinal))
                    return;

                text2 = value;
                OnPropertyChanged(nameof(Text2));
            }
        }

        string text3;
        public string Text3
        {
            get => text3;

            set
            {
                if (string.Equals(text3, value, StringComparison.Ordinal))
                    return;

                text3 = value;
                OnPropertyChanged(nameof(Text3));
            }
        }

        string text4;
        public string Text4
        {
            get => text4;

            set
            {
                if (string.Equals(text4, value, StringComparison.Ordinal))
                    return;

                text4 = value;
                OnPropertyChanged(nameof(Text4));
            }
        }

        string authorizeText;
        public string AuthorizeText
        {
            get => authorizeText;

            set
            {
                if (string.Equals(authorizeText, value, StringComparison.Ordinal))
                    return;

                authorizeText = value;
                OnPropertyChanged(nameof(AuthorizeText));
            }
        }

        bool authorized;
        public bool Authorized
        {
            get => authorized; set
            {
                if (authorized == value)
                    return;
                authorized = value;
                OnPropertyChanged(nameof(Authorized));
            }
        }

        string insuredNameLabel;
        public string InsuredNameLabel
        {
            get => insuredNameLabel;

            set
            {
                if (string.Equals(insuredNameLabel, value, StringComparison.Ordinal))
                    return;

                insuredNameLabel = value;
                OnPropertyChanged(nameof(InsuredNameLabel));
            }
        }

        string insuredName;
        public string InsuredName
        {
            get => insuredName;

            set
            {
                if (string.Equals(insuredName, value, StringComparison.Ordinal))
                    return;

                insuredName = value;
                OnPropertyChanged(nameof(InsuredName));
            }
        }
        string insuredAddress;
        public string InsuredAddress
        {
            get => insuredAddress;

            set
            {
                if (string.Equals(insuredAddress, value, StringComparison.Ordinal))
                    return;

                insuredAddress = value;
                OnPropertyChanged(nameof(InsuredAddress));
            }
        }

        /// <summary>
        /// Leaves the bindable properties empty; the page has to call PopulateFields before the
        /// fields show anything.
        /// </summary>
        public EftRemovalViewModel(INavigation navigation, PolicyAccountSummary policyAccountSummary, RemoveEftInfo removeEftInfo) : base(navigation)
        {
            _removeEftInfo = removeEftInfo;
            _policyAccountSummary = policyAccountSummary;
            IsBusy = false;

            // The title is stored upper-cased, so the page shows "REMOVE EASY PAY (EFT)".
            PageDefaultTitle = "Remove Easy Pay (EFT)".ToUpper();

            // The async lambdas become fire-and-forget from the command's point of view; Submit
            // handles its own errors, but Cancel does not.
            CancelCommand = new Command(async () => await Cancel());
            SubmitCommand = new Command(async () => await Submit());
            CheckedCommand = new Command(Checked);
        }

        private void Checked()
        {

        }

        /// <summary>
        /// Reads both objects passed to the constructor, so neither may be null by the time this
        /// runs.
        /// </summary>
        public void PopulateFields()
        {
            ProductIcon = GetProductImageName(_policyAccountSummary.ProductIcon);
            Name = _policyAccountSummary.Name;
            Number = _policyAccountSummary.Number;
            // The company name comes from AppSelectOptions when this runs, so the text follows
            // whichever company is configured.
            Text1 = $"Policies removed from Easy Pay (EFT) in My {AppSelectOptions.CompanyName} Account will be billed directly to the insured.";
            Text2 = "Once a policy is removed from Easy Pay (EFT), it may not be re-enrolled in Easy Pay (EFT) until the next renewal term.";
            Text3 = "Based on the policy type, billing fees may apply. All Terms and Conditions are subject to change.";
            Text4 = "This information is provided for the purpose of Easy Pay (EFT) transactions. The information is provided via a secured internet site.";
            AuthorizeText = $"I authorize {AppSelectOptions.CompanyName} to discontinue this payment method.";
            InsuredName = _removeEftInfo.InsuredName;
            InsuredNameLabel = _removeEftInfo.InsuredNameLabel;
            InsuredAddress = _removeEftInfo.InsuredAddress;
            // Puts each server message on its own line, for example two messages "A" and "B"
            // become "A\nB"; String.Join throws if the message collection itself is null.
            Messages = String.Join("\n", _removeEftInfo.Messages);
            // The && short-circuits, so AccountPolicies is only enumerated when the visible flag
            // is true; a hidden list may therefore be null without failing here.
            ShowAccountPolicies = _removeEftInfo.AccountPoliciesVisible && _removeEftInfo.AccountPolicies.Any();
            // When hidden, BillingAccountPolicies is left at whatever value it already had instead
            // of being cleared.
            if (ShowAccountPolicies)
            {
                BillingAccountPolicies = _removeEftInfo.AccountPolicies;
            }
        }

        private async Task Submit()
        {
            // IsBusy stays true for the whole round trip and is reset in finally on every path,
            // including after an exception.
            IsBusy = true;
            try
            {
                // The request is always sent as authorized and carries the summary's policy
                // number, overwriting whatever those fields held when received.
                _removeEftInfo.Authorized = new EntryField { BooleanValue = true };
                _removeEftInfo.PolicyNumber = _policyAccountSummary.Number;
                TrackEvent("Remove EFT Authorized Clicked", _policyAccountSummary.Number);
                // The server returns a fresh RemoveEftInfo; only its SubmitResult is inspected,
                // and any status other than Success takes the failure branch.
                RemoveEftInfo submitResult = await AccountProvider.RemovEftSubmit(_removeEftInfo);
                if (submitResult.SubmitResult == SubmitResultStatus.Success)
                {
                    CustomPopupPageViewModel customPopupPageViewModel = PopupHelper.GetSuccessPopup("Thank you",
                    "Payments can be made via mail, online or in person and are due on the date specified on your invoice and in your billing schedule.\n Transactions entered after 7:30 ET M-F, or 5:00 PM ET Saturday, will be processed on the next business day. ", false);

                    // The sub-heading is set after the helper builds the popup view model and is
                    // only shown because ShowLabelPopupSubHeading is also set.
                    customPopupPageViewModel.LabelPopupSubHeading = "Your request to remove Easy Pay (EFT) submitted successfully, and you will now be billed directly.";
                    customPopupPageViewModel.ShowLabelPopupSubHeading = true;

                    CustomPopupPage customPopupPage = new CustomPopupPage(customPopupPageViewModel);
                    // Whatever command string the popup raises, the handler finishes the flow in
                    // the same way.
                    customPopupPage.OnNewEventTriggered += async (sender, commandString) => await PopupCompleted_FinishTransacation(sender, commandString);
                    // The popup is pushed before finally runs, so IsBusy returns to false only
                    // after the push has completed.
                    await _navigation.PushPopupAsync(customPopupPage);
                }
                else
                {
                    await ShowEftFailurePopup();
                }
            }
            catch (Exception e)
            {
                // Any failure from the request, the tracking call or the popup push is passed to
                // the base class handler, and no popup is shown for it.
                HandlePageError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Ignores both sender and commandString. Application.Current must be an App instance,
        /// because the as-cast gives null otherwise and the property assignment would then throw.
        /// </summary>
        private async Task PopupCompleted_FinishTransacation(object sender, string commandString)
        {
            (Application.Current as App).AllowEftFeedback = true;
            // Setting AllowEftFeedback before navigating means the flag is already in place when
            // the root page is shown again.
            await _navigation.PopToRootAsync();
        }

        /// <summary>
        /// Leaves without sending anything, so _removeEftInfo is not marked as authorized on this
        /// path.
        /// </summary>
        private async Task Cancel()
        {
            await _navigation.PopToRootAsync();
        }
    }
}
