/*
 * Backs the profile screen of a Xamarin.Forms app. It copies a UserProfile into bindable
 * properties, and its commands send name and phone updates, password changes and pending-email
 * actions through AccountProvider. Every property setter ignores a value equal to the current one
 * and otherwise raises OnPropertyChanged, so bound views refresh only on real changes. The
 * constructor only wires commands and starts the biometric lookup; the profile fields stay empty
 * until PopulateFields runs. Each write action checks IsReadOnly, holds IsBusy around its awaited
 * call and maps the SubmitResultStatus to an alert or a toast, refetching the profile after a
 * successful save or cancel.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        /// <summary>
        /// The profile on display. RepopulatePageWithUpdatedProfile replaces it, while the phone
        /// and password flows write into this same object before passing it on, so the popup and
        /// UpdatePassword see those edits.
        /// </summary>
        UserProfile _userProfile;

        string _name;
        public string Name
        {
            get => _name;
            set
            {
                // Ordinal comparison means two nulls count as equal and raise nothing, while "a"
                // and "A" differ and do raise a change.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                OnPropertyChanged();
            }
        }

        bool _nameIsValid;
        /// <summary>
        /// Not set anywhere in this class; GetValidationResult rejects the name unless something
        /// outside sets this to true.
        /// </summary>
        public bool NameIsValid
        {
            get => _nameIsValid;
            set
            {
                if (_nameIsValid == value)
                    return;
                _nameIsValid = value;
                OnPropertyChanged();
            }
        }

        string _emailPlaceholderText;
        public string EmailPlaceholderText
        {
            get => _emailPlaceholderText;
            set
            {
                if (string.Equals(_emailPlaceholderText, value, StringComparison.Ordinal))
                    return;
                _emailPlaceholderText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only while the loaded profile has a pending email change, as set in PopulateFields.
        /// </summary>
        bool _emailControlsVisible;
        public bool EmailControlsVisible
        {
            get => _emailControlsVisible;
            set
            {
                if (_emailControlsVisible == value)
                    return;
                _emailControlsVisible = value;
                OnPropertyChanged();
            }
        }

        string _emailControlsVisibleMessage;
        /// <summary>
        /// Holds the pending-change sentence. When there is no pending change it keeps its old
        /// text, and EmailControlsVisible being false is what hides it.
        /// </summary>
        public string EmailMessage
        {
            get => _emailControlsVisibleMessage;
            set
            {
                if (string.Equals(_emailControlsVisibleMessage, value, StringComparison.Ordinal))
                    return;
                _emailControlsVisibleMessage = value;
                OnPropertyChanged();
            }
        }

        bool _touchIdToggle;
        /// <summary>
        /// Filled from the stored fingerprint preference by SetTouchIdPreference; TouchIdToggled
        /// writes the current value back.
        /// </summary>
        public bool TouchIdToggle
        {
            get => _touchIdToggle;
            set
            {
                if (_touchIdToggle == value)
                    return;
                _touchIdToggle = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reflects whether DeviceHelper reports a fingerprint sensor, set by the background task
        /// in SetTouchIdPreference.
        /// </summary>
        bool _showTouchIdLayout;
        public bool ShowTouchIdLayout
        {
            get => _showTouchIdLayout;
            set
            {
                if (_showTouchIdLayout == value)
                    return;
                _showTouchIdLayout = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set to "Touch ID", then replaced with "Face ID" when the App instance reports IsFaceId.
        /// </summary>
        string _touchIdTitle;
        public string TouchIdTitle
        {
            get => _touchIdTitle;
            set
            {
                if (string.Equals(_touchIdTitle, value, StringComparison.Ordinal))
                    return;
                _touchIdTitle = value;
                OnPropertyChanged();
            }
        }

        bool _showChangePasswordButton;
        /// <summary>
        /// Always the opposite of ShowChangePasswordLayout, because both are set together by
        /// ChangePasswordVisibleClicked and ChangePasswordCancelCommandClicked.
        /// </summary>
        public bool ShowChangePasswordButton
        {
            get => _showChangePasswordButton;
            set
            {
                if (_showChangePasswordButton == value)
                    return;
                _showChangePasswordButton = value;
                OnPropertyChanged();
            }
        }
        public Command ChangePasswordCommand { get; }
        bool _showChangePasswordLayout;
        public bool ShowChangePasswordLayout
        {
            get => _showChangePasswordLayout;
            set
            {
                if (_showChangePasswordLayout == value)
                    return;
                _showChangePasswordLayout = value;
                OnPropertyChanged();
            }
        }

        string _oldPassword;
        public string OldPassword
        {
            get => _oldPassword;
            set
            {
                if (string.Equals(_oldPassword, value, StringComparison.Ordinal))
                    return;
                _oldPassword = value;
                OnPropertyChanged();
            }
        }

        bool _oldPasswordIsValid;
        /// <summary>
        /// Like the other IsValid flags, this is not set in this class but is required to be true
        /// by GetValidationResultUpdatePassword.
        /// </summary>
        public bool OldPasswordIsValid
        {
            get => _oldPasswordIsValid;
            set
            {
                if (_oldPasswordIsValid == value)
                    return;
                _oldPasswordIsValid = value;
                OnPropertyChanged();
            }
        }

        string _newPassword;
        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (string.Equals(_newPassword, value, StringComparison.Ordinal))
                    return;
                _newPassword = value;
                OnPropertyChanged();
            }
        }

        bool _newPasswordIsValid;
        public bool NewPasswordIsValid
        {
            get => _newPasswordIsValid;
            set
            {
                if (_newPasswordIsValid == value)
                    return;
                _newPasswordIsValid = value;
                OnPropertyChanged();
            }
        }

        string _verifyPassowrd;
        public string VerifyPasssword
        {
            get => _verifyPassowrd;
            set
            {
                if (string.Equals(_verifyPassowrd, value, StringComparison.Ordinal))
                    return;
                _verifyPassowrd = value;
                OnPropertyChanged();
            }
        }

        string _confirmPassword;
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                    return;
                _confirmPassword = value;
                OnPropertyChanged();
            }
        }

        bool _confirmPasswordIsValid;
        public bool ConfirmPasswordIsValid
        {
            get => _confirmPasswordIsValid;
            set
            {
                if (_confirmPasswordIsValid == value)
                    return;
                _confirmPasswordIsValid = value;
                OnPropertyChanged();
            }
        }

        public Command ChangePasswordCancelCommand { get; }
        public Command ChangePasswordSubmitCommand { get; }

        string _mobilePhone;
        public string MobilePhone
        {
            get => _mobilePhone;
            set
            {
                if (string.Equals(_mobilePhone, value, StringComparison.Ordinal))
                    return;
                _mobilePhone = value;
                OnPropertyChanged();
            }
        }

        string _mobilePhoneChangeCommandText;
        /// <summary>
        /// Holds an enum name from PhoneVerificationAction (Add, Change or Verify), the same form
        /// that Enum.TryParse in PhoneChangeCommandClicked accepts.
        /// </summary>
        public string MobilePhoneChangeCommandText
        {
            get => _mobilePhoneChangeCommandText;
            set
            {
                if (string.Equals(_mobilePhoneChangeCommandText, value, StringComparison.Ordinal))
                    return;
                _mobilePhoneChangeCommandText = value;
                OnPropertyChanged();
            }
        }

        bool _showMobileRemove;
        /// <summary>
        /// True when a mobile number is on the profile, whether verified or not; false only when
        /// the number is blank.
        /// </summary>
        public bool ShowMobileRemove
        {
            get => _showMobileRemove;
            set
            {
                if (_showMobileRemove == value)
                    return;
                _showMobileRemove = value;
                OnPropertyChanged();
            }
        }

        string _homePhone;
        public string HomePhone
        {
            get => _homePhone;
            set
            {
                if (string.Equals(_homePhone, value, StringComparison.Ordinal))
                    return;
                _homePhone = value;
                OnPropertyChanged();
            }
        }

        string _homePhoneChangeCommandText;
        public string HomePhoneChangeCommandText
        {
            get => _homePhoneChangeCommandText;
            set
            {
                if (string.Equals(_homePhoneChangeCommandText, value, StringComparison.Ordinal))
                    return;
                _homePhoneChangeCommandText = value;
                OnPropertyChanged();
            }
        }

        bool _showHomeRemove;
        public bool ShowHomeRemove
        {
            get => _showHomeRemove;
            set
            {
                if (_showHomeRemove == value)
                    return;
                _showHomeRemove = value;
                OnPropertyChanged();
            }
        }

        public Command EmailChangeCommand { get; }
        public Command ResendEmailChangeCommand { get; }
        public Command CancelEmailChangeCommand { get; }
        public Command MobilePhoneChangeCommand { get; }
        public Command HomePhoneChangeCommand { get; }
        public Command SubmitCommand { get; }

        bool _changeCommandVisible;
        /// <summary>
        /// Hidden while an email change is pending, so a second change cannot be started before the
        /// first is resolved or cancelled.
        /// </summary>
        public bool ChangeCommandVisible
        {
            get => _changeCommandVisible;
            set
            {
                if (_changeCommandVisible == value)
                    return;
                _changeCommandVisible = value;
                OnPropertyChanged();
            }
        }

        bool _submitButtonEnabled;
        /// <summary>
        /// PopulateFields resets this to false on each fill; nothing in this class turns it back
        /// on.
        /// </summary>
        public bool SubmitButtonEnabled
        {
            get => _submitButtonEnabled;
            set
            {
                if (_submitButtonEnabled == value)
                    return;
                _submitButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        bool _hasLoaded;
        public bool HasLoaded
        {
            get => _hasLoaded;
            set
            {
                if (_hasLoaded == value)
                    return;
                _hasLoaded = value;
                OnPropertyChanged();
            }
        }

        string _nameProfileLabelText;
        public string NameProfileLabelText
        {
            get => _nameProfileLabelText;
            set
            {
                if (string.Equals(_nameProfileLabelText, value, StringComparison.Ordinal))
                    return;
                _nameProfileLabelText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Wires every command to its handler. It does not call PopulateFields, so the page must
        /// call that before the fields show any profile data.
        /// </summary>
        public ProfileViewModel(INavigation navigation, UserProfile userProfile) : base(navigation)
        {
            IsBusy = false;
            // Produces "PROFILE".
            PageDefaultTitle = "Profile".ToUpper();

            _userProfile = userProfile;

            // Starts a background task and returns at once, so the Touch ID properties may still
            // be unset when the constructor finishes.
            SetTouchIdPreference();

            ShowChangePasswordButton = true;
            ChangePasswordCommand = new Command(ChangePasswordVisibleClicked);
            ChangePasswordCancelCommand = new Command(ChangePasswordCancelCommandClicked);
            // Command takes a plain action here, so these async lambdas are never awaited by the
            // caller. Each handler therefore catches its own exceptions and clears IsBusy in
            // finally.
            ChangePasswordSubmitCommand = new Command(async () => await OnUpdatePasswordClicked());
            SubmitCommand = new Command(async () => await SubmitProfileUpdate());
            EmailChangeCommand = new Command(async () => await EmailChangeCommandClicked());
            ResendEmailChangeCommand = new Command(async () => await ResendEmailChangeClicked());
            CancelEmailChangeCommand = new Command(async () => await CancelEmailChangeClicked());
            // Both phone commands share one handler; the bound command parameter names the action
            // and the second argument fixes which phone is meant.
            MobilePhoneChangeCommand = new Command(async (commandParameter) => await PhoneChangeCommandClicked(commandParameter, PhoneVerificationType.Mobile));
            HomePhoneChangeCommand = new Command(async (commandParameter) => await PhoneChangeCommandClicked(commandParameter, PhoneVerificationType.Home));
        }

        /// <summary>
        /// Copies the stored profile into the bound properties and derives the button texts and
        /// visibility flags. With a null profile every field keeps its old value and only
        /// SubmitButtonEnabled is reset.
        /// </summary>
        public void PopulateFields()
        {
            if (_userProfile != null)
            {
                Name = _userProfile.Name;
                EmailPlaceholderText = _userProfile.Email;
                MobilePhone = _userProfile.MobilePhone;
                HomePhone = _userProfile.HomePhone;

                // Inverse of the pending flag: a pending change hides the change command and shows
                // the email message controls instead.
                ChangeCommandVisible = !_userProfile.HasPendingEmailChange;

                if (_userProfile.HasPendingEmailChange)
                {
                    EmailControlsVisible = true;
                    EmailMessage = "Email address change to " + _userProfile.PendingEmailAddress + ". It is pending your verification.";
                }
                else
                {
                    EmailControlsVisible = false;
                }

                // Three mobile states. A verified number gives Change plus Remove; a blank number
                // gives Add without Remove; a number that is present but unverified gives Verify
                // plus Remove. For example, an unverified "555" shows "Verify".
                if (_userProfile.HasVerifiedMobileNumber)
                {
                    MobilePhoneChangeCommandText = PhoneVerificationAction.Change.ToString();
                    ShowMobileRemove = true;
                }
                else if (string.IsNullOrWhiteSpace(_userProfile.MobilePhone))
                {
                    MobilePhoneChangeCommandText = PhoneVerificationAction.Add.ToString();
                    ShowMobileRemove = false;
                }
                else
                {
                    MobilePhoneChangeCommandText = PhoneVerificationAction.Verify.ToString();
                    ShowMobileRemove = true;
                }

                // The home phone has no verification step, so only two states exist: blank gives
                // Add with no Remove, otherwise Change with Remove.
                ShowHomeRemove = !string.IsNullOrWhiteSpace(_userProfile.HomePhone);
                HomePhoneChangeCommandText = string.IsNullOrWhiteSpace(_userProfile.HomePhone) ? PhoneVerificationAction.Add.ToString() : PhoneVerificationAction.Change.ToString();

                NameProfileLabelText = _userProfile.GreetingNameLabelText;
            }

            // Runs even when the profile is null, so the submit button starts disabled after every
            // fill.
            SubmitButtonEnabled = false;
        }

        /// <summary>
        /// Opens the separate change-email page, unless the session is read-only.
        /// </summary>
        async Task EmailChangeCommandClicked()
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            await _navigation.PushAsync(new ChangeEmailPage());
        }

        /// <summary>
        /// Turns the command parameter into a PhoneVerificationAction and opens the phone
        /// verification popup for the given phone type. Mobile adds and changes push the alerts
        /// page once the popup reports success.
        /// </summary>
        async Task PhoneChangeCommandClicked(object actionParameter, PhoneVerificationType phoneType)
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;

            try
            {
                // A non-string parameter becomes null through "as", TryParse then fails and the
                // ArgumentException goes to the catch below as a general error. The match ignores
                // case, so "verify" parses as Verify.
                if (!Enum.TryParse(actionParameter as string, true, out PhoneVerificationAction actionTaken))
                    throw new ArgumentException("Invalid phone verification action");

                // Seed the UserProfile Phone field if they don't
                // already have a verified mobile number and they are about to 
                // verify one so that the GenerateVerificationCode call works.
                if (phoneType == PhoneVerificationType.Mobile)
                {
                    // Copies the number currently typed in MobilePhone, saved or not, into both
                    // profile fields. This way the popup verifies the number shown on screen.
                    if (actionTaken == PhoneVerificationAction.Verify && !_userProfile.HasVerifiedMobileNumber)
                    {
                        _userProfile.MobilePhone = MobilePhone;
                        _userProfile.MobileNumberVerify = _userProfile.MobilePhone;
                    }
                }

                var phonePopup = new PhoneVerificationPopup(_userProfile, phoneType, actionTaken);

                // Only mobile actions other than Remove get a follow-up. Home-phone actions and
                // removals just show the popup.
                if (phoneType == PhoneVerificationType.Mobile && actionTaken != PhoneVerificationAction.Remove)
                {
                    phonePopup.OnSuccess = () =>
                    {
                        _navigation.PushAsync(new AlertsPage(_userProfile));
                    };
                }

                // Show the popup
                await _navigation.PushPopupAsync(phonePopup);
            }
            catch (Exception ex)
            {
                await HandlePageError(AppMessages.Error_General, ex);
            }
            finally
            {
                // Runs as soon as the popup has been pushed, not when it closes, so the busy state
                // does not cover the user's time in the popup.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks the server to drop the pending email change, then refetches and redraws the profile
        /// on success.
        /// </summary>
        async Task CancelEmailChangeClicked()
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;

            try
            {
                TrackEvent("Cancel Pending Email Change Clicked");

                var result = await AccountProvider.CancelEmailChange();
                // A null result leaves before the switch; finally still clears IsBusy.
                if (result == null)
                {
                    HandlePageError(null);
                    return;
                }

                // Only these three statuses are handled; any other status shows nothing to the
                // user.
                switch (result.Status)
                {
                    case SubmitResultStatus.Error:
                        {
                            await HandlePageError(AppMessages.Error_General, null);
                            break;
                        }
                    case SubmitResultStatus.InvalidSubmission:
                        {
                            await DisplayAlertAsync("Error", result.Message, "Ok");
                            break;
                        }
                    case SubmitResultStatus.Success:
                        ShowToast("Your pending activity has been cancelled.", 3000);
                        // Refetches the profile so the pending flag clears and the email controls
                        // and change command swap back.
                        await RepopulatePageWithUpdatedProfile();

                        break;
                }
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
        /// Asks the server to send the email-change verification again. Unlike cancel, success only
        /// shows a toast and does not refresh the profile.
        /// </summary>
        async Task ResendEmailChangeClicked()
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;

            try
            {
                TrackEvent("Resend Email Change Verification Clicked");

                var result = await AccountProvider.ResendEmailChange();
                if (result == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (result.Status)
                {
                    case SubmitResultStatus.Error:
                        {
                            await HandlePageError(AppMessages.Error_General, null);
                            break;
                        }
                    case SubmitResultStatus.InvalidSubmission:
                        {
                            await DisplayAlertAsync("Error", result.Message, "Ok");
                            break;
                        }
                    case SubmitResultStatus.Success:
                        {
                            ShowToast("Resending the verification code please check your messages.", 3000);
                            break;
                        }
                }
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
        /// Replaces the stored profile with a fresh copy from AccountProvider and refills the
        /// fields. If GetProfile returns null, PopulateFields changes nothing but the submit flag.
        /// An exception here goes to the calling handler's catch.
        /// </summary>
        public async Task RepopulatePageWithUpdatedProfile()
        {
            _userProfile = await AccountProvider.GetProfile();

            PopulateFields();
        }

        /// <summary>
        /// Validates the name, then sends the name and both phones to UpdateProfile.
        /// </summary>
        async Task SubmitProfileUpdate()
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;
            try
            {
                TrackEvent("Update Profile Save Clicked");

                // An empty string means the input passed; any other text is the message shown to
                // the user.
                var result = GetValidationResult();

                if (!string.IsNullOrEmpty(result))
                {
                    await DisplayAlertAsync("Error", result, "Ok");
                    return;
                }

                // A new object with only these three fields is sent. Email and verification data
                // are left out, since email changes go through their own page.
                var userProfile = new UserProfile
                {
                    Name = Name,
                    HomePhone = HomePhone,
                    MobilePhone = MobilePhone,
                };

                var updateProfileResult = await AccountProvider.UpdateProfile(userProfile);
                if (updateProfileResult == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (updateProfileResult.Status)
                {
                    case SubmitResultStatus.Error:
                        {
                            await HandlePageError(AppMessages.Error_General, null);
                            break;
                        }
                    case SubmitResultStatus.InvalidSubmission:
                        {
                            await DisplayAlertAsync("Error", updateProfileResult.Message, "Ok");
                            break;
                        }
                    case SubmitResultStatus.Success:
                        {
                            ShowToast(Theme.Info.Message_ProfileUpdateSuccess, 3000);
                            // Reloads from the server rather than keeping the local edits, so the
                            // page shows the stored values and recomputes the phone button states.
                            await RepopulatePageWithUpdatedProfile();
                            break;
                        }
                }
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

        string GetValidationResult()
        {
            // A non-blank name still fails unless NameIsValid is true.
            if (string.IsNullOrWhiteSpace(Name) || !NameIsValid) return "Name is required";
            return string.Empty;
        }

        /// <summary>
        /// Validates the three password fields and sends them with the shared profile. On success
        /// it clears the fields and collapses the password layout.
        /// </summary>
        async Task OnUpdatePasswordClicked()
        {
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;
            try
            {
                TrackEvent("Update Password Save Clicked");

                var result = GetValidationResultUpdatePassword();

                if (!string.IsNullOrEmpty(result))
                {
                    await DisplayAlertAsync("Error", result, "Ok");
                    return;
                }

                // The passwords are written onto the shared profile object, because UpdatePassword
                // takes that whole profile as its argument.
                _userProfile.PasswordCurrent = OldPassword;
                _userProfile.PasswordNew = NewPassword;
                _userProfile.PasswordVerify = ConfirmPassword;

                var updatePasswordResult = await AccountProvider.UpdatePassword(_userProfile);
                if (updatePasswordResult == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (updatePasswordResult.Status)
                {
                    // Unlike the other handlers, an Error status here shows the server's own
                    // message instead of the general error text.
                    case SubmitResultStatus.Error:
                        {
                            await DisplayAlertAsync("Error", updatePasswordResult.Message, "Ok");
                            break;
                        }
                    case SubmitResultStatus.InvalidSubmission:
                        {
                            await DisplayAlertAsync("Error", updatePasswordResult.Message, "Ok");
                            break;
                        }
                    case SubmitResultStatus.Success:
                        {
                            ShowToast("Password updated", 3000);
                            // The fields are cleared only on success; after a failure they keep
                            // what the user typed, so it can be corrected.
                            OldPassword = string.Empty;
                            NewPassword = string.Empty;
                            ConfirmPassword = string.Empty;
                            // Reuses the cancel handler to hide the layout and show the
                            // change-password button again.
                            ChangePasswordCancelCommandClicked();
                            break;
                        }
                }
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
        /// Returns the first failing rule, checked in order: required fields, the exclusion
        /// pattern, the strength pattern, then the match. For example, an empty current password
        /// reports "Current password is required" even when the new passwords differ.
        /// </summary>
        string GetValidationResultUpdatePassword()
        {
            if (string.IsNullOrWhiteSpace(OldPassword) || !OldPasswordIsValid) return "Current password is required";
            if (string.IsNullOrWhiteSpace(NewPassword) || !NewPasswordIsValid) return "New password is required";
            if (string.IsNullOrWhiteSpace(ConfirmPassword) || !ConfirmPasswordIsValid) return "Confirm new password is required";

            // Both patterns come from the application's resource dictionary. A missing key makes
            // this throw, and OnUpdatePasswordClicked reports that as a general error.
            var exclusionsText = Xamarin.Forms.Application.Current.Resources["PasswordExclusionsRegEx"].ToString();
            var exclusionsPasswordRegex = new Regex(exclusionsText);
            // The password must match this pattern to pass. Match succeeds on a match anywhere in
            // the string, so the pattern's own anchors decide whether the whole password is
            // checked.
            if (!exclusionsPasswordRegex.Match(NewPassword).Success) return "\"< >\" are not valid characters";

            var regText = Xamarin.Forms.Application.Current.Resources["PasswordRegEx"].ToString();
            var passwordRegex = new Regex(regText);
            // The rule text in this message is fixed here; only the resource pattern decides what
            // is actually accepted.
            if (!passwordRegex.Match(NewPassword).Success) return "The password must have 10 characters, 1 uppercase, 1 lowercase, 1 special character, and 1 number";

            // Checked last with ordinal string equality, after both pattern checks have passed on
            // NewPassword.
            if (NewPassword != ConfirmPassword) return "New password and confirm password must match";

            return string.Empty;
        }

        /// <summary>
        /// Runs the preference and sensor lookups on a thread-pool task so the constructor does not
        /// wait for them. Errors are caught inside the task and passed to HandlePageError.
        /// </summary>
        void SetTouchIdPreference()
        {
            Task.Run(async () =>
            {
                try
                {
                    // A null preference, meaning none saved, counts as off.
                    TouchIdToggle = await _preferenceService.IsFingerprintPreferenceEnabled() ?? false;
                    ShowTouchIdLayout = await DeviceHelper.HasFingerprintSensor();
                    TouchIdTitle = "Touch ID";

                    // The title is first set to "Touch ID", so this check only ever switches it to
                    // "Face ID".
                    if (((App)Application.Current).IsFaceId) TouchIdTitle = "Face ID";
                }
                catch (Exception ex)
                {
                    HandlePageError(ex);
                }
            });
        }

        /// <summary>
        /// In read-only mode the preference is not saved, but TouchIdToggle keeps the new value
        /// that the binding already set.
        /// </summary>
        public void TouchIdToggled()
        {
            if (IsReadOnly)
                return;

            _preferenceService.SaveFingerprintPreference(TouchIdToggle);
        }

        /// <summary>
        /// Shows the password form and hides the button that opened it.
        /// </summary>
        void ChangePasswordVisibleClicked()
        {
            ShowChangePasswordLayout = true;
            ShowChangePasswordButton = false;
        }

        /// <summary>
        /// Hides the password form and brings the button back. It leaves the password fields as
        /// they are, so reopening the form shows what was typed.
        /// </summary>
        void ChangePasswordCancelCommandClicked()
        {
            ShowChangePasswordLayout = false;
            ShowChangePasswordButton = true;
        }
    }
}
