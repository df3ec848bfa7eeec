/*
 * Backs a reusable popup page: callers fill the text and visibility properties to choose which
 * sections show, and the page binds to them. The Fody PropertyChanged attribute weaves change
 * notification into the property setters so the bound view updates when a caller assigns a value.
 * Four commands handle user actions. Yes and no close the topmost popup on Rg.Plugins.Popup's
 * navigation stack, the phone command dials a cleaned-up number, and the URL command opens a link
 * or else closes the popup.
 */
using System;
using System.Windows.Input;
using PropertyChanged;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class CustomPopupPageViewModel
    {
        public CustomPopupPageViewModel()
        {
            // Starts with the same value as HexColor's default; a caller can overwrite it after
            // construction.
            PageBackGroundColor = "#90000000";

            // Yes and no use the parameterless Command overload, so any CommandParameter bound to
            // those buttons is ignored, while phone and URL use the object overload and receive
            // the bound parameter.
            YesButtonCommand = new Command(DoYesCommand);
            NoButtonCommand = new Command(DoNoCommand);
            PhoneCommand = new Command(DoPhoneCommand);
            UrlCommand = new Command(DoUrlCommand);
        }

        private void DoPhoneCommand(object commandParameter)
        {
            // The as cast turns a non-string parameter into null rather than throwing.
            var number = commandParameter as string;

            // Removes parentheses, hyphens and spaces, then prefixes "tel:1", so "(555) 123-4567"
            // becomes "tel:15551234567"; other characters such as dots or a plus sign are left in
            // place.
            Device.OpenUri(new Uri($"tel:1{number.Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "")}"));
        }

        public void DoUrlCommand(object commandParameter)
        {
            var url = commandParameter as string;
            if (url != null && url.Contains("http"))
            {
                Device.OpenUri(new Uri(url));
            }
            else
            {
                // The returned task is not awaited, so the command returns as soon as the pop has
                // started.
                PopupNavigation.PopAsync();
            }
        }

        private void DoNoCommand()
        {
            PopupNavigation.PopAsync();
        }

        /// <summary>
        /// Yes and no behave identically: each only closes the topmost popup and reports nothing
        /// about which button was pressed.
        /// </summary>
        private void DoYesCommand()
        {
            PopupNavigation.PopAsync();
        }

        public string PageBackGroundColor { get; set; }

        public bool CloseWhenBackIsClicked { get; set; }
        /// <summary>
        /// Only ShowHeaderStack, StackYesNoButtonsVisible, ShowContactStack and
        /// ShowProductIconStack start true; every other visibility flag starts false, so callers
        /// must switch those sections on.
        /// </summary>
        public bool ShowHeaderStack { get; set; } = true;
        public bool ButtonYesVisible { get; set; }
        public bool ButtonNoVisible { get; set; }
        public bool StackYesNoButtonsVisible { get; set; } = true;


        public string LabelPopupHeading { get; set; }

        public string LabelPopupSubHeading { get; set; }
        public bool ShowLabelPopupSubHeading { get; set; }

        public string LabelPopupHeading2 { get; set; }
        public bool ShowLabelPopupHeading2 { get; set; }
        public bool ShowLabelPopupHeading2Stack { get; set; }


        public string LabelPopupHeading3 { get; set; }
        public bool ShowLabelPopupHeading3 { get; set; }
        public bool ShowLabelPopupHeading3Stack { get; set; }

        public string LabelPopupBody1 { get; set; }
        public string LabelPopupBody2 { get; set; }
        public bool ShowLabelPopupBody1 { get; set; }

        public string LabelPopupAddressPretext { get; set; }
        public bool ShowLabelPopupAddressPretext { get; set; }
        public string LabelPopupAddressHeader { get; set; }

        public string LabelPopupAddress1 { get; set; }
        public string LabelPopupAddress2 { get; set; }
        public bool ShowLabelPopupAddress { get; set; }

        public bool ShowContactStack { get; set; } = true;
        public string LabelPopupContactHeader { get; set; }
        public string LabelPopupContactNumber { get; set; }
        public string LabelPopupContactExt { get; set; }

        public string LabelPopupContactAdditionalText { get; set; }
        public bool ShowLabelPopupContactAdditionalText { get; set; }


        public bool ShowPhoneStack { get; set; }
        public bool ShowPhoneLabel { get; set; }
        public string PhoneLabel { get; set; }
        public string PhoneDisplay { get; set; }


        public bool ShowPhoneStack3 { get; set; }
        public bool ShowPhoneLabel3 { get; set; }
        public string PhoneLabel3 { get; set; }
        public string PhoneDisplay3 { get; set; }

        public ICommand PhoneCommand { get; private set; }

        public ICommand YesButtonCommand { get; private set; }
        public ICommand NoButtonCommand { get; private set; }
        /// <summary>
        /// Unlike the other three commands, this one has a public setter, so a caller can replace
        /// the link behaviour after construction.
        /// </summary>
        public ICommand UrlCommand { get; set; }


        public string YesButtonCommandString { get; set; }
        public string NoButtonCommandString { get; set; }
        public string YesButtonText { get; set; }
        public string NoButtonText { get; set; }


        public bool ShowHeaderImage { get; set; } = false;
        public string HeaderImageSource { get; set; }
        public int HeaderImageHeight { get; set; }
        public int HeaderImageWidth { get; set; }

        //policy detail stack
        public bool ShowPolicyDetail { get; set; } = false;
        public string LabelPolicyDetailHeader { get; set; }
        public bool ShowLabelPolicyDetailHeader { get; set; } = false;


        public bool ShowPolicyDetailProductInfo { get; set; } = false;
        public string PolicyDetailName { get; set; }
        public string PolicyDetailNumber { get; set; }
        public string PolicyDetailProductIcon { get; set; }



        public bool ShowPolicyDetailLine1 { get; set; } = false;
        public string PolicyDetailLine1Label { get; set; }
        public string PolicyDetailLine1Text { get; set; }

        public bool ShowPolicyDetailLine2 { get; set; } = false;
        public string PolicyDetailLine2Label { get; set; }
        public string PolicyDetailLine2Text { get; set; }

        public bool ShowPolicyDetailLine3 { get; set; } = false;
        public string PolicyDetailLine3Label { get; set; }
        public string PolicyDetailLine3Text { get; set; }

        //second address in same modal
        public bool ShowLabelPopupAddressSecond { get; set; } = false;
        public string LabelPopupAddressHeaderSecond { get; set; }
        public string LabelPopupAddress1Second { get; set; }
        public string LabelPopupAddress2Second { get; set; }

        // Second Phone in the same modal
        public bool ShowPhoneStackSecond { get; set; }
        public bool ShowPhoneLabelSecond { get; set; }
        public string PhoneLabelSecond { get; set; }
        public string PhoneDisplaySecond { get; set; }

        public bool ShowHeaderStackWebLink { get; set; }
        public string HeaderStackWebLinkLeadingText { get; set; }
        public string HeaderStackWebLinkText { get; set; }
        public string HeaderStackWebLinkUrl { get; set; }

        /// <summary>
        /// Builds a fresh two-span string on each read: the leading text in the label's default
        /// color, then the link text colored by HexColor parsed through Color.FromHex; a view sees
        /// new values only when it reads the property again.
        /// </summary>
        public FormattedString HeaderStackWebLinkFormatted =>
            new FormattedString
            {
                Spans = {
                    new Span { Text = HeaderStackWebLinkLeadingText },
                    new Span { Text = HeaderStackWebLinkText, ForegroundColor=Color.FromHex(HexColor)}
                }
            };

        /// <summary>
        /// Shares its default with the constructor's page background value, so the link text and
        /// the background start out the same color unless a caller changes one of them.
        /// </summary>
        public string HexColor { get; set; } = "#90000000";

        public bool ShowEftDetailSection { get; set; }
        public bool ShowEftDetailName { get; set; }
        public string EFTUserName { get; set; }
        public string EFTAddress { get; set; }
        public string EftRoutingNumber { get; set; }
        public string EftAccountNumber { get; set; }
        public string EftAccountType { get; set; }
        public string EftWithdrawalDay { get; set; }
        public string EftWithdrawalDayLabel { get; set; }
        public bool ShowEftDetailAddress { get; set; }

        public bool ShowProductIconStack { get; set; } = true;
        public string PolicyNumber { get; set; }
        public string PolicyName { get; set; }
        /// <summary>
        /// Unlike the string icon in the policy detail section, this holds an ImageSource the
        /// caller has already built, so the view can bind it directly.
        /// </summary>
        public ImageSource ProductIcon { get; set; }
    }
}
