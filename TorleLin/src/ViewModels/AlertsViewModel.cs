/*
 * Backs the notification preferences page. The constructor copies the user's profile into one bool
 * per checkbox: e-mail and text flags for the alert types, plus three marketing e-mail flags. The
 * checkbox commands flip those flags through Toggle, which also enables Submit and refreshes the
 * select-all captions. SubmitClicked writes the flags back into the same UserProfile object,
 * turning each alert's pair of flags into one MessageDeliveryType, and saves it through
 * AccountProvider.UpdatePreferences. The result is reported as a toast, an alert or a page error.
 * The text options depend on the profile's verified mobile number.
 */
using System;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// The user's e-mail and text alert preferences as checkboxes; Submit writes them into the
    /// profile and saves it. Text alerts need a verified mobile number.
    /// </summary>
    public class AlertsViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// The profile passed in is read at construction and changed in place by SubmitClicked. The
        /// caller's object therefore holds the new choices before the save runs, even if the save
        /// then fails.
        /// </summary>
        private readonly UserProfile _userProfile;
        /// <summary>
        /// These backing flags are read directly by AllEmails, AllTexts and SubmitClicked; the
        /// properties below only add change notification.
        /// </summary>
        private bool _billEmail;
        private bool _reminderEmail;
        private bool _receivedEmail;
        private bool _benefitsEmail;
        private bool _newsEmail;
        private bool _tipsEmail;
        /// <summary>
        /// There are text flags but no e-mail flags for policy cancel and claims status; on submit,
        /// the e-mail part of those two is kept from the profile.
        /// </summary>
        private bool _billText;
        private bool _reminderText;
        private bool _receivedText;
        private bool _cancelText;
        private bool _claimsText;
        private bool _submitButtonEnabled;
        #endregion

        #region Properties
        /// <summary>
        /// Each checkbox setter raises PropertyChanged only when the value really changes, so when
        /// SetEmails assigns a value a box already has, nothing is raised for that box.
        /// </summary>
        public bool ShowCheckedBillingAlertEmail
        {
            get
            {
                return _billEmail;
            }
            set
            {
                if (_billEmail == value) return;
                _billEmail = value;
                this.OnPropertyChanged("ShowCheckedBillingAlertEmail");
            }
        }

        public bool ShowCheckedPaymentReminderEmail
        {
            get
            {
                return _reminderEmail;
            }
            set
            {
                if (_reminderEmail == value) return;
                _reminderEmail = value;
                this.OnPropertyChanged("ShowCheckedPaymentReminderEmail");
            }
        }

        public bool ShowCheckedPaymentReceivedEmail
        {
            get
            {
                return _receivedEmail;
            }
            set
            {
                if (_receivedEmail == value) return;
                _receivedEmail = value;
                this.OnPropertyChanged("ShowCheckedPaymentReceivedEmail");
            }
        }

        public bool ShowCheckedBenefitsEmail
        {
            get
            {
                return _benefitsEmail;
            }
            set
            {
                if (_benefitsEmail == value) return;
                _benefitsEmail = value;
                this.OnPropertyChanged("ShowCheckedBenefitsEmail");
            }
        }

        public bool ShowCheckedNewsEmail
        {
            get
            {
                return _newsEmail;
            }
            set
            {
                if (_newsEmail == value) return;
                _newsEmail = value;
                this.OnPropertyChanged("ShowCheckedNewsEmail");
            }
        }

        public bool ShowCheckedTipsEmail
        {
            get
            {
                return _tipsEmail;
            }
            set
            {
                if (_tipsEmail == value) return;
                _tipsEmail = value;
                this.OnPropertyChanged("ShowCheckedTipsEmail");
            }
        }

        public bool ShowCheckedBillingAlertText
        {
            get
            {
                return _billText;
            }
            set
            {
                if (_billText == value) return;
                _billText = value;
                this.OnPropertyChanged("ShowCheckedBillingAlertText");
            }
        }

        public bool ShowCheckedPaymentReminderText
        {
            get
            {
                return _reminderText;
            }
            set
            {
                if (_reminderText == value) return;
                _reminderText = value;
                this.OnPropertyChanged("ShowCheckedPaymentReminderText");
            }
        }

        public bool ShowCheckedPaymentReceivedText
        {
            get
            {
                return _receivedText;
            }
            set
            {
                if (_receivedText == value) return;
                _receivedText = value;
                this.OnPropertyChanged("ShowCheckedPaymentReceivedText");
            }
        }

        public bool ShowCheckedPolicyCancelText
        {
            get
            {
                return _cancelText;
            }
            set
            {
                if (_cancelText == value) return;
                _cancelText = value;
                this.OnPropertyChanged("ShowCheckedPolicyCancelText");
            }
        }

        public bool ShowCheckedClaimsStatusText
        {
            get
            {
                return _claimsText;
            }
            set
            {
                if (_claimsText == value) return;
                _claimsText = value;
                this.OnPropertyChanged("ShowCheckedClaimsStatusText");
            }
        }

        /// <summary>
        /// Starts false, because the constructor writes only the backing fields. Any toggle sets it
        /// true, and only a successful save sets it back to false.
        /// </summary>
        public bool SubmitButtonEnabled
        {
            get
            {
                return _submitButtonEnabled;
            }
            set
            {
                if (_submitButtonEnabled == value) return;
                _submitButtonEnabled = value;
                this.OnPropertyChanged("SubmitButtonEnabled");
            }
        }

        public string BillingAlertsLabelText
        {
            get
            {
                return "My bill is ready";
            }
        }

        public string PaymentReminderLabelText
        {
            get
            {
                return "Payment reminder";
            }
        }

        public string PaymentReceivedLabelText
        {
            get
            {
                return "Payment received";
            }
        }

        public string PolicyCancelLabelText
        {
            get
            {
                return "Policy cancellation notice";
            }
        }

        public string ClaimsStatusLabelText
        {
            get
            {
                return "Claim status updates";
            }
        }

        public string MarketingHeaderLabel
        {
            get
            {
                return "News and offers";
            }
        }

        public string MarketingBenefitsLabelText
        {
            get
            {
                return "Benefits and discounts";
            }
        }

        public string MarketingNewsLabelText
        {
            get
            {
                return "Company news";
            }
        }

        public string MarketingTipsLabelText
        {
            get
            {
                return "Safety tips";
            }
        }

        /// <summary>
        /// Shows "Clear all" only while all six e-mail flags are set. The flag setters do not
        /// notify this caption, so Toggle raises it after every command.
        /// </summary>
        public string SelectAllEmailsText
        {
            get
            {
                return AllEmails ? "Clear all" : "Select all";
            }
        }

        public string SelectAllTextsText
        {
            get
            {
                return AllTexts ? "Clear all" : "Select all";
            }
        }

        public bool ShowSelectAllEmails
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// This and ShowTextVerifyInstructions both follow EnableTextAlerts, so exactly one of them
        /// is true.
        /// </summary>
        public bool ShowSelectAllTexts
        {
            get
            {
                return EnableTextAlerts;
            }
        }

        /// <summary>
        /// Read live from the profile at each call. Nothing in this class raises PropertyChanged
        /// for it or for the four properties derived from it.
        /// </summary>
        public bool EnableTextAlerts
        {
            get
            {
                return _userProfile.HasVerifiedMobileNumber;
            }
        }

        public bool ShowTextVerifyInstructions
        {
            get
            {
                return !EnableTextAlerts;
            }
        }

        /// <summary>
        /// Unverified mobile numbers dim the text section to half opacity; verified ones show it
        /// fully.
        /// </summary>
        public double TextStackOpacity
        {
            get
            {
                return EnableTextAlerts ? 1 : 0.5;
            }
        }

        /// <summary>
        /// Read at each call, not stored. AllTexts and SetTexts both consult it to decide whether
        /// the claims text box takes part.
        /// </summary>
        public bool ClaimsTextPreferenceEnabled
        {
            get
            {
                return AppSelectOptions.ClaimsTextPreferenceEnabled;
            }
        }

        /// <summary>
        /// Rebuilt on each read from the profile's current e-mail and mobile number; a null value
        /// leaves a gap in the sentence.
        /// </summary>
        public FormattedString NotificationsInfoText
        {
            get
            {
                return new FormattedString { Spans = { new Span { Text = $"E-mails are sent to {_userProfile.Email}. Texts are sent to {_userProfile.MobilePhone}; message and data rates may apply." } } };
            }
        }

        public FormattedString PrivacyAndTermsText
        {
            get
            {
                return new FormattedString { Spans = { new Span { Text = "Reply STOP to any text to stop text alerts." } } };
            }
        }

        /// <summary>
        /// Each read of a command property builds a new Command around the same toggle, through
        /// Toggle.
        /// </summary>
        public Command MyBillEmailCommand
        {
            get
            {
                return Toggle(() => ShowCheckedBillingAlertEmail = !ShowCheckedBillingAlertEmail);
            }
        }

        public Command PaymentReminderEmailCommand
        {
            get
            {
                return Toggle(() => ShowCheckedPaymentReminderEmail = !ShowCheckedPaymentReminderEmail);
            }
        }

        public Command PaymentReceivedEmailCommand
        {
            get
            {
                return Toggle(() => ShowCheckedPaymentReceivedEmail = !ShowCheckedPaymentReceivedEmail);
            }
        }

        public Command MarketingBenefitsEmailCommand
        {
            get
            {
                return Toggle(() => ShowCheckedBenefitsEmail = !ShowCheckedBenefitsEmail);
            }
        }

        public Command MarketingNewsEmailCommand
        {
            get
            {
                return Toggle(() => ShowCheckedNewsEmail = !ShowCheckedNewsEmail);
            }
        }

        public Command MarketingTipsEmailCommand
        {
            get
            {
                return Toggle(() => ShowCheckedTipsEmail = !ShowCheckedTipsEmail);
            }
        }

        public Command BillingAlertsTextCommand
        {
            get
            {
                return Toggle(() => ShowCheckedBillingAlertText = !ShowCheckedBillingAlertText);
            }
        }

        public Command PaymentReminderTextCommand
        {
            get
            {
                return Toggle(() => ShowCheckedPaymentReminderText = !ShowCheckedPaymentReminderText);
            }
        }

        public Command PaymentReceivedTextCommand
        {
            get
            {
                return Toggle(() => ShowCheckedPaymentReceivedText = !ShowCheckedPaymentReceivedText);
            }
        }

        public Command PolicyCancelTextCommand
        {
            get
            {
                return Toggle(() => ShowCheckedPolicyCancelText = !ShowCheckedPolicyCancelText);
            }
        }

        public Command ClaimsStatusTextCommand
        {
            get
            {
                return Toggle(() => ShowCheckedClaimsStatusText = !ShowCheckedClaimsStatusText);
            }
        }

        /// <summary>
        /// Sets all six e-mail flags to the opposite of AllEmails. If any one is unchecked, all
        /// become checked; if all are checked, all clear.
        /// </summary>
        public Command SelectAllEmailsCommand
        {
            get
            {
                return Toggle(() => SetEmails(!AllEmails));
            }
        }

        /// <summary>
        /// When the claims text preference is off, select all leaves claims text unchecked.
        /// AllTexts then ignores that box, so the caption still changes to "Clear all".
        /// </summary>
        public Command SelectAllTextsCommand
        {
            get
            {
                return Toggle(() => SetTexts(!AllTexts));
            }
        }

        /// <summary>
        /// Created once in the constructor, unlike the checkbox commands, which are rebuilt on each
        /// read.
        /// </summary>
        public Command SubmitCommand { get; }

        private bool AllEmails
        {
            get
            {
                return _billEmail && _reminderEmail && _receivedEmail && _benefitsEmail && _newsEmail && _tipsEmail;
            }
        }

        /// <summary>
        /// _claimsText counts only when the claims preference is enabled. For example, with the
        /// preference off and the other four text flags set, AllTexts is true.
        /// </summary>
        private bool AllTexts
        {
            get
            {
                return _billText && _reminderText && _receivedText && _cancelText && (_claimsText || !ClaimsTextPreferenceEnabled);
            }
        }
        #endregion

        /// <summary>
        /// The constructor assigns backing fields rather than properties, so no notifications fire
        /// and SubmitButtonEnabled stays false until the first toggle.
        /// </summary>
        public AlertsViewModel(INavigation navigation, UserProfile userProfile) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Notifications".ToUpper();
            _userProfile = userProfile;
            SubmitCommand = new Command(async () => await SubmitClicked());

            // E-mail is on for Email or EmailAndTextMessage. The three marketing flags are the
            // inverse of the profile's opt-outs.
            _billEmail = HasEmail(userProfile.AlertBillIsReady);
            _reminderEmail = HasEmail(userProfile.AlertPaymentReminder);
            _receivedEmail = HasEmail(userProfile.AlertPaymentReceived);
            _benefitsEmail = !userProfile.BenefitsOptOut;
            _newsEmail = !userProfile.NewsOptOut;
            _tipsEmail = !userProfile.TipsOptOut;
            // Text flags are read for five alert types, including policy cancel and claims status,
            // which have no e-mail box here.
            _billText = IsTextMessageType(userProfile.AlertBillIsReady);
            _reminderText = IsTextMessageType(userProfile.AlertPaymentReminder);
            _receivedText = IsTextMessageType(userProfile.AlertPaymentReceived);
            _cancelText = IsTextMessageType(userProfile.AlertPolicyCancel);
            _claimsText = IsTextMessageType(userProfile.AlertClaimsStatus);
        }

        /// <summary>
        /// Runs the change first, then enables Submit and raises both select-all captions. The
        /// captions must come after the change so that they read the new flags, and AllEmails and
        /// AllTexts give no notifications of their own.
        /// </summary>
        private Command Toggle(Action change)
        {
            return new Command(() =>
            {
                change();
                SubmitButtonEnabled = true;
                OnPropertyChanged(nameof(SelectAllEmailsText));
                OnPropertyChanged(nameof(SelectAllTextsText));
            });
        }

        /// <summary>
        /// The chained assignment passes the same value through every setter in turn, so each box
        /// raises its own notification only if it changed.
        /// </summary>
        private void SetEmails(bool value)
        {
            ShowCheckedBillingAlertEmail = ShowCheckedPaymentReminderEmail = ShowCheckedPaymentReceivedEmail =
            ShowCheckedBenefitsEmail = ShowCheckedNewsEmail = ShowCheckedTipsEmail = value;
        }

        private void SetTexts(bool value)
        {
            ShowCheckedBillingAlertText = ShowCheckedPaymentReminderText = ShowCheckedPaymentReceivedText = ShowCheckedPolicyCancelText = value;
            // Claims text is checked only when both the value and the preference are true, so
            // clearing always unchecks it, while select all never checks it while the option is
            // off.
            ShowCheckedClaimsStatusText = value && ClaimsTextPreferenceEnabled;
        }

        private static bool HasEmail(MessageDeliveryType type)
        {
            return type == MessageDeliveryType.Email || type == MessageDeliveryType.EmailAndTextMessage;
        }

        /// <summary>
        /// The mapping is: both flags give EmailAndTextMessage, e-mail only gives Email, text only
        /// gives TextMessage, and neither gives None.
        /// </summary>
        private static MessageDeliveryType Delivery(bool email, bool text)
        {
            return email && text ? MessageDeliveryType.EmailAndTextMessage : email ? MessageDeliveryType.Email : text ? MessageDeliveryType.TextMessage : MessageDeliveryType.None;
        }

        private async Task SubmitClicked()
        {
            // The read-only check comes before IsBusy is set, so no overlay appears and the
            // profile is left unchanged.
            if (IsReadOnly)
            {
                await DisplayAlertAsync("Message", "All data is read-only while impersonating users.", "Ok");
                return;
            }

            IsBusy = true;
            try
            {
                TrackEvent("Alerts Save Clicked");
                _userProfile.AlertBillIsReady = Delivery(_billEmail, _billText);
                _userProfile.AlertPaymentReminder = Delivery(_reminderEmail, _reminderText);
                _userProfile.AlertPaymentReceived = Delivery(_receivedEmail, _receivedText);
                // Policy cancel and claims status keep their e-mail part from the profile's
                // current value, and only the text part follows the checkbox. For example, Email
                // with the text box checked becomes EmailAndTextMessage.
                _userProfile.AlertPolicyCancel = Delivery(HasEmail(_userProfile.AlertPolicyCancel), _cancelText);
                _userProfile.AlertClaimsStatus = Delivery(HasEmail(_userProfile.AlertClaimsStatus), _claimsText);
                _userProfile.BenefitsOptOut = !_benefitsEmail;
                _userProfile.NewsOptOut = !_newsEmail;
                _userProfile.TipsOptOut = !_tipsEmail;

                var result = await AccountProvider.UpdatePreferences(_userProfile);
                // result?.Status sends a null result to the default case, which reports a general
                // error.
                switch (result?.Status)
                {
                    case SubmitResultStatus.Success:
                        // Submit is disabled only on success; after any failure
                        // SubmitButtonEnabled stays true, so the same choices can be sent again.
                        SubmitButtonEnabled = false;
                        ShowToast("Your notification settings have been saved.", 3000);
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        await DisplayAlertAsync("Error", result.Message, "Ok");
                        break;
                    default:
                        await HandlePageError(AppMessages.Error_General);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from building or saving lands here, by which point the profile may
                // already hold the new values.
                await HandlePageError(AppMessages.Error_General, ex);
            }
            finally
            {
                // Runs on every path once busy was set, including the alert and error branches, so
                // the overlay is always cleared.
                IsBusy = false;
            }
        }
    }
}
