/*
 * Backs a popup that asks the user to agree to paperless terms and conditions. The constructor
 * sets the starting display state: a background colour, the unchecked indicator shown and the
 * submit button disabled. TermsCommand opens the terms URL in the platform handler.
 * AgreeCommandClicked and DeclineCommandClicked each broadcast a MessagingCenter message and then
 * pop the popup from the Rg.Plugins.Popup stack. Listeners tell the two answers apart only by the
 * message text.
 */
namespace TorleLin.ViewModels
{
    using TorleLin.Contracts.MyAccount;
    using TorleLin.Views;
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class TermsConditionsPopupViewModel : BaseViewModel
    {
        #region Backing Variables

        /// <summary>
        /// ShowChecked and ShowUnchecked are independent flags, and this class sets only
        /// ShowUnchecked, in the constructor.
        /// </summary>
        private bool _showChecked;
        private bool _showUnchecked;
        private UserProfile _userProfile;
        private bool _submitButtonEnabled;
        private string _pageBackGroundColor;
        private bool _closeWhenBackIsClicked;
        #endregion
        #region UI Info

        public bool ShowChecked
        {
            get => _showChecked;
            set
            {
                if (_showChecked == value)
                {
                    return;
                }
                _showChecked = value;

                OnPropertyChanged(nameof(ShowChecked));
            }
        }

        public bool ShowUnchecked
        {
            get => _showUnchecked;
            set
            {
                if (_showUnchecked == value)
                {
                    return;
                }
                _showUnchecked = value;

                OnPropertyChanged(nameof(ShowUnchecked));
            }
        }

        public ICommand TermsCommand { get; }

        public bool SubmitButtonEnabled
        {
            get => _submitButtonEnabled;
            set
            {
                if (_submitButtonEnabled == value)
                {
                    return;
                }
                _submitButtonEnabled = value;

                OnPropertyChanged(nameof(SubmitButtonEnabled));
            }
        }

        public string PageBackGroundColor
        {
            get => _pageBackGroundColor;
            set
            {
                if (string.Equals(_pageBackGroundColor, value, StringComparison.Ordinal))
                {
                    return;
                }
                _pageBackGroundColor = value;

                OnPropertyChanged(nameof(PageBackGroundColor));
            }
        }

        public bool CloseWhenBackIsClicked
        {
            get => _closeWhenBackIsClicked;
            set
            {
                if (_closeWhenBackIsClicked == value)
                {
                    return;
                }
                _closeWhenBackIsClicked = value;

                OnPropertyChanged(nameof(CloseWhenBackIsClicked));
            }
        }
        #endregion
        /// <summary>
        /// A new FormattedString is built on every read, so each binding gets a fresh instance;
        /// only the second span is coloured, using HexColor.
        /// </summary>
        public FormattedString TermsConditionsLinkText => new FormattedString
        {
            Spans =
            {
                new Span { Text = "Yes, I agree to the " },
                new Span
                {
                    Text = "Paperless Terms & Conditions.",
                    ForegroundColor = Color.FromHex(HexColor)
                }
            }
        };

        public TermsConditionsPopupViewModel(INavigation navigation, UserProfile userProfile) : base(navigation)
        {
            IsBusy = false;
            _userProfile = userProfile;
            // The eight-digit form is read by Xamarin.Forms as #AARRGGBB, so the leading byte is
            // the alpha channel.
            PageBackGroundColor = "#90000000";
            CloseWhenBackIsClicked = false;
            // The command wraps a synchronous method because opening the URL needs no awaiting.
            TermsCommand = new Command(TermsConditionsLinkCommandTapped);
            SubmitButtonEnabled = false;
            ShowUnchecked = true;
        }

        private void TermsConditionsLinkCommandTapped()
        {
            string url = GetDomainUrl(UrlType.PaperlessTermsConditions).Url;
            // A null URL becomes an empty string, and then nothing is opened.
            if (!Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out var termsUrl))
                return;
            // The validated absolute URI is handed to the platform to open.
            Device.OpenUri(termsUrl);
        }
        

        public async Task AgreeCommandClicked()
        {
            IsBusy = true;
            try
            {
                // The sender is the string "PaperLessPage", so subscribers must register with
                // sender type string and the message "Agreed". Send runs their callbacks before
                // PopAsync begins.
                MessagingCenter.Send("PaperLessPage", "Agreed");
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(animate: true);
            }
            catch (Exception ex)
            {
                // Errors from sending or popping are routed to the page error handler instead of
                // propagating to the caller.
                await HandlePageError(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task DeclineCommandClicked()
        {
            IsBusy = true;
            try
            {
                // This mirrors the agree path and differs only in the message name "Declined", so
                // subscribers must listen for both names.
                MessagingCenter.Send("PaperLessPage", "Declined");
                await Rg.Plugins.Popup.Services.PopupNavigation.PopAsync(animate: true);
            }
            catch (Exception ex)
            {
                await HandlePageError(ex: ex);
            }
            finally
            {
                // IsBusy is cleared whether the pop succeeded or failed.
                IsBusy = false;
            }
        }
    }
}
