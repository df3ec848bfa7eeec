/*
 * Collects a new password and its confirmation for an expired password and submits them through
 * AccountProvider.UpdatePassword on the user profile given to the constructor. The Password and
 * ConfirmPassword setters also raise change notifications for the computed DoPasswordsMatch and
 * IsFormValid, and the two validity flags do the same for IsFormValid, so bound views re-read
 * them. NextCommand runs NextCommandClicked. That method copies both fields onto the profile,
 * awaits the update and branches on the returned status. IsBusy stays true for the whole
 * submission and is reset in a finally block.
 */
namespace TorleLin.ViewModels
{
    using TorleLin.Contracts.MyAccount;
    using TorleLin.UI;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class SetPasswordViewModel : BaseViewModel
    {
        #region Variables

        private readonly UserProfile _userProfile;
        
        private string _password;
        private string _confirmPassword;
        private bool _isPasswordValid;
        private bool _isConfirmPasswordValid;
        private ICommand _nextCommand;

        #endregion Variables

        #region Properties and Commands        
        public string Password
        {
            get => _password;
            set
            {
                // The ordinal comparison skips notifications when the text is unchanged, and
                // assigning null over null also returns here.
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }
                _password = value;

                // DoPasswordsMatch and IsFormValid are computed and have no setters to raise their
                // own events, so without these calls bound views would keep stale values.
                OnPropertyChanged(nameof(DoPasswordsMatch));
                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged(nameof(Password));
            }
        }
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if (string.Equals(_confirmPassword, value, StringComparison.Ordinal))
                {
                    return;
                }
                _confirmPassword = value;

                OnPropertyChanged(nameof(DoPasswordsMatch));
                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged(nameof(ConfirmPassword));
            }
        }
        public bool IsPasswordValid
        {
            get => _isPasswordValid;
            set
            {
                if (_isPasswordValid == value)
                {
                    return;
                }
                _isPasswordValid = value;

                // IsFormValid reads this flag, so it must be re-announced whenever the flag flips.
                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged(nameof(IsPasswordValid));
            }
        }
        public bool IsConfirmPasswordValid
        {
            get => _isConfirmPasswordValid;
            set
            {
                if (_isConfirmPasswordValid == value)
                {
                    return;
                }
                _isConfirmPasswordValid = value;

                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged(nameof(IsConfirmPasswordValid));
            }
        }
        /// <summary>
        /// A null or empty Password never matches, so two empty fields count as a mismatch; "abc"
        /// against "abc" matches, but "abc" against "ABC" does not, because string == is
        /// case-sensitive.
        /// </summary>
        public bool DoPasswordsMatch => !string.IsNullOrEmpty(Password) && Password == ConfirmPassword;
        
        public ICommand NextCommand
        {
            get => _nextCommand;
            private set
            {
                if (Equals(_nextCommand, value))
                {
                    return;
                }
                _nextCommand = value;

                OnPropertyChanged(nameof(NextCommand));
            }
        }

        /// <summary>
        /// All three conditions must hold; for example, both flags true with "abc" and "abd" still
        /// gives false.
        /// </summary>
        public bool IsFormValid => IsPasswordValid && IsConfirmPasswordValid && DoPasswordsMatch;

        #endregion Properties and Commands

        #region Methods

        public SetPasswordViewModel(INavigation navigation, UserProfile customerInfo) : base(navigation)
        {
            PageDefaultTitle = "Password expired".ToUpper();
            IsBusy = false;
            _userProfile = customerInfo;

            // The Command does not await the lambda, so NextCommandClicked relies on its own
            // try/catch for errors.
            NextCommand = new Command(async () => { await NextCommandClicked(); });
        }

        private async Task NextCommandClicked()
        {
            IsBusy = true;
            try
            {
                // Both values are written onto the shared profile object before the call, so they
                // remain on it even if the update fails.
                _userProfile.PasswordNew = Password;
                _userProfile.PasswordVerify = ConfirmPassword;
                SubmitResult response = await AccountProvider.UpdatePassword(_userProfile);
                // A null response is treated as a page error without looking at any status.
                if (response == null)
                {
                    HandlePageError();
                    return;
                }
                // Any status other than the three listed falls through with no feedback to the
                // user.
                switch (response.Status)
                {
                    case SubmitResultStatus.InvalidSubmission:
                        await DisplayAlertAsync("Error", response.Message, "Ok");
                        break;

                    case SubmitResultStatus.Error:
                        await DisplayAlertAsync("Error", response.Message, "Ok");
                        break;

                    case SubmitResultStatus.Success:
                        // On success a toast is shown, the login page is loaded with the profile's
                        // email, and the navigation stack is popped back to its root.
                        ShowToast("Password updated", 3000);

                        ((App)Application.Current).LoadLoginPage(_userProfile.Email);                                              
                        await _navigation.PopToRootAsync(animated: true);

                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(ex: ex);
            }
            finally
            {
                // Runs on every path, including the early return for a null response, so the page
                // never stays busy.
                IsBusy = false;
            }
        }

        #endregion Methods
    }
}
