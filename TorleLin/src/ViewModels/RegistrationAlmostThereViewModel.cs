/*
 * Drives the identity check in account registration: a commercial account gives an effective month
 * and day plus a ZIP code, and any other account gives a date of birth plus a ZIP code. The
 * constructor picks the mode from the lookup result passed in and fills the day list. Month and
 * day pickers bind to zero-based indices, where -1 means nothing is chosen yet. Each setter that
 * feeds IsFormValid also raises its change, so anything bound to it is refreshed. NextCommand
 * sends the collected details to AccountProvider and, by the outcome, pushes a failure page, shows
 * a message or moves to the next registration page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Registration;
using TorleLin.UI;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class RegistrationAlmostThereViewModel : BaseViewModel
    {
        /// <summary>
        /// Lookup result from the previous step; it supplies the policy number and the commercial
        /// flag for both the mode and the submitted request.
        /// </summary>
        private readonly FindPolicyRegistrationResult _findRegistration;
        private string _messageText;
        private bool _isPersonalLife;
        private bool _isCommercial;
        private DateTime _dateOfBirth;
        private string _zip;
        private bool _isZipValid;
        private ICommand _backCommand;
        private ICommand _nextCommand;

        public string MessageText { get => _messageText; set
            {
                if (string.Equals(_messageText, value))
                    return;

                _messageText = value;
                OnPropertyChanged("MessageText");
            }
        }

        public bool IsPersonalLife { get => _isPersonalLife; set
            {
                if (_isPersonalLife == value)
                    return;

                _isPersonalLife = value;
                // IsFormValid reads this flag, so its change is raised as well.
                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged("IsPersonalLife");
            }
        }

        public bool IsCommercial { get => _isCommercial; set
            {
                if (_isCommercial == value)
                    return;

                _isCommercial = value;
                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged("IsCommercial");
            }
        }

        public DateTime DateOfBirth { get => _dateOfBirth; set
            {
                if (_dateOfBirth == value)
                    return;

                // Only the change of DateOfBirth itself is raised, because IsFormValid does not
                // read the date of birth.
                _dateOfBirth = value;
                OnPropertyChanged("DateOfBirth");
            }
        }

        public string EffectiveDateText
        {
            get
            {
                // Indices are zero-based, so month index 2 and day index 4 give "03/05"; if either
                // index is still -1 the text is empty.
                return IsEffectiveDateValid ? $"{(EffectiveDateMonthIndex + 1):00}/{(EffectiveDateDayIndex + 1):00}" : string.Empty;
            }
        }

        public int EffectiveDateMonthIndex
        {
            get => _effectiveDateMonthIndex; set
            {
                if (_effectiveDateMonthIndex == value)
                    return;

                _effectiveDateMonthIndex = value;
                // The text, the validity and the form check all derive from this index, so each of
                // them is raised along with it.
                OnPropertyChanged("EffectiveDateText");
                OnPropertyChanged("IsEffectiveDateValid");
                OnPropertyChanged("IsFormValid");
                OnPropertyChanged("EffectiveDateMonthIndex");
            }
        }

        public int EffectiveDateDayIndex
        {
            get => _effectiveDateDayIndex; set
            {
                if (_effectiveDateDayIndex == value)
                    return;

                _effectiveDateDayIndex = value;
                OnPropertyChanged("EffectiveDateText");
                OnPropertyChanged("IsEffectiveDateValid");
                OnPropertyChanged("IsFormValid");
                OnPropertyChanged("EffectiveDateDayIndex");
            }
        }

        public bool IsEffectiveDateValid
        {
            get
            {
                // Both indices start at -1, so the date counts as valid only once both pickers
                // have a selection.
                return EffectiveDateDayIndex >= 0 && EffectiveDateMonthIndex >= 0;
            }
        }

        public IList<string> Months
        {
            get => _months;
            set
            {
                if (Equals(_months, value))
                    return;

                _months = value;
                OnPropertyChanged("Months");
            }
        }

        public IList<string> Days
        {
            get => _days;
            set
            {
                if (Equals(_days, value))
                    return;

                _days = value;
                OnPropertyChanged("Days");
            }
        }

        public string ZipText
        {
            get => _zip;
            set
            {
                // Changing the text does not touch IsZipValid; the ZIP condition of the form
                // follows only IsZipValid, which is set separately.
                if (string.Equals(_zip, value))
                    return;

                _zip = value;
                OnPropertyChanged("ZipText");
            }
        }

        public bool IsZipValid
        {
            get => _isZipValid;
            set
            {
                if (_isZipValid == value)
                    return;

                _isZipValid = value;
                OnPropertyChanged("IsFormValid");
                OnPropertyChanged("IsZipValid");
            }
        }

        public bool IsFormValid
        {
            get
            {
                // Commercial mode needs a picked effective date, personal mode needs nothing
                // extra, and both need IsZipValid; for example commercial with day index -1 is
                // invalid even with a valid ZIP.
                return ((IsCommercial && IsEffectiveDateValid) || IsPersonalLife) && IsZipValid;
            }
        }

        public ICommand BackCommand { get => _backCommand; private set
            {
                if (Equals(_backCommand, value))
                    return;

                _backCommand = value;
                OnPropertyChanged("BackCommand");
            }
        }

        public ICommand NextCommand { get => _nextCommand; private set
            {
                if (Equals(_nextCommand, value))
                    return;

                _nextCommand = value;
                OnPropertyChanged("NextCommand");
            }
        }

        public ICommand ShowEffectiveDateHelpCommand { get; }

        /// <summary>
        /// -1 marks "no selection" and keeps IsEffectiveDateValid false until the user picks a
        /// value.
        /// </summary>
        private int _effectiveDateMonthIndex = -1;
        private int _effectiveDateDayIndex = -1;
        /// <summary>
        /// MonthNames has thirteen slots and the last is empty in twelve-month calendars; dropping
        /// blank names leaves index 0 as January, matching EffectiveDateMonthIndex.
        /// </summary>
        private IList<string> _months = new List<string>(CultureInfo.GetCultureInfo(CultureInfo.CurrentCulture.Name).DateTimeFormat.MonthNames.Where(s => !string.IsNullOrWhiteSpace(s)));
        private IList<string> _days = new List<string>();


        public RegistrationAlmostThereViewModel(INavigation navigation, FindPolicyRegistrationResult findRegistration) : base(navigation)
        {
            PageDefaultTitle = "Create Account".ToUpper();
            IsBusy = false;

            _findRegistration = findRegistration;

            // With the default month 12 this fills Days with "01" to "31", so the day picker has
            // entries before any month is chosen.
            RefreshDays();

            if (_findRegistration.IsCommercialAccount)
            {
                MessageText = "Enter your effective date and mailing ZIP code so we can make sure it’s really your company.";
                // Both flags go through their setters so IsFormValid is raised for the starting
                // mode.
                IsPersonalLife = false;
                IsCommercial = true;
            }
            else
            {
                MessageText = "Enter your info so we can make sure it's really you.";
                // Only the personal mode sets a date of birth; in commercial mode it stays at the
                // default DateTime value.
                DateOfBirth = DateTime.Today;
                IsPersonalLife = true;
                IsCommercial = false;
            }

            BackCommand = new Command(async () => await BackCommandClicked());
            NextCommand = new Command(async () => await NextCommandClicked());
            ShowEffectiveDateHelpCommand = new Command(async () => await ShowEffectiveDateHelp());
        }

        private async System.Threading.Tasks.Task NextCommandClicked()
        {
            // IsBusy is reset in the finally block, so it is cleared on every path, including
            // exceptions.
            IsBusy = true;

            try
            {
                // Both the date of birth and the effective date are always sent; the date of birth
                // uses the current culture's short date format, and the effective date is the
                // MM/DD text or empty.
                var customerInfo = new RegistrationCustomerInfo
                {
                    PolicyNumber = _findRegistration.PolicyNumber,
                    IsCommercial = _findRegistration.IsCommercialAccount,
                    DateOfBirth = DateOfBirth.ToShortDateString(),
                    EffectiveDate = EffectiveDateText,
                    Zip = ZipText
                };

                var result = await AccountProvider.ValidateCustomer(customerInfo);

                // A null result is treated like an invalid submission and shows the generic page
                // error.
                if (result == null)
                {
                    await HandlePageError();
                    return;
                }

                switch (result.Status)
                {
                    case SubmitResultStatus.InvalidSubmission:
                        await HandlePageError();
                        break;
                    case SubmitResultStatus.Error:
                        // Error flags are checked in this order and only the first match acts; an
                        // error with none of them set shows the server message, or the generic
                        // page error when there is none.
                        if (result.IsPolicyInvalid || result.IsPolicyMissingPIN)
                        {
                            await _navigation.PushAsync(new RegistrationFailed(RegistrationFailedViewModel.RegistrationFailReason.NotValid, string.Empty));
                            break;
                        }

                        if (result.IsPolicyLocked)
                        {
                            // The message waits for the user before the login page is loaded and
                            // the navigation stack is popped to its root.
                            await HandlePageMessageAsync("Too many failed attempts", result.Message);
                            ((App)Application.Current).LoadLoginPage();
                            await _navigation.PopToRootAsync();
                            break;
                        }

                        if (result.IsCustomerNotFound)
                        {
                            await _navigation.PushAsync(new RegistrationFailed(RegistrationFailedViewModel.RegistrationFailReason.NotVerified, string.Empty));
                            break;
                        }

                        if (result.IsAlreadyRegistered)
                        {
                            await _navigation.PushAsync(new RegistrationFailed(RegistrationFailedViewModel.RegistrationFailReason.AlreadyExists, string.Empty));
                            break;
                        }

                        if (string.IsNullOrWhiteSpace(result.Message))
                            await HandlePageError();
                        else
                            await HandlePageMessageAsync(PageDefaultTitle, result.Message);
                        break;
                    case SubmitResultStatus.Success:
                        // Only insureds not yet registered count; for example three insureds with
                        // two already registered gives 1.
                        var insuredCount = result.Insureds.Count(i => !i.IsAlreadyRegistered);

                        if (insuredCount == 1)
                        {
                            // Skip insured selection.
                            customerInfo.InsuredName = result.Insureds.First(i => !i.IsAlreadyRegistered).Name;
                            await _navigation.PushAsync(new RegistrationCreateLoginPage(customerInfo));
                            break;
                        }

                        // With zero or several open insureds, the selection page gets the full
                        // list, each name paired with its registered flag.
                        customerInfo.InsuredName = string.Empty;
                        customerInfo.Insureds = result.Insureds.Select(i => new Tuple<string, bool>(i.Name, i.IsAlreadyRegistered)).ToList();

                        await _navigation.PushAsync(new RegistrationSelectInsured(customerInfo));
                        break;
                }
            }
            catch (Exception doh)
            {
                // Any exception during the call or the navigation ends here and shows the generic
                // page error with the exception.
                await HandlePageError(default(AppMessages), doh);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async System.Threading.Tasks.Task ShowEffectiveDateHelp()
        {
            try
            {
                // The event is recorded before the help page is pushed, so it is logged even if
                // the push fails.
                TrackEvent("Registration Effective Date Help Clicked");
                await _navigation.PushAsync(new EffectiveDateHelpPage());
            }
            catch (Exception e)
            {
                HandlePageError(e);
            }
        }

        /// <summary>
        /// month is one-based; values below 1 fall back to December, and values above 12 make
        /// DaysInMonth throw.
        /// </summary>
        public void RefreshDays(int month = 12)
        {
            if (month < 1)
                month = 12;

            // The leap year 2020 is fixed so February gives "01" to "29" and any 29 February stays
            // selectable.
            Days = new List<string>(Enumerable.Range(1, DateTime.DaysInMonth(2020, month)).Select(i => i.ToString("00")));
        }
    }
}
