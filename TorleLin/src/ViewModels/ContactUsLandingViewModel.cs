/*
 * Runs the contact-us landing page as three tabs (phone, email and address) and owns the child
 * view models for the phone and address sections. Every tab command goes through
 * SwitchVisibleFrameTo, which sets one selection flag true and the other two false, and the
 * constructor ends by selecting the phone tab. The website command and its visibility flag are
 * both set from the first DomainUrls entry of type ContactUsEmail. The email intro text is chosen
 * once from IsBrameren.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ContactUsLandingViewModel : BaseViewModel
    {
        private bool _isPhoneTabSelected;
        private bool _isEmailTabSelected;
        private bool _isAddressTabSelected;
        private bool _visitContactUsWebsiteVisible;
        private ContactUsPhoneViewModel _contactUsPhoneViewModel;
        private ContactUsAddressViewModel _contactUsAddressViewModel;

        public bool IsPhoneTabSelected
        {
            get => _isPhoneTabSelected;
            set
            {
                if (_isPhoneTabSelected == value)
                {
                    return;
                }

                _isPhoneTabSelected = value;
                OnPropertyChanged(nameof(IsPhoneTabSelected));
            }
        }

        public bool IsEmailTabSelected
        {
            get => _isEmailTabSelected;
            set
            {
                if (_isEmailTabSelected == value)
                {
                    return;
                }

                _isEmailTabSelected = value;
                OnPropertyChanged(nameof(IsEmailTabSelected));
            }
        }

        public bool IsAddressTabSelected
        {
            get => _isAddressTabSelected;
            set
            {
                if (_isAddressTabSelected == value)
                {
                    return;
                }

                _isAddressTabSelected = value;
                OnPropertyChanged(nameof(IsAddressTabSelected));
            }
        }

        public bool VisitContactUsWebsiteVisible
        {
            get => _visitContactUsWebsiteVisible;
            set
            {
                if (_visitContactUsWebsiteVisible == value)
                {
                    return;
                }

                _visitContactUsWebsiteVisible = value;
                OnPropertyChanged(nameof(VisitContactUsWebsiteVisible));
            }
        }

        /// <summary>
        /// These get-only members are set once in the constructor and never raise change
        /// notifications.
        /// </summary>
        public string ContactUsEmailIntro { get; }
        public ICommand PhoneTabClicked { get; }
        public ICommand EmailTabClicked { get; }
        public ICommand AddressTabClicked { get; }
        /// <summary>
        /// Null when AppSelectOptions has no ContactUsEmail URL, and VisitContactUsWebsiteVisible
        /// is false in exactly that case.
        /// </summary>
        public ICommand VisitContactUsWebsiteClicked { get; }


        public ContactUsPhoneViewModel ContactUsPhoneViewModel
        {
            get => _contactUsPhoneViewModel;
            set
            {
                if (Equals(_contactUsPhoneViewModel, value))
                {
                    return;
                }

                _contactUsPhoneViewModel = value;
                OnPropertyChanged(nameof(ContactUsPhoneViewModel));
            }
        }

        public ContactUsAddressViewModel ContactUsAddressViewModel
        {
            get => _contactUsAddressViewModel;
            set
            {
                if (Equals(_contactUsAddressViewModel, value))
                {
                    return;
                }

                _contactUsAddressViewModel = value;
                OnPropertyChanged(nameof(ContactUsAddressViewModel));
            }
        }


        public ContactUsLandingViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Contact us".ToUpper();

            // Both child view models get the same navigation object as this one.
            ContactUsPhoneViewModel = new ContactUsPhoneViewModel(navigation);
            ContactUsAddressViewModel = new ContactUsAddressViewModel(navigation);

            PhoneTabClicked = new Command(OnPhoneTabClicked);
            EmailTabClicked = new Command(OnEmailTabClicked);
            AddressTabClicked = new Command(OnAddressTabClicked);

            // FirstOrDefault takes the first matching entry, so any further ContactUsEmail entries
            // are ignored; null means there is none.
            var contactUsEmailUrl =
                AppSelectOptions.DomainUrls.FirstOrDefault(u => u.Type == UrlType.ContactUsEmail);
            if (contactUsEmailUrl != null)
            {
                // The lambda captures the found entry and reads its Url only when the command
                // runs.
                VisitContactUsWebsiteClicked =
                    new Command(async () => await OnVisitContactUsWebsiteClicked(contactUsEmailUrl.Url));
            }

            VisitContactUsWebsiteVisible = contactUsEmailUrl != null;

            // The brand word is one of two literals picked by IsBrameren, and the text stays fixed
            // after construction.
            ContactUsEmailIntro =
                $"For the best experience, please use {(IsBrameren ? "Brameren" : "Fairhaven")}Insurance.example to send us a message.";

            // Makes the phone tab the first selection; until this call all three flags are false.
            SwitchVisibleFrameTo(ContactUsLandingFrameType.PhoneFrame);
        }

        private void OnPhoneTabClicked()
        {
            SwitchVisibleFrameTo(ContactUsLandingFrameType.PhoneFrame);
        }

        private void OnEmailTabClicked()
        {
            SwitchVisibleFrameTo(ContactUsLandingFrameType.EmailFrame);
        }

        private void OnAddressTabClicked()
        {
            SwitchVisibleFrameTo(ContactUsLandingFrameType.AddressFrame);
        }

        /// <summary>
        /// Each known frame type leaves exactly one flag true; a value outside the three cases
        /// matches no branch and leaves all flags as they were.
        /// </summary>
        private void SwitchVisibleFrameTo(ContactUsLandingFrameType frameType)
        {
            switch (frameType)
            {
                case ContactUsLandingFrameType.PhoneFrame:
                    IsPhoneTabSelected = true;
                    IsEmailTabSelected = false;
                    IsAddressTabSelected = false;
                    break;
                case ContactUsLandingFrameType.EmailFrame:
                    IsPhoneTabSelected = false;
                    IsEmailTabSelected = true;
                    IsAddressTabSelected = false;
                    break;
                case ContactUsLandingFrameType.AddressFrame:
                    IsPhoneTabSelected = false;
                    IsEmailTabSelected = false;
                    IsAddressTabSelected = true;
                    break;
            }
        }

        /// <summary>
        /// Opens the URL with Xamarin.Essentials Browser.OpenAsync and awaits it.
        /// </summary>
        private async Task OnVisitContactUsWebsiteClicked(string url)
        {
            await Browser.OpenAsync(url);
        }
    }
}
