/*
 * Backs the registration failure page. The reason given at construction picks which text block,
 * header, button text and image class show, and it also picks where the close command navigates.
 * For AlreadyExists the stored e-mail is handed to the login page before the stack pops to its
 * root. For every other reason only the current page is popped.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Tells why a registration could not go on. An existing account leads to the login page with
    /// its e-mail; the other reasons go back to the form to try again.
    /// </summary>
    public class RegistrationFailedViewModel : BaseViewModel
    {
        public enum RegistrationFailReason { NotFound, NotValid, NotVerified, AlreadyExists }

        private readonly RegistrationFailReason _reason;
        private readonly string _email;

        /// <summary>
        /// For each declared reason, exactly one of these four flags is true.
        /// </summary>
        public bool ShowNotFound => _reason == RegistrationFailReason.NotFound;
        public bool ShowNotValid => _reason == RegistrationFailReason.NotValid;
        public bool ShowNotVerified => _reason == RegistrationFailReason.NotVerified;
        public bool ShowAlreadyExists => _reason == RegistrationFailReason.AlreadyExists;
        public string HeaderText => ShowAlreadyExists ? "You already have an account" : "We couldn't verify your policy";
        public string NotFoundText => "We couldn't find a policy with that number. Please check it and try again.";
        /// <summary>
        /// A null or empty e-mail falls back to the wording without an address.
        /// </summary>
        public string ExistingText => string.IsNullOrEmpty(_email)
            ? "An account is already registered for this policy. Log in or reset your password."
            : $"An account is already registered with {_email}. Log in or reset your password.";
        public string ButtonText => ShowAlreadyExists ? "Log in" : "Try again";
        public string ImageClass => ShowAlreadyExists ? "RegistrationExistsImage" : "RegistrationFailedImage";
        public string CustomerCarePhoneNumber => AppSelectOptions == null ? null : GetDomainPhone(PhoneType.CustomerCare)?.Phone;

        public ICommand CloseCommand { get; }
        public ICommand PhoneNumberTappedCommand { get; }

        public RegistrationFailedViewModel(INavigation navigation, RegistrationFailReason reason, string email) : base(navigation)
        {
            PageDefaultTitle = "Create Account".ToUpper();
            _reason = reason;
            _email = email;
            CloseCommand = new Command(async () => await CloseCommandClicked());
            PhoneNumberTappedCommand = new Command(() => CallPhoneNumber(CustomerCarePhoneNumber));
        }

        private async Task CloseCommandClicked()
        {
            // The e-mail is handed to LoadLoginPage first, and only then are the registration
            // pages popped off the stack.
            if (ShowAlreadyExists)
            {
                ((App)Application.Current).LoadLoginPage(_email);
                await _navigation.PopToRootAsync();
            }
            else
            {
                await _navigation.PopAsync();
            }
        }
    }
}
