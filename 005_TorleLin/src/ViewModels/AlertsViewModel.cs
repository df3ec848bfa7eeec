using System;
using System.Runtime.CompilerServices;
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
        private readonly UserProfile _userProfile;
        private bool _billEmail, _reminderEmail, _receivedEmail, _benefitsEmail, _newsEmail, _tipsEmail;
        private bool _billText, _reminderText, _receivedText, _cancelText, _claimsText, _submitButtonEnabled;

        public bool ShowCheckedBillingAlertEmail { get => _billEmail; set => Set(ref _billEmail, value); }
        public bool ShowCheckedPaymentReminderEmail { get => _reminderEmail; set => Set(ref _reminderEmail, value); }
        public bool ShowCheckedPaymentReceivedEmail { get => _receivedEmail; set => Set(ref _receivedEmail, value); }
        public bool ShowCheckedBenefitsEmail { get => _benefitsEmail; set => Set(ref _benefitsEmail, value); }
        public bool ShowCheckedNewsEmail { get => _newsEmail; set => Set(ref _newsEmail, value); }
        public bool ShowCheckedTipsEmail { get => _tipsEmail; set => Set(ref _tipsEmail, value); }
        public bool ShowCheckedBillingAlertText { get => _billText; set => Set(ref _billText, value); }
        public bool ShowCheckedPaymentReminderText { get => _reminderText; set => Set(ref _reminderText, value); }
        public bool ShowCheckedPaymentReceivedText { get => _receivedText; set => Set(ref _receivedText, value); }
        public bool ShowCheckedPolicyCancelText { get => _cancelText; set => Set(ref _cancelText, value); }
        public bool ShowCheckedClaimsStatusText { get => _claimsText; set => Set(ref _claimsText, value); }
        public bool SubmitButtonEnabled { get => _submitButtonEnabled; set => Set(ref _submitButtonEnabled, value); }

        public string BillingAlertsLabelText => "My bill is ready";
        public string PaymentReminderLabelText => "Payment reminder";
        public string PaymentReceivedLabelText => "Payment received";
        public string PolicyCancelLabelText => "Policy cancellation notice";
        public string ClaimsStatusLabelText => "Claim status updates";
        public string MarketingHeaderLabel => "News and offers";
        public string MarketingBenefitsLabelText => "Benefits and discounts";
        public string MarketingNewsLabelText => "Company news";
        public string MarketingTipsLabelText => "Safety tips";
        public string SelectAllEmailsText => AllEmails ? "Clear all" : "Select all";
        public string SelectAllTextsText => AllTexts ? "Clear all" : "Select all";
        public bool ShowSelectAllEmails => true;
        public bool ShowSelectAllTexts => EnableTextAlerts;
        public bool EnableTextAlerts => _userProfile.HasVerifiedMobileNumber;
        public bool ShowTextVerifyInstructions => !EnableTextAlerts;
        public double TextStackOpacity => EnableTextAlerts ? 1 : 0.5;
        public bool ClaimsTextPreferenceEnabled => AppSelectOptions.ClaimsTextPreferenceEnabled;
        public FormattedString NotificationsInfoText => new FormattedString { Spans = { new Span { Text = $"E-mails are sent to {_userProfile.Email}. Texts are sent to {_userProfile.MobilePhone}; message and data rates may apply." } } };
        public FormattedString PrivacyAndTermsText => new FormattedString { Spans = { new Span { Text = "Reply STOP to any text to stop text alerts." } } };

        public Command MyBillEmailCommand => Toggle(() => ShowCheckedBillingAlertEmail = !ShowCheckedBillingAlertEmail);
        public Command PaymentReminderEmailCommand => Toggle(() => ShowCheckedPaymentReminderEmail = !ShowCheckedPaymentReminderEmail);
        public Command PaymentReceivedEmailCommand => Toggle(() => ShowCheckedPaymentReceivedEmail = !ShowCheckedPaymentReceivedEmail);
        public Command MarketingBenefitsEmailCommand => Toggle(() => ShowCheckedBenefitsEmail = !ShowCheckedBenefitsEmail);
        public Command MarketingNewsEmailCommand => Toggle(() => ShowCheckedNewsEmail = !ShowCheckedNewsEmail);
        public Command MarketingTipsEmailCommand => Toggle(() => ShowCheckedTipsEmail = !ShowCheckedTipsEmail);
        public Command BillingAlertsTextCommand => Toggle(() => ShowCheckedBillingAlertText = !ShowCheckedBillingAlertText);
        public Command PaymentReminderTextCommand => Toggle(() => ShowCheckedPaymentReminderText = !ShowCheckedPaymentReminderText);
        public Command PaymentReceivedTextCommand => Toggle(() => ShowCheckedPaymentReceivedText = !ShowCheckedPaymentReceivedText);
        public Command PolicyCancelTextCommand => Toggle(() => ShowCheckedPolicyCancelText = !ShowCheckedPolicyCancelText);
        public Command ClaimsStatusTextCommand => Toggle(() => ShowCheckedClaimsStatusText = !ShowCheckedClaimsStatusText);
        public Command SelectAllEmailsCommand => Toggle(() => SetEmails(!AllEmails));
        public Command SelectAllTextsCommand => Toggle(() => SetTexts(!AllTexts));
        public Command SubmitCommand { get; }

        private bool AllEmails => _billEmail && _reminderEmail && _receivedEmail && _benefitsEmail && _newsEmail && _tipsEmail;
        private bool AllTexts => _billText && _reminderText && _receivedText && _cancelText && (_claimsText || !ClaimsTextPreferenceEnabled);

        public AlertsViewModel(INavigation navigation, UserProfile userProfile) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Notifications".ToUpper();
            _userProfile = userProfile;
            SubmitCommand = new Command(async () => await SubmitClicked());

            _billEmail = HasEmail(userProfile.AlertBillIsReady);
            _reminderEmail = HasEmail(userProfile.AlertPaymentReminder);
            _receivedEmail = HasEmail(userProfile.AlertPaymentReceived);
            _benefitsEmail = !userProfile.BenefitsOptOut;
            _newsEmail = !userProfile.NewsOptOut;
            _tipsEmail = !userProfile.TipsOptOut;
            _billText = IsTextMessageType(userProfile.AlertBillIsReady);
            _reminderText = IsTextMessageType(userProfile.AlertPaymentReminder);
            _receivedText = IsTextMessageType(userProfile.AlertPaymentReceived);
            _cancelText = IsTextMessageType(userProfile.AlertPolicyCancel);
            _claimsText = IsTextMessageType(userProfile.AlertClaimsStatus);
        }

        private void Set(ref bool field, bool value, [CallerMemberName] string name = null)
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(name);
        }

        private Command Toggle(Action change) => new Command(() =>
        {
            change();
            SubmitButtonEnabled = true;
            OnPropertyChanged(nameof(SelectAllEmailsText));
            OnPropertyChanged(nameof(SelectAllTextsText));
        });

        private void SetEmails(bool value) =>
            ShowCheckedBillingAlertEmail = ShowCheckedPaymentReminderEmail = ShowCheckedPaymentReceivedEmail =
            ShowCheckedBenefitsEmail = ShowCheckedNewsEmail = ShowCheckedTipsEmail = value;

        private void SetTexts(bool value)
        {
            ShowCheckedBillingAlertText = ShowCheckedPaymentReminderText = ShowCheckedPaymentReceivedText = ShowCheckedPolicyCancelText = value;
            ShowCheckedClaimsStatusText = value && ClaimsTextPreferenceEnabled;
        }

        private static bool HasEmail(MessageDeliveryType type) =>
            type == MessageDeliveryType.Email || type == MessageDeliveryType.EmailAndTextMessage;

        private static MessageDeliveryType Delivery(bool email, bool text) =>
            email && text ? MessageDeliveryType.EmailAndTextMessage : email ? MessageDeliveryType.Email : text ? MessageDeliveryType.TextMessage : MessageDeliveryType.None;

        private async Task SubmitClicked()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Alerts Save Clicked");
                _userProfile.AlertBillIsReady = Delivery(_billEmail, _billText);
                _userProfile.AlertPaymentReminder = Delivery(_reminderEmail, _reminderText);
                _userProfile.AlertPaymentReceived = Delivery(_receivedEmail, _receivedText);
                _userProfile.AlertPolicyCancel = Delivery(HasEmail(_userProfile.AlertPolicyCancel), _cancelText);
                _userProfile.AlertClaimsStatus = Delivery(HasEmail(_userProfile.AlertClaimsStatus), _claimsText);
                _userProfile.BenefitsOptOut = !_benefitsEmail;
                _userProfile.NewsOptOut = !_newsEmail;
                _userProfile.TipsOptOut = !_tipsEmail;

                var result = await AccountProvider.UpdatePreferences(_userProfile);
                switch (result?.Status)
                {
                    case SubmitResultStatus.Success:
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
                await HandlePageError(AppMessages.Error_General, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
