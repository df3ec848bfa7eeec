/*
 * Loads a fixed set of contact phone numbers into bindable properties once, during construction,
 * so a phone contact page can show them and react to taps. Each property setter drops a value that
 * is ordinal-equal to the stored one, and otherwise stores it and raises a change notification
 * named after the property. The constructor clears the busy flag and sets an upper-cased title,
 * then PopulateContactUsPhoneNumbers fills every number by PhoneType lookup and sets the footer,
 * roadside and login state. Taps on a number go through PhoneNumberCommand to ContactClicked and
 * on to CallPhoneNumber, and the login command pops navigation back to the root page.
 */
using Xamarin.Forms;
using TorleLin.Contracts.MyAccount;
using System.Threading.Tasks;
using System;
using System.Windows.Input;

namespace TorleLin.ViewModels
{
    public class ContactUsPhoneViewModel : BaseViewModel
    {
        /// <summary>
        /// Every string property below follows the same pattern. Ordinal comparison is
        /// case-sensitive and treats two nulls as equal, so null to null raises nothing, while null
        /// to "" or "x" to "X" counts as a change and notifies.
        /// </summary>
        string generalInfoDisplayNumber;
        public string GeneralInfoDisplayNumber
        {
            get { return generalInfoDisplayNumber; }
            set
            {
                if (string.Equals(generalInfoDisplayNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                generalInfoDisplayNumber = value;
                OnPropertyChanged(nameof(GeneralInfoDisplayNumber));
            }
        }

        string claimPhoneNumber;
        public string ClaimPhoneNumber
        {
            get { return claimPhoneNumber; }
            set
            {
                if (string.Equals(claimPhoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                claimPhoneNumber = value;
                OnPropertyChanged(nameof(ClaimPhoneNumber));
            }
        }

        string claimStatusPhoneNumber;
        public string ClaimStatusPhoneNumber
        {
            get { return claimStatusPhoneNumber; }
            set
            {
                if (string.Equals(claimStatusPhoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                claimStatusPhoneNumber = value;
                OnPropertyChanged(nameof(ClaimStatusPhoneNumber));
            }
        }

        string glassClaimNumber;
        public string GlassClaimNumber
        {
            get { return glassClaimNumber; }
            set
            {
                if (string.Equals(glassClaimNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                glassClaimNumber = value;
                OnPropertyChanged(nameof(GlassClaimNumber));
            }
        }

        string lifeClaimNumber;
        public string LifeClaimNumber
        {
            get { return lifeClaimNumber; }
            set
            {
                if (string.Equals(lifeClaimNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                lifeClaimNumber = value;
                OnPropertyChanged(nameof(LifeClaimNumber));
            }
        }

        /// <summary>
        /// The extension is kept apart from LifeClaimNumber and filled from its own PhoneType, so a
        /// view can show either part on its own.
        /// </summary>
        string lifeClaimNumberExtension;
        public string LifeClaimNumberExtension
        {
            get { return lifeClaimNumberExtension; }
            set
            {
                if (string.Equals(lifeClaimNumberExtension, value, StringComparison.Ordinal))
                {
                    return;
                }

                lifeClaimNumberExtension = value;
                OnPropertyChanged(nameof(LifeClaimNumberExtension));
            }
        }

        string autoHomeBusinessBillingDisplayNumber;
        public string AutoHomeBusinessBillingDisplayNumber
        {
            get { return autoHomeBusinessBillingDisplayNumber; }
            set
            {
                if (string.Equals(autoHomeBusinessBillingDisplayNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                autoHomeBusinessBillingDisplayNumber = value;
                OnPropertyChanged(nameof(AutoHomeBusinessBillingDisplayNumber));
            }
        }

        string lifeBillingDisplayNumber;
        public string LifeBillingDisplayNumber
        {
            get { return lifeBillingDisplayNumber; }
            set
            {
                if (string.Equals(lifeBillingDisplayNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                lifeBillingDisplayNumber = value;
                OnPropertyChanged(nameof(LifeBillingDisplayNumber));
            }
        }

        string lifeBillingExtension;
        public string LifeBillingExtension
        {
            get { return lifeBillingExtension; }
            set
            {
                if (string.Equals(lifeBillingExtension, value, StringComparison.Ordinal))
                {
                    return;
                }

                lifeBillingExtension = value;
                OnPropertyChanged(nameof(LifeBillingExtension));
            }
        }

        string lifePolicyInfoDisplayNumber;
        public string LifePolicyInfoDisplayNumber
        {
            get { return lifePolicyInfoDisplayNumber; }
            set
            {
                if (string.Equals(lifePolicyInfoDisplayNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                lifePolicyInfoDisplayNumber = value;
                OnPropertyChanged(nameof(LifePolicyInfoDisplayNumber));
            }
        }

        string lifePolicyInfoDisplayNumberExtension;
        public string LifePolicyInfoDisplayNumberExtension
        {
            get { return lifePolicyInfoDisplayNumberExtension; }
            set
            {
                if (string.Equals(lifePolicyInfoDisplayNumberExtension, value, StringComparison.Ordinal))
                {
                    return;
                }

                lifePolicyInfoDisplayNumberExtension = value;
                OnPropertyChanged(nameof(LifePolicyInfoDisplayNumberExtension));
            }
        }

        string customerCareDisplayNumber;
        public string CustomerCareDisplayNumber
        {
            get { return customerCareDisplayNumber; }
            set
            {
                if (string.Equals(customerCareDisplayNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                customerCareDisplayNumber = value;
                OnPropertyChanged(nameof(CustomerCareDisplayNumber));
            }
        }

        /// <summary>
        /// True when the legacy-policy footer should be visible. It is set from the negation of
        /// IsBrameren in PopulateContactUsPhoneNumbers.
        /// </summary>
        bool isIntegrityPhone;
        public bool IsIntegrityPhone
        {
            get { return isIntegrityPhone; }
            set
            {
                if (isIntegrityPhone == value)
                {
                    return;
                }

                isIntegrityPhone = value;
                OnPropertyChanged(nameof(IsIntegrityPhone));
            }
        }

        /// <summary>
        /// Fixed lead-in text for the footer. It ends with a space and holds no number, because the
        /// number to dial is kept separately in IntegrityPhoneFooterNumber.
        /// </summary>
        string integrityPhoneFooterHint;
        public string IntegrityPhoneFooterHint
        {
            get { return integrityPhoneFooterHint; }
            set
            {
                if (string.Equals(integrityPhoneFooterHint, value, StringComparison.Ordinal))
                {
                    return;
                }

                integrityPhoneFooterHint = value;
                OnPropertyChanged(nameof(IntegrityPhoneFooterHint));
            }
        }

        string integrityPhoneFooterNumber;
        public string IntegrityPhoneFooterNumber
        {
            get { return integrityPhoneFooterNumber; }
            set
            {
                if (string.Equals(integrityPhoneFooterNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                integrityPhoneFooterNumber = value;
                OnPropertyChanged(nameof(IntegrityPhoneFooterNumber));
            }
        }

        /// <summary>
        /// Stays null unless roadside is enabled when the numbers are populated. A view bound to it
        /// therefore gets null, not an empty string, in the disabled case.
        /// </summary>
        string roadsideAssistanceNumber;
        public string RoadsideAssistanceNumber
        {
            get { return roadsideAssistanceNumber; }
            set
            {
                if (string.Equals(roadsideAssistanceNumber, value, StringComparison.Ordinal))
                {
                    return;
                }

                roadsideAssistanceNumber = value;
                OnPropertyChanged(nameof(RoadsideAssistanceNumber));
            }
        }

        /// <summary>
        /// A snapshot of the authentication state taken at construction. Nothing in this class
        /// refreshes it after a later login or logout.
        /// </summary>
        bool isLoggedIn;
        public bool IsLoggedIn
        {
            get { return isLoggedIn; }
            set
            {
                if (isLoggedIn == value)
                {
                    return;
                }

                isLoggedIn = value;
                OnPropertyChanged(nameof(IsLoggedIn));
            }
        }

        /// <summary>
        /// Backing field for the login command. It is assigned once in
        /// PopulateContactUsPhoneNumbers.
        /// </summary>
        ICommand loginClicked;

        public ICommand LoginClicked
        {
            get { return loginClicked; }
            set
            {
                // Object.Equals checks for null before calling Equals, so the first assignment,
                // when the field is still null, does not throw.
                if (Object.Equals(loginClicked, value))
                {
                    return;
                }
                loginClicked = value;
                OnPropertyChanged(nameof(LoginClicked));
            }
        }

        /// <summary>
        /// The numbers are filled synchronously here, so every property is set before the page can
        /// bind to it. ToUpper turns the title into "CONTACT PHONE".
        /// </summary>
        public ContactUsPhoneViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Contact Phone".ToUpper();
            PopulateContactUsPhoneNumbers();
        }

        /// <summary>
        /// Each line reads .Phone straight from the GetDomainPhone result with no null guard, so
        /// every lookup must return an object. The order of assignments has no effect on the
        /// result, because each property is independent.
        /// </summary>
        void PopulateContactUsPhoneNumbers()
        {
            GeneralInfoDisplayNumber = GetDomainPhone(PhoneType.GeneralInfo).Phone;
            ClaimPhoneNumber = GetDomainPhone(PhoneType.Claims).Phone;
            ClaimStatusPhoneNumber = GetDomainPhone(PhoneType.ClaimStatus).Phone;
            GlassClaimNumber = GetDomainPhone(PhoneType.GlassClaims).Phone;
            LifeClaimNumber = GetDomainPhone(PhoneType.LifeClaims).Phone;
            LifeClaimNumberExtension = GetDomainPhone(PhoneType.LifeClaimsExtension).Phone;
            AutoHomeBusinessBillingDisplayNumber = GetDomainPhone(PhoneType.AutoHomeBilling).Phone;
            // The life billing number comes from PhoneType.LifeBilling, while its extension comes from
            // LifeBillingExtension; the two lookups differ on purpose and must be kept paired.
            LifeBillingDisplayNumber = GetDomainPhone(PhoneType.LifeBilling).Phone;
            LifeBillingExtension = GetDomainPhone(PhoneType.LifeBillingExtension).Phone;
            LifePolicyInfoDisplayNumber = GetDomainPhone(PhoneType.LifePolicyInfo).Phone;
            LifePolicyInfoDisplayNumberExtension = GetDomainPhone(PhoneType.LifePolicyInfoExtension).Phone;
            CustomerCareDisplayNumber = GetDomainPhone(PhoneType.CustomerCare).Phone;
            // The legacy-policy footer is shown only when IsBrameren is false; the flag is set
            // once here and is not re-evaluated when the page reappears.
            IsIntegrityPhone = !IsBrameren;
            // The string is assigned verbatim on every construction and is never loaded from the
            // lookup source.
            IntegrityPhoneFooterHint = "* Northwind Assurance customers with policies issued prior to 1987 should contact Ozark National Life Insurance Company at ";
            // This number is looked up even when IsIntegrityPhone is false. Visibility is left to
            // the binding on IsIntegrityPhone.
            IntegrityPhoneFooterNumber = GetDomainPhone(PhoneType.IntegrityOzarkInsurance).Phone;
            // The null check comes first and short-circuits, so RoadsideEnabled is read only when
            // AppSelectOptions exists. If AppSelectOptions is null or roadside is off,
            // RoadsideAssistanceNumber keeps its default null and raises no notification.
            if (AppSelectOptions != null && AppSelectOptions.RoadsideEnabled)
            {
                RoadsideAssistanceNumber = GetDomainPhone(PhoneType.RoadsideAssistance).Phone;
            }

            // Queried once, so the value reflects the session as it was when the page model was
            // created.
            IsLoggedIn = AccountProvider.IsAuthenticated();
            // The command's delegate awaits OnLoginClicked, so the navigation call runs each time
            // the command executes.
            LoginClicked = new Command(async () => { await OnLoginClicked(); });
        }

        /// <summary>
        /// The getter builds a new Command on every read. Two bindings, or two reads, get separate
        /// instances, but all of them route to ContactClicked.
        /// </summary>
        public Command PhoneNumberCommand
        {
            get
            {
                return new Command(new Action<object>(ContactClicked));
            }
        }
        /// <summary>
        /// The bound command parameter is passed through unchanged. Which number gets called
        /// depends entirely on what the view supplies as the parameter, not on any property of this
        /// class.
        /// </summary>
        public void ContactClicked(object commandParameter)
        {
            CallPhoneNumber(commandParameter);
        }

        /// <summary>
        /// Pops the whole navigation stack back to its root page with animation (the true
        /// argument), rather than pushing a login page from here.
        /// </summary>
        async Task OnLoginClicked()
        {
            await _navigation.PopToRootAsync(true);
        }
    }
}
