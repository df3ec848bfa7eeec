/*
 * Drives a two-step account lookup that recovers a user's email from a policy number.
 * SubmitForgotEmail validates the policy number, extracts it with a regex from app resources and
 * sends it to AccountProvider.ForgotEmail; on success it hides the first frame and shows a
 * verification frame worded for a commercial or a personal account. SubmitVerifyAccount then adds
 * a date and a ZIP code to the same ForgotEmailInfo and calls AccountProvider.VerifyAccount, so
 * the second step depends on the policy number stored by the first. A locked policy in either step
 * sends the user back to the login page.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Views;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    internal class ForgotEmailViewModel : BaseViewModel
    {
        /// <summary>
        /// Shown both when the bound validity flags fail and when the policy-number regex does not
        /// match.
        /// </summary>
        private const string InvalidPolicyNumberFormat = "Enter a valid policy number";

        /// <summary>
        /// Request object shared by both steps: step one fills PolicyNumber, step two adds
        /// BirthEffectiveDate and ZipCode before verifying.
        /// </summary>
        private readonly ForgotEmailInfo _forgotEmailInfo;

        #region binding parameters
        private bool shouldVisibleForgotEmailFrame;
        /// <summary>
        /// Like every property in this region, the setter returns early on an unchanged value so
        /// PropertyChanged is raised only on real changes.
        /// </summary>
        public bool ShouldVisibleForgotEmailFrame
        {
            get => shouldVisibleForgotEmailFrame;
            set
            {
                if (shouldVisibleForgotEmailFrame == value)
                {
                    return;
                }
                shouldVisibleForgotEmailFrame = value;
                OnPropertyChanged();
            }
        }

        private bool shouldVisibleVerifyAccountFrame;
        public bool ShouldVisibleVerifyAccountFrame
        {
            get => shouldVisibleVerifyAccountFrame;
            set
            {
                if (shouldVisibleVerifyAccountFrame == value)
                {
                    return;
                }
                shouldVisibleVerifyAccountFrame = value;
                OnPropertyChanged();
            }
        }

        private string policyNumberText;
        public string PolicyNumberText
        {
            get => policyNumberText;
            set
            {
                if (String.Equals(policyNumberText, value))
                {
                    return;
                }
                policyNumberText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This flag and its Valid partner are only read here, by GetValidationResult; this class
        /// never sets them itself.
        /// </summary>
        private bool isPolicyNumberEntered;
        public bool IsPolicyNumberEntered
        {
            get => isPolicyNumberEntered;
            set
            {
                if (isPolicyNumberEntered == value)
                {
                    return;
                }
                isPolicyNumberEntered = value;
                OnPropertyChanged();
            }
        }

        private bool isPolicyNumberValid;
        public bool IsPolicyNumberValid
        {
            get => isPolicyNumberValid;
            set
            {
                if (isPolicyNumberValid == value)
                {
                    return;
                }
                isPolicyNumberValid = value;
                OnPropertyChanged();
            }
        }

        private string helperText;
        public string HelperText
        {
            get => helperText;
            set
            {
                if (String.Equals(helperText, value))
                {
                    return;
                }
                helperText = value;
                OnPropertyChanged();
            }
        }

        private bool isCommercial;
        public bool IsCommercial
        {
            get => isCommercial;
            set
            {
                if (isCommercial == value)
                {
                    return;
                }
                isCommercial = value;
                OnPropertyChanged();
            }
        }

        private bool isPersonalLife;
        /// <summary>
        /// Set as the inverse of IsCommercial after step one, so exactly one of the two is true
        /// once verification begins.
        /// </summary>
        public bool IsPersonalLife
        {
            get => isPersonalLife;
            set
            {
                if (isPersonalLife == value)
                {
                    return;
                }
                isPersonalLife = value;
                OnPropertyChanged();
            }
        }

        private string dateQuestionText;
        public string DateQuestionText
        {
            get => dateQuestionText;
            set
            {
                if (String.Equals(dateQuestionText, value))
                {
                    return;
                }
                dateQuestionText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Preset to today when step one succeeds; used as the birth date for personal accounts.
        /// </summary>
        private DateTime dateAnswer;
        public DateTime DateAnswer
        {
            get => dateAnswer;
            set
            {
                if (DateTime.Equals(dateAnswer, value))
                {
                    return;
                }
                dateAnswer = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Typed as MM/DD for commercial accounts and split on '/' in SubmitVerifyAccount.
        /// </summary>
        private string effectiveDateText;
        public string EffectiveDateText
        {
            get => effectiveDateText;
            set
            {
                if (String.Equals(effectiveDateText, value))
                {
                    return;
                }
                effectiveDateText = value;
                OnPropertyChanged();
            }
        }

        private bool isEffectiveDateEntered;
        public bool IsEffectiveDateEntered
        {
            get => isEffectiveDateEntered;
            set
            {
                if (isEffectiveDateEntered == value)
                {
                    return;
                }
                isEffectiveDateEntered = value;
                OnPropertyChanged();
            }
        }

        private bool isEffectiveDateValid;
        public bool IsEffectiveDateValid
        {
            get => isEffectiveDateValid;
            set
            {
                if (isEffectiveDateValid == value)
                {
                    return;
                }
                isEffectiveDateValid = value;
                OnPropertyChanged();
            }
        }

        private string zipText;
        public string ZipText
        {
            get => zipText;
            set
            {
                if (String.Equals(zipText, value))
                {
                    return;
                }
                zipText = value;
                OnPropertyChanged();
            }
        }

        private bool isZipEntered;
        public bool IsZipEntered
        {
            get => isZipEntered;
            set
            {
                if (isZipEntered == value)
                {
                    return;
                }
                isZipEntered = value;
                OnPropertyChanged();
            }
        }

        private bool isZipValid;
        public bool IsZipValid
        {
            get => isZipValid;
            set
            {
                if (isZipValid == value)
                {
                    return;
                }
                isZipValid = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public Command SubmitForgotEmailCommand { get; }
        public Command SubmitVerifyCommand { get; }
        public Command PolicyNumberHelpCommand { get; }

        public ForgotEmailViewModel(INavigation navigation) : base(navigation)
        {
            _forgotEmailInfo = new ForgotEmailInfo();
            #region set commands
            // Each command wraps its async method in an async lambda so the Task is awaited and
            // any exception reaches that method's own catch.
            SubmitForgotEmailCommand = new Command(async () => await SubmitForgotEmail());
            SubmitVerifyCommand = new Command(async () => await SubmitVerifyAccount());
            PolicyNumberHelpCommand = new Command(async () => await PolicyNumberHelpCommandClicked());
            #endregion
        }

        /// <summary>
        /// Resets the page to step one: only the policy-number frame is visible and the title reads
        /// FORGOT EMAIL.
        /// </summary>
        public void PopulateFields()
        {
            IsBusy = false;
            
            PageDefaultTitle = "Forgot email".ToUpper();

            ShouldVisibleForgotEmailFrame = true;
            ShouldVisibleVerifyAccountFrame = false;
        }

        /// <summary>
        /// Step one: validates the input, extracts the policy number, and on a successful lookup
        /// switches to the verification frame.
        /// </summary>
        private async Task SubmitForgotEmail()
        {
            // The finally block clears IsBusy, so the early returns below also end the busy state.
            IsBusy = true;
            try
            {
                var errorString = GetValidationResult();
                if (!string.IsNullOrEmpty(errorString))
                {
                    await DisplayAlertAsync("Error", errorString, "Ok");
                    return;
                }

                // The pattern comes from the application's resource dictionary, so changing the
                // accepted policy-number formats does not require touching this code.
                var regexPolicyNumberRegex = ((App)Application.Current).Resources["PolicyNumberRegEx"].ToString();
                Match regexPolicyNumberResult = Regex.Match(PolicyNumberText, regexPolicyNumberRegex, RegexOptions.IgnoreCase);

                if (!regexPolicyNumberResult.Success || regexPolicyNumberResult.Captures.Count == 0)
                {
                    await DisplayAlertAsync("Error", InvalidPolicyNumberFormat, "Ok");
                    return;
                }

                // Group 0 is the whole match, so the search starts at 1 and stores the first
                // capture group that took part in the match. For example, with a pattern of two
                // alternative groups where only the second matches, the second group's value
                // becomes PolicyNumber.
                for (int groupIndex = 1; groupIndex < regexPolicyNumberResult.Groups.Count; groupIndex++)
                {
                    if (regexPolicyNumberResult.Groups[groupIndex].Success)
                    {
                        _forgotEmailInfo.PolicyNumber = regexPolicyNumberResult.Groups[groupIndex].Value;
                        break;
                    }
                }

                var result = await AccountProvider.ForgotEmail(_forgotEmailInfo);
                if (result == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (result.Status)
                {
                    case SubmitResultStatus.Success:
                        // Both the helper text and the date label depend on the account type the
                        // server reports.
                        this.HelperText = result.IsCommercialAccount ? "Thanks! Please enter the info below to make sure it's really your business." : "Thanks! Please enter the info below so we can make sure it's really you.";
                        this.DateQuestionText = result.IsCommercialAccount ? "Effective date" : "Date of birth";
                        this.DateAnswer = DateTime.Today;
                        this.IsCommercial = result.IsCommercialAccount;
                        this.IsPersonalLife = !this.IsCommercial;

                        // Swapping the frames moves the page to step two while keeping
                        // _forgotEmailInfo, which already holds the policy number.
                        ShouldVisibleForgotEmailFrame = false;
                        ShouldVisibleVerifyAccountFrame = true;
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        // A plain invalid submission only shows the server message and stays on
                        // the page; a locked policy ends the flow.
                        if (!result.IsPolicyLocked)
                        {
                            await DisplayAlertAsync("Error", result.Message, "Ok");
                            break;
                        }

                        // locked
                        await HandlePageMessageAsync("Too many failed attempts", result.Message);

                        ((App)Application.Current).LoadLoginPage(null);
                        // The login page is loaded first, then the navigation stack is popped, so
                        // this page is not left on the stack.
                        await _navigation.PopToRootAsync();
                        break;
                    case SubmitResultStatus.Error:
                        await HandlePageError();
                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Step two: validates the date and ZIP, fills the rest of _forgotEmailInfo and asks the
        /// server to verify the account.
        /// </summary>
        private async Task SubmitVerifyAccount()
        {
            IsBusy = true;
            try
            {
                var errorString = GetValidationResultStep2();
                if (!string.IsNullOrEmpty(errorString))
                {
                    await DisplayAlertAsync("Error", errorString, "Ok");
                    return;
                }

                if (IsCommercial)
                {
                    // The text is MM/DD with no year, so the current year is used: "07/15" entered
                    // in 2024 becomes 15 July 2024. A non-numeric part or an impossible day makes
                    // the parse or the DateTime constructor throw, which the catch below handles.
                    var date = EffectiveDateText.Split('/');
                    var effectiveDateTime = new DateTime(DateTime.Today.Year, int.Parse(date[0]), int.Parse(date[1]));
                    _forgotEmailInfo.BirthEffectiveDate = effectiveDateTime;
                }
                else
                {
                    // Personal accounts use the date picked in DateAnswer rather than typed text.
                    _forgotEmailInfo.BirthEffectiveDate = this.DateAnswer;
                }
                _forgotEmailInfo.ZipCode = this.ZipText;

                var result = await AccountProvider.VerifyAccount(_forgotEmailInfo);
                if (result == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (result.Status)
                {
                    case SubmitResultStatus.Error:
                        await HandlePageError();
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        if (!result.IsPolicyLocked)
                        {
                            await DisplayAlertAsync("Error", result.Message, "Ok");
                            break;
                        }

                        // locked
                        await HandlePageMessageAsync("Too many failed attempts", result.Message);
                        
                        ((App)Application.Current).LoadLoginPage(null);
                        await _navigation.PopToRootAsync();
                        break;
                    case SubmitResultStatus.Success:
                        // On success the server message is shown both as a toast and passed to the
                        // login page before returning to the root.
                        ShowToast(result.Message, 3000);
                        
                        ((App)Application.Current).LoadLoginPage(result.Message);
                        await _navigation.PopToRootAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        
        private async Task PolicyNumberHelpCommandClicked()
        {
            await _navigation.PushAsync(new PolicyNumberHelpPage());
        }

        /// <summary>
        /// Returns an empty string when valid; any non-empty result is shown as the error and stops
        /// submission.
        /// </summary>
        private string GetValidationResult()
        {
            if (String.IsNullOrWhiteSpace(PolicyNumberText) || !IsPolicyNumberEntered || !IsPolicyNumberValid)
            {
                return InvalidPolicyNumberFormat;
            }

            return String.Empty;
        }

        /// <summary>
        /// The date is checked only for commercial accounts and before the ZIP, so if both are
        /// missing the date message is the one shown.
        /// </summary>
        private string GetValidationResultStep2()
        {
            if (IsCommercial)
            {
                if (String.IsNullOrEmpty(EffectiveDateText) || !IsEffectiveDateEntered || !IsEffectiveDateValid)
                {
                    return "Effective date is required (MM/DD)";
                }
            }

            // The ZIP code is required for both account types.
            if (String.IsNullOrEmpty(ZipText) || !IsZipEntered || !IsZipValid)
            {
                return "Mailing ZIP code is required (numeric)";
            }

            return String.Empty;
        }
    }
}
