/*
 * Shows email notification preferences as four on/off switches read from a user profile, and saves
 * them back. The constructor maps each profile alert setting to a boolean. UpdatePreferences then
 * writes the switches back into the same profile object and submits it through the account
 * provider. The busy flag is held around the save, and failures go to the shared page error
 * handler.
 */
using System;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
        /// <summary>
        /// This is the same profile instance given to the constructor; UpdatePreferences changes it
        /// in place before submitting it.
        /// </summary>
        UserProfile _userProfile;

        private bool _billingAlerts;
        public bool BillingAlerts
        {
            get
            {
                return _billingAlerts;
            }
            set
            {
                // Each switch raises PropertyChanged only on a real change, so setting the same
                // value again does not refresh the bindings.
                if (_billingAlerts == value) return;
                _billingAlerts = value;
                this.OnPropertyChanged("BillingAlerts");
            }
        }
        private bool _policyCancel;
        public bool PolicyCancel
        {
            get
            {
                return _policyCancel;
            }
            set
            {
                if (_policyCancel == value) return;
                _policyCancel = value;
                this.OnPropertyChanged("PolicyCancel");
            }
        }
        private bool _paymentReceived;
        public bool PaymentReceived
        {
            get
            {
                return _paymentReceived;
            }
            set
            {
                if (_paymentReceived == value) return;
                _paymentReceived = value;
                this.OnPropertyChanged("PaymentReceived");
            }
        }
        private bool _paymentReminder;
        public bool PaymentReminder
        {
            get
            {
                return _paymentReminder;
            }
            set
            {
                if (_paymentReminder == value) return;
                _paymentReminder = value;
                this.OnPropertyChanged("PaymentReminder");
            }
        }

        private string _textNotifications;
        public string TextNotifications
        {
            get
            {
                return _textNotifications;
            }
            set
            {
                if (string.Equals(_textNotifications, value, StringComparison.Ordinal)) return;
                _textNotifications = value;
                this.OnPropertyChanged("TextNotifications");
            }
        }

        private string _textPolicyBillingStatus;
        public string TextPolicyBillingStatus
        {
            get
            {
                return _textPolicyBillingStatus;
            }
            set
            {
                if (string.Equals(_textPolicyBillingStatus, value, StringComparison.Ordinal)) return;
                _textPolicyBillingStatus = value;
                this.OnPropertyChanged("TextPolicyBillingStatus");
            }
        }

        public NotificationsViewModel(INavigation navigation, UserProfile userProfile) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Notifications".ToUpper();
            _userProfile = userProfile;

            // With a null profile, all four switches stay false.
            if (_userProfile!=null)
            {
                // Only the Email delivery type counts as on; any other value shows the switch as
                // off.
                BillingAlerts = (_userProfile.AlertBillIsReady == MessageDeliveryType.Email);
                PolicyCancel = (_userProfile.AlertPolicyCancel == MessageDeliveryType.Email);
                PaymentReceived = (_userProfile.AlertPaymentReceived == MessageDeliveryType.Email);
                PaymentReminder = (_userProfile.AlertPaymentReminder == MessageDeliveryType.Email);
            }
            // The explanatory paragraphs come from the theme text, not from the profile.
            TextNotifications = Theme.Info.Text_Notifications_Paragraph;
            TextPolicyBillingStatus = Theme.Info.Text_PolicyBillingStatus_Paragraph;
        }
       

        /// <summary>
        /// Must run after construction with a non-null profile. A null profile throws on the first
        /// assignment, and that exception goes to the catch block.
        /// </summary>
        async public Task UpdatePreferences()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Preferences Save Clicked");
                // Each switch is written back as either Email or None. A profile value that was
                // neither comes back as None when its switch is off.
                _userProfile.AlertBillIsReady = BillingAlerts ? MessageDeliveryType.Email : MessageDeliveryType.None;
                _userProfile.AlertPolicyCancel = PolicyCancel ? MessageDeliveryType.Email : MessageDeliveryType.None;
                _userProfile.AlertPaymentReceived = PaymentReceived ? MessageDeliveryType.Email : MessageDeliveryType.None;
                _userProfile.AlertPaymentReminder = PaymentReminder ? MessageDeliveryType.Email : MessageDeliveryType.None;
                var submitResult = await AccountProvider.UpdatePreferences(_userProfile);
                // A null result or one that is not a success is treated as a failed save.
                if (submitResult == null || submitResult.Status != SubmitResultStatus.Success)
                    HandlePageError();
            }
            catch (Exception ex)
            {
                // Any exception from the mapping or the provider call ends here with the default
                // message value and the exception.
                await HandlePageError(default(AppMessages), ex);
            }
            finally
            {
                // Runs on success, on a failed result and after an exception, so the page never
                // stays busy.
                IsBusy = false;
            }
        }
    }
}
