/*
 * Starts the shared app. The constructor gets the brand from the platform's ICompanyService,
 * installs that brand's theme in the static ViewConstants and in a ThemeManager, and chooses the
 * backend from an environment variable. It then builds the account provider from these choices and
 * opens the login page. After that the instance carries session state, such as user, tokens and
 * biometric flags, in plain settable properties, and writes log entries to standard error through
 * a nested ILog.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.Helpers;
using TorleLin.UI;
using TorleLin.UI.CustomUI;
using TorleLin.UI.Themes;
using TorleLin.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorleLin
{
    public partial class App : Application
    {
        public ThemeManager Theme { get; }
        public ILog Log { get; } = new ConsoleLog();
        public IMyAccountProvider AccountProvider { get; set; }
        public AppSelectOptions AppSelectOptions { get; set; }
        public EnvironmentMode EnvironmentMode { get; set; }
        public EnvironmentApi EnvironmentApi { get; set; }
        public bool DevMode { get; set; }
        public bool IsReadOnly { get; set; }
        public string CurrentUser { get; set; }
        public string AuthToken { get; set; }
        public DateTime TokenExpirationDateTime { get; set; }
        public string PushToken { get; set; }
        public bool EnableBiometricCheck { get; set; } = true;
        public bool IsFaceId { get; set; }
        public bool AllowFeedback { get; set; }
        public bool AllowEftFeedback { get; set; }
        /// <summary>
        /// Pixels divided by density give device-independent units, and the cast truncates them: a
        /// display 1080 pixels wide at density 2.625 gives 411.
        /// </summary>
        public int ScreenWidth => (int)(DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density);
        public int ScreenHeight => (int)(DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density);

        public App()
        {
            // The brand is applied to ViewConstants.CurrentTheme and Theme before
            // InitializeComponent loads App.xaml. The same flag is passed to
            // CachingAccountProvider below.
            var isBrameren = DependencyService.Get<ICompanyService>().IsBrameren();
            ViewConstants.IsBrameren = isBrameren;
            ViewConstants.CurrentTheme = isBrameren ? new Brameren() : new Integrity();
            Theme = new ThemeManager(ViewConstants.CurrentTheme);

            InitializeComponent();

            // The Localhost setting points the app at a local backend.
            var localhost = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TORLELIN_LOCALHOST_URL"));
            // Any non-empty TORLELIN_LOCALHOST_URL selects Mdl with the Localhost API; if it is
            // unset or empty, the app uses Prod with the Default API. Only the variable's presence
            // is checked, never its value.
            EnvironmentMode = localhost ? EnvironmentMode.Mdl : EnvironmentMode.Prod;
            EnvironmentApi = localhost ? EnvironmentApi.Localhost : EnvironmentApi.Default;
            AccountProvider = new CachingAccountProvider(Log, isBrameren, EnvironmentMode, EnvironmentApi);

            LoadLoginPage();
        }

        public void LoadLoginPage(string email = null)
        {
            // Replaces MainPage with a fresh NavigationPage, so the earlier navigation stack is no
            // longer shown; the optional email is handed to LoginPage.
            MainPage = new NavigationPage(new LoginPage(email));
        }

        class ConsoleLog : ILog
        {
            public void Log(Exception ex) => Console.Error.WriteLine(ex);

            /// <summary>
            /// A null dictionary is logged as empty. Pairs print in KeyValuePair form, so an entry
            /// id = 7 adds "[id, 7]" after the exception.
            /// </summary>
            public void Log(Exception ex, System.Collections.Generic.IDictionary<string, string> additionalInformation) =>
                Console.Error.WriteLine($"{ex} {string.Join(", ", additionalInformation ?? new System.Collections.Generic.Dictionary<string, string>())}");

            public void Log(string message) => Console.Error.WriteLine(message);
        }
    }
}
