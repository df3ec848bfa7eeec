/*
 * Handles the create-login step of registration. It shows the insured's details and takes an
 * e-mail and password. On Next it copies them into the shared RegistrationCustomerInfo, validates
 * them with AccountProvider and registers the account only when validation succeeds. When the
 * check fails, an already-registered e-mail leads to the failure page and every other failure
 * shows an alert.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Registration;
using TorleLin.Views;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Last registration step: the new login's e-mail and password are checked by the service,
    /// then the account is registered.
    /// </summary>
    public class RegistrationCreateLoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Filled by the earlier steps; this class writes Email and Password into it and passes the
        /// same object on to the next page.
        /// </summary>
        private readonly RegistrationCustomerInfo _info;

        public string InsuredName => _info.InsuredName;
        public bool IsCommercial => _info.IsCommercial;
        public string Company => AppSelectOptions?.CompanyName;
        public string CustomerCarePhoneNumber => AppSelectOptions == null ? null : GetDomainPhone(PhoneType.CustomerCare)?.Phone;

        public string Email { get; set; }
        public bool IsEmailValid { get; set; }
        public string Password { get; set; }
        public bool IsPasswordValid { get; set; }
        public string ConfirmPassword { get; set; }
        public bool IsConfirmPasswordValid { get; set; }
        /// <summary>
        /// Needs all three flags and an exact, case-sensitive match of the two passwords; nothing
        /// in this class assigns the flags.
        /// </summary>
        public bool IsFormValid => IsEmailValid && IsPasswordValid && IsConfirmPasswordValid && Password == ConfirmPassword;

        public ICommand NextCommand { get; }
        public ICommand PhoneNumberTappedCommand { get; }

        public RegistrationCreateLoginViewModel(INavigation navigation, RegistrationCustomerInfo customerInfo) : base(navigation)
        {
            PageDefaultTitle = "Create Account".ToUpper();
            _info = customerInfo;
            NextCommand = new Command(async () => await NextCommandClicked());
            PhoneNumberTappedCommand = new Command(() => CallPhoneNumber(CustomerCarePhoneNumber));
        }

        private async Task NextCommandClicked()
        {
            IsBusy = true;
            try
            {
                // Only the e-mail is trimmed; the password is copied unchanged.
                _info.Email = Email?.Trim();
                _info.Password = Password;
                var check = await AccountProvider.ValidateLoginInfo(_info);
                // Any non-success status stops here, so Register never runs with a login that
                // failed the check.
                if (check.Status != SubmitResultStatus.Success)
                {
                    if (check.IsAlreadyRegistered)
                        await _navigation.PushAsync(new RegistrationFailed(RegistrationFailedViewModel.RegistrationFailReason.AlreadyExists, _info.Email));
                    else
                        await DisplayAlertAsync("Error", check.Message, "Ok");
                    return;
                }

                // The event is tracked after validation passes and before Register is called, so
                // it counts attempts, not completed registrations.
                TrackEvent("Register User Submitted");
                var result = await AccountProvider.Register(_info);
                if (result.Status == SubmitResultStatus.Success)
                    await _navigation.PushAsync(new RegistrationCompletePage(_info));
                else
                    await DisplayAlertAsync("Error", result.Message, "Ok");
            }
            catch (Exception ex)
            {
                // Exceptions from validation, registration or navigation all reach the shared
                // handler, and the finally block still clears busy.
                await HandlePageError(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
