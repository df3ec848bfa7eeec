/*
 * Backs the about-app page. The constructor fills the version text, tech support number, page
 * title and two commands, and outside the Prod environment starts a background load of the push
 * token and device id. Every bindable setter raises PropertyChanged only when the value actually
 * changes, so repeated sets cause no extra UI updates. The Show flags start false and are switched
 * on only when the matching value is found, which lets the page hide those rows otherwise.
 */
using TorleLin.Helpers;

using TorleLin.Views;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.UI;

using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class AboutApplicationViewModel : BaseViewModel
    {
        string applicationVersion;
        /// <summary>
        /// Application version displayed in AboutApp page
        /// </summary>
        public string ApplicationVersion
        {
            get => applicationVersion;
            set
            {
                        // The comparison is ordinal: a change in letter case alone counts as a
                        // change and raises the event, while setting null over null does not.
                        if (string.Equals(applicationVersion, value, StringComparison.Ordinal))
                return;

                        applicationVersion = value;
                OnPropertyChanged(nameof(ApplicationVersion));
            }
        }

        string techSupportPhoneNumber;
        /// <summary>
        /// Phone Number label text in TechSupport section of Aboutapp page
        /// </summary>
        public string TechSupportPhoneNumber
        {
            get => techSupportPhoneNumber;
            set
            {
                        if (string.Equals(techSupportPhoneNumber, value, StringComparison.Ordinal))
                return;

                        techSupportPhoneNumber = value;
                OnPropertyChanged(nameof(TechSupportPhoneNumber));
            }
        }

        ICommand techSupportPhoneNumberCommand;
        /// <summary>
        /// Executes when TechSupport phone number is tapped. It will automatically ask user to call TechSupport number.
        /// </summary>
        public ICommand TechSupportPhoneNumberCommand
        {
            get => techSupportPhoneNumberCommand;
            // The setter is private, and the command is assigned once in the constructor, so
            // outside code cannot swap it.
            private set
            {
                        if (object.Equals(techSupportPhoneNumberCommand, value))
                return;

                        techSupportPhoneNumberCommand = value;
                OnPropertyChanged(nameof(TechSupportPhoneNumberCommand));
            }
        }

        ICommand privacySecurityCommand;
        /// <summary>
        /// Execution when privacy statement link is clicked and will navigate to privacy statement page.
        /// </summary>
        public ICommand PrivacySecurityCommand
        {
            get => privacySecurityCommand;
            private set
            {
                        if (object.Equals(privacySecurityCommand, value))
                return;

                        privacySecurityCommand = value;
                OnPropertyChanged(nameof(PrivacySecurityCommand));
            }
        }


        /// <summary>
        /// Each view model creates its own credentials store, which is used here only to read the
        /// push token.
        /// </summary>
        readonly ICredentialsStore _CredentialsStore = new CredentialsStore();

        bool showPushToken = false;
        /// <summary>
        /// Should the user be able to see the push token
        /// </summary>
        public bool ShowPushToken
        {
            get => this.showPushToken;
            set
            {
                if (this.showPushToken == value)
                    return;

                this.showPushToken = value;
                this.OnPropertyChanged(nameof(this.ShowPushToken));
            }
        }

        string pushToken;
        /// <summary>
        /// The FCM Push Notification token
        /// </summary>
        public string PushToken
        {
            get => pushToken;
            set
            {
                        if (string.Equals(pushToken, value, StringComparison.Ordinal))
                    return;

                        pushToken = value;
                OnPropertyChanged(nameof(PushToken));
            }
        }

        bool showDeviceId = false;
        /// <summary>
        /// Should the user be able to see the device Id
        /// </summary>
        public bool ShowDeviceId
        {
            get => this.showDeviceId;
            set
            {
                if (this.showDeviceId == value)
                    return;

                this.showDeviceId = value;
                this.OnPropertyChanged(nameof(this.ShowDeviceId));
            }
        }

        string deviceId;
        /// <summary>
        /// The Device Id
        /// </summary>
        public string DeviceId
        {
            get => deviceId;
            set
            {
                        if (string.Equals(deviceId, value, StringComparison.Ordinal))
                    return;

                        deviceId = value;
                OnPropertyChanged(nameof(DeviceId));
            }
        }

        public AboutApplicationViewModel(INavigation navigation) : base(navigation)
        {
            _navigation = navigation;
            ApplicationVersion = GetAppVersion();
            TechSupportPhoneNumber = GetDomainPhone(PhoneType.TechSupport).Phone;
            // The title is upper-cased at runtime, giving "ABOUT APP".
            PageDefaultTitle = "About app".ToUpper();
            TechSupportPhoneNumberCommand = new Command(TechSupportPhoneNumberCommandTapped);
            PrivacySecurityCommand = new Command(PrivacySecurityCommandTapped);

            // These debug details appear only outside Prod; in Prod the Show flags stay false and
            // the values stay null.
            if (EnvironmentMode != EnvironmentMode.Prod)
            {
                // Not awaited: the constructor returns at once, and the properties are set later
                // from a thread-pool thread, which raises PropertyChanged from there. The push
                // token is fetched first and the device id after it.
                Task.Run(async () =>
                {
                    string pushToken = await _CredentialsStore.GetDevicePushToken();
                    if (!String.IsNullOrEmpty(pushToken))
                    {
                        // The flag is set before the value, so the row becomes visible just before
                        // its text arrives; a null or empty token leaves both untouched.
                        ShowPushToken = true;
                        PushToken = pushToken;
                    }
                    string deviceId = await DeviceHelper.GetDeviceId();
                    if (!String.IsNullOrEmpty(deviceId))
                    {
                        ShowDeviceId = true;
                        DeviceId = deviceId;
                    }
                });
            }

        }

        /// <summary>
        /// Reads the property at tap time, so the number dialed is whatever TechSupportPhoneNumber
        /// holds at that moment.
        /// </summary>
        void TechSupportPhoneNumberCommandTapped()        { CallPhoneNumber(TechSupportPhoneNumber); }

        void PrivacySecurityCommandTapped()
        {
            // If the options have no Privacy-type URL, the tap does nothing; otherwise the first
            // match opens in a web view page titled "Privacy policy".
            var domaiNUrl = AppSelectOptions.DomainUrls.FirstOrDefault(x => x.Type == UrlType.Privacy);

            if (domaiNUrl != null)
            {
                _navigation.PushAsync(new GenericWebViewUrl(domaiNUrl.Url, "Privacy policy"));
            }
        }

        string GetAppVersion()
        {
            // GlobalInstance returns one shared platform implementation rather than a new one per
            // call. The result is then prefixed, so "1.4.2" becomes "Version 1.4.2".
            string versionName = DependencyService
                .Get<IVersionHelper>(DependencyFetchTarget.GlobalInstance)
                .GetCodeBuildVersion();

            return $"Version {versionName}";
        }
    }
}
