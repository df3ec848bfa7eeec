/*
 * Lets the user change the email on one paperless entry of their profile. The view sets the two
 * emails and their validity flags, and IsFormValid is recomputed from them. SubmitCommand
 * validates the fields, updates the matching entry by Number, and submits the whole profile. On
 * success it shows a toast, sends a change message and leaves the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using Xamarin.Forms;
namespace TorleLin.ViewModels
{
    public class PaperlessEmailChangeViewModel : BaseViewModel
    {
        /// <summary>
        /// The full profile is submitted, but only the entry matching _itemPaperlessSettings.Number
        /// is changed.
        /// </summary>
        private UserProfile _userProfile;
        private ItemPaperlessSettings _itemPaperlessSettings;

        private string _email;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value;
                // IsFormValid has no backing field, so every input it depends on raises a
                // notification for it as well.
                this.OnPropertyChanged("IsFormValid");
                this.OnPropertyChanged("Email");
            }
        }

        private bool _isEmailValid;
        /// <summary>
        /// No method in this class assigns this flag; it holds whatever value was last set through
        /// the property.
        /// </summary>
        public bool IsEmailValid
        {
            get
            {
                return _isEmailValid;
            }
            set
            {
                if (_isEmailValid == value) return;
                _isEmailValid = value;
                this.OnPropertyChanged("IsFormValid");
                this.OnPropertyChanged("IsEmailValid");
            }
        }

        private string _confirmEmail;
        public string ConfirmEmail
        {
            get
            {
                return _confirmEmail;
            }
            set
            {
                if (string.Equals(_confirmEmail, value, StringComparison.Ordinal)) return;
                _confirmEmail = value;
                this.OnPropertyChanged("IsFormValid");
                this.OnPropertyChanged("ConfirmEmail");
            }
        }

        private bool _isConfirmEmailValid;
        public bool IsConfirmEmailValid
        {
            get
            {
                return _isConfirmEmailValid;
            }
            set
            {
                if (_isConfirmEmailValid == value) return;
                _isConfirmEmailValid = value;
                this.OnPropertyChanged("IsFormValid");
                this.OnPropertyChanged("IsConfirmEmailValid");
            }
        }

        public Command SubmitCommand { get; }

        public bool IsFormValid
        {
            get
            {
                // All three must hold. For example, two valid emails that differ in case still
                // fail, because the == comparison is case-sensitive.
                return IsEmailValid && IsConfirmEmailValid && ConfirmEmail == Email;
            }
        }

        public PaperlessEmailChangeViewModel(INavigation navigation, UserProfile userProfile, ItemPaperlessSettings currentItemPaperlessSettings) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Change Email".ToUpper();
            _userProfile = userProfile;
            _itemPaperlessSettings = currentItemPaperlessSettings;
            // The command is not tied to IsFormValid, so it can always run; ValidateEmailFields is
            // the check that actually guards the submit.
            SubmitCommand = new Command(async () => await SubmitProfileUpdate());
        }

        async Task SubmitProfileUpdate()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Update Email Save Clicked");

                // When validation fails, the method returns, and the finally block still clears
                // IsBusy.
                if (!await ValidateEmailFields())
                    return;

                if (!string.IsNullOrEmpty(ConfirmEmail) && !string.IsNullOrEmpty(Email))
                {
                    // Matches on Number. If no entry matches, the profile is submitted with no
                    // email change.
                    var itemPaperlessSettings = _userProfile.PaperlessSettings.FirstOrDefault(x => x.Number == _itemPaperlessSettings.Number);
                    if (itemPaperlessSettings != null)
                        itemPaperlessSettings.AccountEmail = Email;
                }

                var response = await AccountProvider.UpdatePaperlessSettings(_userProfile);
                if (response == null)
                {
                    HandlePageError();
                    return;
                }

                // Only these three statuses are handled; any other status leaves the page as it
                // is, with no message.
                switch (response.Status)
                {
                    case SubmitResultStatus.Error:
                        await HandlePageError();
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        await DisplayAlertAsync("Error", response.Message, "Ok");
                        break;
                    case SubmitResultStatus.Success:
                        ShowToast(Theme.Info.Message_PaperlessUpdateSuccess, 3000);
                        // Subscribers must use the same sender type, string, and the message name
                        // "EmailChanged" to receive this.
                        MessagingCenter.Send<string>("PaperLessPage", "EmailChanged");
                        // Popping only after the toast and message lets the previous page react to
                        // the change.
                        await _navigation.PopAsync();
                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(default(AppMessages), ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task<bool> ValidateEmailFields()
        {
            if (string.IsNullOrEmpty(Email) || !IsEmailValid)
            {
                await this.DisplayAlertAsync("Error", "Email address must be in standard format", "Ok");
                return false;
            }
            else if (string.IsNullOrEmpty(ConfirmEmail) || !IsConfirmEmailValid)
            {
                await this.DisplayAlertAsync("Error", "Verify email address must be in standard format", "Ok");
                return false;
            }
            else if (ConfirmEmail != Email)
            {
                await this.DisplayAlertAsync("Error", "Email addresses do not match", "Ok");
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
