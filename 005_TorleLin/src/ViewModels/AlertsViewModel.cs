using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    /// <summary>
    /// Email and text-message alert choices of the profile. Each alert keeps one delivery type, so
    /// its email and text boxes are joined back into one value on submit.
    /// </summary>
    public class AlertsViewModel : BaseViewModel
    {
        private readonly UserProfile _userProfile;
        private bool billEmail, reminderEmail, receivedEmail, benefitsEmail, newsEmail, tipsEmail;
        private bool billText, reminderText, receivedText, cancelText, claimsText;
        private bool showSelectAllEmails, showSelectAllTexts;

        public string BillingAlertsLabelText => "My bill is ready";
        public string PaymentReminderLabelText => "Payment reminder";
        public string PaymentReceivedLabelText => "Payment received";
        public string PolicyCancelLabelText => "Policy cancellation";
        public string ClaimsStatusLabelText => "Claim status";
        public string MarketingHeaderLabel => "Marketing";
        public string MarketingBenefitsLabelText => "Benefits";
        public string MarketingNewsLabelText => "News";
        public string MarketingTipsLabelText => "Tips";
        public string SelectAllEmailsText => "Select all";
        public string SelectAllTextsText => "Select all";

        public bool ShowCheckedBillingAlertEmail { get => billEmail; set => Set(ref billEmail, value); }
        public bool ShowCheckedPaymentReminderEmail { get => reminderEmail; set => Set(ref reminderEmail, value); }
        public bool ShowCheckedPaymentReceivedEmail { get => receivedEmail; set => Set(ref receivedEmail, value); }
        public bool ShowCheckedBenefitsEmail { get => benefitsEmail; set => Set(ref benefitsEmail, value); }
        public bool ShowCheckedNewsEmail { get => newsEmail; set => Set(ref newsEmail, value); }
        public bool ShowCheckedTipsEmail { get => tipsEmail; set => Set(ref tipsEmail, value); }
        public bool ShowCheckedBillingAlertText { get => billText; set => Set(ref billText, value); }
        public bool ShowCheckedPaymentReminderText { get => reminderText; set => Set(ref reminderText, value); }
        public bool ShowCheckedPaymentReceivedText { get => receivedText; set => Set(ref receivedText, value); }
        public bool ShowCheckedPolicyCancelText { get => cancelText; set => Set(ref cancelText, value); }
        public bool ShowCheckedClaimsStatusText { get => claimsText; set => Set(ref claimsText, value); }
        public bool ShowSelectAllEmails { get => showSelectAllEmails; set => Set(ref showSelectAllEmails, value); }
        public bool ShowSelectAllTexts { get => showSelectAllTexts; set => Set(ref showSelectAllTexts, value); }

        public Command MyBillEmailCommand { get; }
        public Command PaymentReminderEmailCommand { get; }
        public Command PaymentReceivedEmailCommand { get; }
        public Command MarketingBenefitsEmailCommand { get; }
        public Command MarketingNewsEmailCommand { get; }
        public Command MarketingTipsEmailCommand { get; }
        public Command SelectAllEmailsCommand { get; }
        public Command BillingAlertsTextCommand { get; }
        public Command PaymentReminderTextCommand { get; }
        public Command PaymentReceivedTextCommand { get; }
        public Command PolicyCancelTextCommand { get; }
        public Command ClaimsStatusTextCommand { get; }
        public Command SelectAllTextsCommand { get; }
        public Command SubmitCommand { get; }

        /// <summary>
        /// Text alerts need a verified mobile number; without one the text boxes are greyed out.
        /// </summary>
        public bool EnableTextAlerts => _userProfile.HasVerifiedMobileNumber;
        public bool ShowTextVerifyInstructions => !EnableTextAlerts;
        public double TextStackOpacity => EnableTextAlerts ? 1 : 0.5;
        public bool ClaimsTextPreferenceEnabled => AppSelectOptions != null && AppSelectOptions.ClaimsTextPreferenceEnabled;
        public bool SubmitButtonEnabled => true;
        public FormattedString NotificationsInfoText => new FormattedString { Spans = { new Span { Text = Theme.Info.Text_PolicyBillingStatus_Paragraph } } };
        public FormattedString PrivacyAndTermsText => new FormattedString { Spans = { new Span { Text = Theme.Info.Text_Notifications_Paragraph } } };

        public AlertsViewModel(INavigation navigation, UserProfile userProfile) : base(navigation)
        {
            _userProfile = userProfile;
            PageDefaultTitle = "Alerts".ToUpper();

            billEmail = IsEmail(userProfile.AlertBillIsReady);
            reminderEmail = IsEmail(userProfile.AlertPaymentReminder);
            receivedEmail = IsEmail(userProfile.AlertPaymentReceived);
            benefitsEmail = !userProfile.BenefitsOptOut;
            newsEmail = !userProfile.NewsOptOut;
            tipsEmail = !userProfile.TipsOptOut;
            billText = IsTextMessageType(userProfile.AlertBillIsReady);
            reminderText = IsTextMessageType(userProfile.AlertPaymentReminder);
            receivedText = IsTextMessageType(userProfile.AlertPaymentReceived);
            cancelText = IsTextMessageType(userProfile.AlertPolicyCancel);
            claimsText = IsTextMessageType(userProfile.AlertClaimsStatus);
            UpdateSelectAll();

            MyBillEmailCommand = new Command(() => Toggle(() => ShowCheckedBillingAlertEmail = !billEmail));
            PaymentReminderEmailCommand = new Command(() => Toggle(() => ShowCheckedPaymentReminderEmail = !reminderEmail));
            PaymentReceivedEmailCommand = new Command(() => Toggle(() => ShowCheckedPaymentReceivedEmail = !receivedEmail));
            MarketingBenefitsEmailCommand = new Command(() => Toggle(() => ShowCheckedBenefitsEmail = !benefitsEmail));
            MarketingNewsEmailCommand = new Command(() => Toggle(() => ShowCheckedNewsEmail = !newsEmail));
            MarketingTipsEmailCommand = new Command(() => Toggle(() => ShowCheckedTipsEmail = !tipsEmail));
            SelectAllEmailsCommand = new Command(() => Toggle(() =>
                ShowCheckedBillingAlertEmail = ShowCheckedPaymentReminderEmail = ShowCheckedPaymentReceivedEmail =
                ShowCheckedBenefitsEmail = ShowCheckedNewsEmail = ShowCheckedTipsEmail = true));
            BillingAlertsTextCommand = new Command(() => ToggleText(() => ShowCheckedBillingAlertText = !billText));
            PaymentReminderTextCommand = new Command(() => ToggleText(() => ShowCheckedPaymentReminderText = !reminderText));
            PaymentReceivedTextCommand = new Command(() => ToggleText(() => ShowCheckedPaymentReceivedText = !receivedText));
            PolicyCancelTextCommand = new Command(() => ToggleText(() => ShowCheckedPolicyCancelText = !cancelText));
            ClaimsStatusTextCommand = new Command(() => ToggleText(() => ShowCheckedClaimsStatusText = !claimsText));
            SelectAllTextsCommand = new Command(() => ToggleText(() =>
            {
                ShowCheckedBillingAlertText = ShowCheckedPaymentReminderText = ShowCheckedPaymentReceivedText = ShowCheckedPolicyCancelText = true;
                ShowCheckedClaimsStatusText |= ClaimsTextPreferenceEnabled;
            }));
            SubmitCommand = new Command(async () => await Submit());
        }

        /// <summary>
        /// Writes the boxes back into the profile and saves it. Policy cancellation and claim status
        /// have no email box here, so their email part is kept as it was.
        /// </summary>
        public async Task Submit()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Alerts Save Clicked");
                _userProfile.AlertBillIsReady = Delivery(billEmail, billText);
                _userProfile.AlertPaymentReminder = Delivery(reminderEmail, reminderText);
                _userProfile.AlertPaymentReceived = Delivery(receivedEmail, receivedText);
                _userProfile.AlertPolicyCancel = Delivery(IsEmail(_userProfile.AlertPolicyCancel), cancelText);
                _userProfile.AlertClaimsStatus = Delivery(IsEmail(_userProfile.AlertClaimsStatus), claimsText);
                _userProfile.BenefitsOptOut = !benefitsEmail;
                _userProfile.NewsOptOut = !newsEmail;
                _userProfile.TipsOptOut = !tipsEmail;
                var submitResult = await AccountProvider.UpdatePreferences(_userProfile);
                if (submitResult == null)
                    HandlePageError();
                else
                    ShowToast(Theme.Info.Message_AlertsUpdateSuccess, 3000);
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

        private static bool IsEmail(MessageDeliveryType type) =>
            type == MessageDeliveryType.Email || type == MessageDeliveryType.EmailAndTextMessage;

        public static MessageDeliveryType Delivery(bool email, bool text) =>
            email && text ? MessageDeliveryType.EmailAndTextMessage
            : email ? MessageDeliveryType.Email
            : text ? MessageDeliveryType.TextMessage
            : MessageDeliveryType.None;

        private void Toggle(Action change)
        {
            change();
            UpdateSelectAll();
        }

        private void ToggleText(Action change)
        {
            if (EnableTextAlerts)
                Toggle(change);
        }

        /// <summary>
        /// "Select all" shows only while some box of its group is still empty.
        /// </summary>
        private void UpdateSelectAll()
        {
            ShowSelectAllEmails = !(billEmail && reminderEmail && receivedEmail && benefitsEmail && newsEmail && tipsEmail);
            ShowSelectAllTexts = EnableTextAlerts && !(billText && reminderText && receivedText && cancelText && (claimsText || !ClaimsTextPreferenceEnabled));
        }

        private void Set(ref bool field, bool value, [CallerMemberName] string propertyName = null)
        {
            if (field == value) return;
            field = value;
            OnPropertyChanged(propertyName);
        }
    }
}
