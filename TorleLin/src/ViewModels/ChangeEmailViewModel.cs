/*
 * Drives the change-email form. Email, ConfirmEmail and the two validity flags are public and set
 * from outside, and this class only reads them. SubmitCommand checks them before any call to the
 * account service, sends the new address through AccountProvider.UpdateEmail and reacts to the
 * returned status. A failed check shows an alert and stops the submit. CancelCommand pops the page
 * without saving.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ChangeEmailViewModel : BaseViewModel
    {
        private string _warningText;
        public string WarningText
        {
            get { return this._warningText; }
            set
            {
                if (string.Equals(this._warningText, value, StringComparison.Ordinal)) { return; }
                this._warningText = value;
                OnPropertyChanged();
            }
        }

        private string _email;
        public string Email
        {
            get { return this._email; }
            set
            {
                if (string.Equals(this._email, value, StringComparison.Ordinal)) { return; }
                this._email = value;
                OnPropertyChanged();
            }
        }

        private bool _isEmailValid;
        /// <summary>
        /// Nothing in this class sets this flag, so ValidateEmailFields relies on whatever value
        /// was assigned from outside.
        /// </summary>
        public bool IsEmailValid
        {
            get { return _isEmailValid; }
            set
            {
                if (_isEmailValid == value) { return; }
                _isEmailValid = value;
                OnPropertyChanged();
            }
        }

        private string _confirmEmail;
        public string ConfirmEmail
        {
            get { return this._confirmEmail; }
            set
            {
                if (string.Equals(this._confirmEmail, value, StringComparison.Ordinal)) { return; }
                this._confirmEmail = value;
                OnPropertyChanged();
            }
        }

        private bool _isConfirmEmailValid;
        public bool IsConfirmEmailValid
        {
            get { return _isConfirmEmailValid; }
            set
            {
                if (_isConfirmEmailValid == value) { return; }
                _isConfirmEmailValid = value;
                OnPropertyChanged();
            }
        }

        public Command CancelCommand { get; }
        public Command SubmitCommand { get; }

        private bool _enableSubmitCommand;
        public bool EnableSubmitCommand
        {
            get { return _enableSubmitCommand; }
            set
            {
                if (_enableSubmitCommand == value) { return; }
                _enableSubmitCommand = value;
                OnPropertyChanged();
            }
        }

        public ChangeEmailViewModel(INavigation navigation)
              : base(navigation)
        {
            IsBusy = false;

            PageDefaultTitle = "Change email".ToUpper();
            WarningText = "Please note that changing this email address will also change the email you use to login to your account.  You will have to verify this change within 72 hours in order to make it permanent.";

            SubmitCommand = new Command(async () => await SubmitProfileUpdate());
            CancelCommand = new Command(async () => await CancelCommandClicked());
        }

        /// <summary>
        /// The early returns still run the finally block, so IsBusy is cleared on every path.
        /// </summary>
        private async Task SubmitProfileUpdate()
        {
            IsBusy = true;
            var updateUserProfile = new UserProfile();

            try
            {
                TrackEvent("Update Email Save Clicked");

                // A false result means an alert has already been shown, so nothing is sent.
                var fieldsAreValid = await ValidateEmailFields();
                if (fieldsAreValid == false)
                    return;

                if (!string.IsNullOrEmpty(ConfirmEmail) && !string.IsNullOrEmpty(Email))
                {
                    updateUserProfile.EmailVerify = ConfirmEmail;
                    updateUserProfile.Email = Email;
                }

                var result = await AccountProvider.UpdateEmail(updateUserProfile);
                // A null result from the service is reported as an error with no exception
                // attached.
                if (result == null)
                {
                    HandlePageError(null);
                    return;
                }

                // A status other than these three falls through with no message, which leaves the
                // user on the form.
                switch (result.Status)
                {
                    case SubmitResultStatus.InvalidSubmission:
                        await HandlePageError(AppMessages.Error_General, null);
                        break;
                    case SubmitResultStatus.Error:
                        await DisplayAlertAsync("Error", result.Message, "Ok");
                        break;
                    case SubmitResultStatus.Success:
                        // Only success leaves the page. Both error cases keep the form and its
                        // contents so the user can try again.
                        ShowToast(Theme.Info.Message_EmailUpdateSuccess, 3000);
                        await _navigation.PopAsync();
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
        /// The checks run in order and stop at the first failure, so at most one alert appears.
        /// Email is checked first for being empty or flagged invalid, then ConfirmEmail the same
        /// way, then the two are compared. The comparison is ordinal and case-sensitive, so two
        /// addresses that differ only in letter case are reported as not matching.
        /// </summary>
        private async Task<bool> ValidateEmailFields()
        {
            if (string.IsNullOrEmpty(Email) || !IsEmailValid)
            {
                await DisplayAlertAsync("Error", "Email address must be in standard format", "Ok");
                return false;
            }

            if (string.IsNullOrEmpty(ConfirmEmail) || !IsConfirmEmailValid)
            {
                await DisplayAlertAsync("Error", "Verify email address must be in standard format", "Ok");
                return false;
            }

            if (ConfirmEmail != Email)
            {
                await DisplayAlertAsync("Error", "Email addresses do not match", "Ok");
                return false;
            }

            return true;
        }

        private async Task CancelCommandClicked()
        {
            await _navigation.PopAsync();
        }
    }
}
