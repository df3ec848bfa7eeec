/*
 * Holds the text-messaging terms page's headers and paragraphs as bindable string properties, plus
 * a flag for whether the back button closes the page. Each setter compares the new value with its
 * backing field and calls OnPropertyChanged only when they differ, so repeated assignments of the
 * same value raise nothing. The constructor runs the base setup first, then fills the fixed header
 * and paragraphs. The last paragraph splices in the tech-support phone number from the base
 * class's GetDomainPhone lookup.
 */
using TorleLin.Contracts.MyAccount;
using Xamarin.Forms;
namespace TorleLin.ViewModels
{
    /// <summary>
    /// Holds the text-messaging terms as separate header and paragraph strings so the page can lay
    /// out and style each one on its own.
    /// </summary>
    public class MobileTermsConditionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Within this class each field is written only through its property setter, so every real
        /// change raises PropertyChanged for the matching name.
        /// </summary>
        private string _textHeaderOne;
        private string _textHeaderTwo;
        private string _textParagraphOne;
        private string _textParagraphTwo;
        private string _textParagraphThree;
        private string _textParagraphFour;
        private bool _closeWhenBackIsClicked;
        public string TextHeaderOne
        {
            get
            {
                return _textHeaderOne;
            }
            set
            {
                // Ordinal compare, so a change that differs only in case still notifies.
                if (string.Equals(_textHeaderOne, value, System.StringComparison.Ordinal)) return;
                _textHeaderOne = value;
                // The name string must match the property name exactly; a mismatch leaves bound
                // controls showing the old text.
                this.OnPropertyChanged("TextHeaderOne");
            }
        }

        public string TextHeaderTwo
        {
            get
            {
                return _textHeaderTwo;
            }
            set
            {
                // string.Equals treats two nulls as equal, so assigning null over a null field
                // returns early and raises no notification.
                if (string.Equals(_textHeaderTwo, value, System.StringComparison.Ordinal)) return;
                _textHeaderTwo = value;
                this.OnPropertyChanged("TextHeaderTwo");
            }
        }

        public string TextParagraphOne
        {
            get
            {
                return _textParagraphOne;
            }
            set
            {
                if (string.Equals(_textParagraphOne, value, System.StringComparison.Ordinal)) return;
                _textParagraphOne = value;
                this.OnPropertyChanged("TextParagraphOne");
            }
        }

        public string TextParagraphTwo
        {
            get
            {
                return _textParagraphTwo;
            }
            set
            {
                if (string.Equals(_textParagraphTwo, value, System.StringComparison.Ordinal)) return;
                _textParagraphTwo = value;
                this.OnPropertyChanged("TextParagraphTwo");
            }
        }

        public string TextParagraphThree
        {
            get
            {
                return _textParagraphThree;
            }
            set
            {
                if (string.Equals(_textParagraphThree, value, System.StringComparison.Ordinal)) return;
                _textParagraphThree = value;
                this.OnPropertyChanged("TextParagraphThree");
            }
        }

        public string TextParagraphFour
        {
            get
            {
                return _textParagraphFour;
            }
            set
            {
                if (string.Equals(_textParagraphFour, value, System.StringComparison.Ordinal)) return;
                _textParagraphFour = value;
                this.OnPropertyChanged("TextParagraphFour");
            }
        }

        /// <summary>
        /// Uses plain == because a bool has no case or culture to compare; otherwise it follows the
        /// same change-only pattern as the strings.
        /// </summary>
        public bool CloseWhenBackIsClicked
        {
            get
            {
                return _closeWhenBackIsClicked;
            }
            set
            {
                // The field starts false, so the constructor's assignment of false returns here
                // and raises no notification for this property.
                if (_closeWhenBackIsClicked == value) return;
                _closeWhenBackIsClicked = value;
                this.OnPropertyChanged("CloseWhenBackIsClicked");
            }
        }

        /// <summary>
        /// The base constructor runs with the navigation object before this body, so IsBusy,
        /// PageDefaultTitle and GetDomainPhone are used only after the base is set up.
        /// </summary>
        public MobileTermsConditionsViewModel(INavigation navigation) : base(navigation)
        {
            // TextHeaderOne and TextParagraphOne get no value here, so they stay null until a
            // caller sets them.
            IsBusy = false;
            PageDefaultTitle = string.Empty;
            // Unlike the menu popups, this page starts with CloseWhenBackIsClicked off.
            CloseWhenBackIsClicked = false;
            // Setting the properties, not the fields, means each assignment here raises
            // PropertyChanged once, because every field starts null.
            TextHeaderTwo = "Text Messages";
            TextParagraphTwo = "You have an option to choose to receive text messages (SMS or MMS) from us to keep you informed of developments with your policy. This service is optional and does not require you to purchase goods or services from the Company.  If you give us your mobile device number and opt into such text messaging, you hereby consent to the Company’s use of your mobile device number in accordance with this Policy until you withdraw such consent. You further consent to receive phone calls or pre-recorded messages, including those from automated dialing systems.  We may also use your mobile number from time to time to notify you of new products, services, and special offers.";
            // Kept as one literal string, so the carrier list is shown as a single paragraph; the
            // trailing space is part of the stored value.
            TextParagraphThree = "Compatible carriers include: AT&T, T-Mobile®, Verizon Wireless, Sprint, Boost, U.S. Cellular, Cellular One, MetroPCS, ACS/Alaska, Bluegrass Cellular, Cellular One of East Central Illinois, Centennial Wireless, Cox Communications, EKN/Appalachian Wireless, GCI, Illinois Valley Cellular, Immix/Keystone Wireless, Inland Cellular, Nex-Tech Wireless, Rural Cellular Corporation, Thumb Cellular, United Wireless, West Central (WCC), Cellcom, Cellsouth, Cricket, Cincinnati Bell and Virgin Mobile. T-Mobile® is not liable for delayed or undelivered messages. ";
            // The support phone is read once, when the view model is built. A later change to the
            // number doesn't show until a new instance is created. If GetDomainPhone returns null,
            // this line throws.
            TextParagraphFour = "To discontinue receiving SMS/MMS messages from Fabrikam Mutual or Contoso Mutual, text STOP to 55555. For additional help, text HELP to 55555 or contact support@fabrikam.example or call " + GetDomainPhone(PhoneType.TechSupport).Phone + ". Mobile and Data Rates May Apply. Text messaging frequency depends on your preferences.";
        }
    }
}
