/*
 * Fills the fixed header, body, button text and background image for the roadside accident page
 * and exposes one command that records an analytics event and dials the claims phone number. The
 * constructor sets every text once, and each setter raises a change notification only when the new
 * value differs.
 */
using System;
using TorleLin.Views;
using Xamarin.Forms;
using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Helpers;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Fixed content for the accident page; its one action dials the claims number.
    /// </summary>
    public class RoadsideAccidentViewModel : BaseViewModel
    {
        private string _accidentBackgroundImage;
        public string AccidentBackgroundImage
        {
            get
            {
                return _accidentBackgroundImage;
            }
            set
            {
                // The ordinal comparison skips the notification only on an exact character match,
                // so a change in letter case alone still notifies the view.
                if (String.Equals(_accidentBackgroundImage, value, StringComparison.Ordinal)) return;
                _accidentBackgroundImage = value; OnPropertyChanged(nameof(AccidentBackgroundImage));
            }
        }

        private string _accidentButtonText;
        public string AccidentButtonText
        {
            get
            {
                return _accidentButtonText;
            }
            set
            {
                if (String.Equals(_accidentButtonText, value, StringComparison.Ordinal)) return;
                _accidentButtonText = value; OnPropertyChanged(nameof(AccidentButtonText));
            }
        }

        private string _accidentHeaderText;
        public string AccidentHeaderText
        {
            get
            {
                return _accidentHeaderText;
            }
            set
            {
                if (String.Equals(_accidentHeaderText, value, StringComparison.Ordinal)) return;
                _accidentHeaderText = value; OnPropertyChanged(nameof(AccidentHeaderText));
            }
        }

        private string _accidentBodyText;
        public string AccidentBodyText
        {
            get
            {
                return _accidentBodyText;
            }
            set
            {
                if (String.Equals(_accidentBodyText, value, StringComparison.Ordinal)) return;
                _accidentBodyText = value; OnPropertyChanged(nameof(AccidentBodyText));
            }
        }

        private Command _roadsideAccidentCommand;
        /// <summary>
        /// Unlike the other commands here the setter is public, so a caller can swap the command;
        /// assigning the same instance returns early without a notification.
        /// </summary>
        public Command RoadsideAccidentCommand
        {
            get { return _roadsideAccidentCommand; }
            set
            {
                if (Equals(_roadsideAccidentCommand, value)) return;
                _roadsideAccidentCommand = value;
                OnPropertyChanged(nameof(RoadsideAccidentCommand));
            }
        }

        public RoadsideAccidentViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy           = false;
            PageDefaultTitle = "Roadside Assistance".ToUpper();

            // The handler takes no parameter and returns nothing, so the Action overload is used
            // and, with no canExecute given, the command is always enabled.
            RoadsideAccidentCommand = new Command(OnRoadsideAccidentCommandClick);

            AccidentButtonText    = "Call Claims Center";
            AccidentHeaderText    = "WE'RE HERE TO HELP";
            AccidentBodyText      = "We're sorry to hear about your accident. To best serve you, please call our Claims Center.";
            // Every text and image property is assigned here, each through its own setter, so each
            // raises its own change notification during construction.
            AccidentBackgroundImage = "crick_in_my_neck.png";
        }

        private void OnRoadsideAccidentCommandClick()
        {
            try
            {
                // The event is recorded before the phone lookup, so a tap is tracked even when the
                // lookup or the dial then throws into the catch.
                TrackEvent("Call Claims Clicked on Roadside Screen");
                // The number comes from the domain phone list by type Accident, not from a
                // constant on this page.
                CallPhoneNumber(GetDomainPhone(PhoneType.Claims).Phone);
            }
            catch (Exception ex)
            {
                // A failure to look up or dial the number is reported on the page, so the tap
                // never crashes the app.
                HandlePageError(ex);
            }
        }
    }
}
