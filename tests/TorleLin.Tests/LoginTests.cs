// Sign-in jobs, run as a user would: the app on the device stand-in (stubs/Host) against the backend stand-in.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Akavache;
using Host;
using Microsoft.AspNetCore.Builder;
using TorleLin.Data.MyAccount;
using TorleLin.Helpers;
using TorleLin.UI.CustomUI;
using TorleLin.ViewModels;
using TorleLin.Views;
using Xamarin.Forms;
using Xunit;

// The app, the platform stand-in, the caches and the backend setting are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorleLin.Tests
{
    /// <summary>The phone: a fresh device and backend (or a restart of the app on the same device), and the user's commands.</summary>
    static class Phone
    {
        static WebApplication _backend;

        public static App App { get; private set; }

        public static void Start(bool restart = false)
        {
            // The device folder is named per process. A restart therefore finds files stored
            // earlier in the same run, while separate runs never share them.
            Environment.SetEnvironmentVariable("TORLELIN_DEVICE_DIR", Path.Combine(Path.GetTempPath(), "torlelin-tests-device-" + Environment.ProcessId));
            Platform.Init();
            // The app that runs now finishes its work (it stores the ID cards after sign-in) before the next start.
            Platform.WaitIdle();
            if (!restart)
            {
                // Waits for the previous backend to stop before a new one starts.
                _backend?.DisposeAsync().AsTask().Wait();
                // Each backend would otherwise watch its settings files, and the system allows few watchers.
                Environment.SetEnvironmentVariable("DOTNET_hostBuilder__reloadConfigOnChange", "false");
                // Port 0 lets the system choose a free port; the actual address is read back from
                // Urls and passed to the app through the environment.
                _backend = Backend.Server.Start("http://127.0.0.1:0");
                Environment.SetEnvironmentVariable("TORLELIN_LOCALHOST_URL", _backend.Urls.First() + "/MyAccountServices/");
                // Created without keeping the instance, ahead of the wipe. Each InvalidateAll is
                // waited on, so the fresh app sees no data from earlier tests.
                new CacheProvider();
                foreach (var cache in new[] { BlobCache.Secure, BlobCache.UserAccount, BlobCache.LocalMachine, BlobCache.InMemory })
                    System.Reactive.Linq.Observable.Wait(cache.InvalidateAll());
            }
            // The cast fails if the platform starts something other than App. WaitIdle and then
            // Settle let the startup work and its Loading overlay pass.
            App = (App)Platform.Start();
            Platform.WaitIdle();
            Settle();
        }

        /// <summary>Waits while the page shows its busy overlay and asks nothing.</summary>
        static string Settle()
        {
            // Polls for at most 100 × 200 ms, about 20 seconds. It stops early once the overlay
            // text is gone or as soon as a prompt is waiting.
            for (var i = 0; i < 100 && Screen.Contains("Loading...") && Platform.Prompts.Count == 0; i++) Thread.Sleep(200);
            return Screen;
        }

        public static string Screen => Platform.Show().Text;
        public static Page Page => Platform.Show().Page;
        /// <summary>
        /// Reads the binding context on the platform loop; the cast throws if the top page's view
        /// model is not of type T.
        /// </summary>
        public static T ViewModel<T>() => Platform.Loop.Invoke(() => (T)Page.BindingContext);

        /// <summary>Works the item whose line holds target (or has that number): "tap", "type" (with text), "pick" (with index).</summary>
        public static string Do(string verb, string target, string text = null)
        {
            // A numeric target, as in Do("tap", "4"), is used as the item number with no search
            // and no wait. Any other target is searched for up to 50 × 200 ms.
            var numbered = int.TryParse(target, out var n);
            var screen = Screen;
            Match item = null;
            for (var i = 0; !numbered && (item = Find(screen, target)) == null && i < 50; i++)
            {
                Thread.Sleep(200);
                screen = Screen;
            }
            Assert.True(numbered || item != null, $"no \"{target}\" on the screen:\n{screen}");
            // For example, the screen line "[3] button: Log in" yields item 3 for the target
            // "button: Log in".
            if (!numbered) n = int.Parse(item.Groups[1].Value);
            // Trim removes the trailing space when no text is given, so the command is "tap 3"
            // rather than "tap 3 ".
            Assert.Null(Platform.Do($"{verb} {n} {text}".Trim()));
            return Settle();
        }

        /// <summary>
        /// Matches lines of the form "[number] text" and returns the first one whose text contains
        /// target, so a short target picks the earliest matching line.
        /// </summary>
        static Match Find(string screen, string target) =>
            Regex.Matches(screen, @"^\[(\d+)\] (.*)$", RegexOptions.Multiline).FirstOrDefault(m => m.Groups[2].Value.Contains(target));

        public static string WaitFor(string text)
        {
            // Returns the screen even if the text never appears, leaving the caller's assertion to
            // fail.
            for (var i = 0; i < 100 && !Screen.Contains(text); i++) Thread.Sleep(200);
            return Screen;
        }

        public static string Answer(string choice)
        {
            // Choices render as "answer N: choice". Waiting for ": choice" finds the line, and the
            // regex then takes N.
            var screen = WaitFor(": " + choice);
            var answer = Regex.Match(screen, @"answer (\d+): " + Regex.Escape(choice));
            Assert.True(answer.Success, $"no answer \"{choice}\" on the screen:\n{screen}");
            Assert.Null(Platform.Do("answer " + answer.Groups[1].Value));
            return Settle();
        }

        public static string SignIn(string email, string password)
        {
            Do("type", "entry \"Email\"", email);
            Do("type", "entry \"Password\"", password);
            return Do("tap", "button: Log in");
        }
    }

    [Collection("App")]
    public class LoginTests
    {
        [Fact]
        public void StartShowsTheLoginPageWithTheBrandAndCompanyName()
        {
            Phone.Start();

            Assert.IsType<LoginPage>(Phone.Page);
            Assert.Equal(ViewConstants.IsBrameren, DependencyService.Get<ICompanyService>().IsBrameren());
            Assert.Equal(EnvironmentApi.Localhost, Phone.App.EnvironmentApi);
            Assert.Contains("New to Brameren Insurance? Create account", Phone.Screen);
            Assert.Contains("About Brameren Insurance", Phone.Screen);
        }

        [Fact]
        public void RightPasswordLandsOnTheMainTabsAndStoresTheIdCards()
        {
            Phone.Start();
            // The fingerprint offer appears right after sign-in; answering No lands on the tabs
            // with Policies first.
            Assert.Contains("Touch Id Settings", Phone.SignIn("pat.jones@example.com", "Passw0rd!"));
            Phone.Answer("No");

            Assert.Contains("tabs: 1 Policies *", Phone.Screen);
            Assert.Equal("pat.jones@example.com", Phone.App.CurrentUser);
            // The stored cards can be read here because Start waits for the app's post-sign-in
            // work, as noted there.
            Assert.Contains(new InsuranceCardStore().GetInsuranceCards().Result, c => c.PolicyNumber == "A1000001");
        }

        [Fact]
        public void WrongPasswordOrEmptyFieldShowsTheMessageAndStaysOnLogin()
        {
            Phone.Start();
            Assert.Contains("The e-mail address or password you entered is incorrect.", Phone.SignIn("pat.jones@example.com", "wrong"));
            Assert.IsType<LoginPage>(Phone.Page);

            // A fresh Start before the second attempt gives it an empty form and a new backend.
            Phone.Start();
            Assert.Contains("The e-mail address or password you entered is incorrect.", Phone.SignIn("", "Passw0rd!"));
            Assert.IsType<LoginPage>(Phone.Page);
            // Signing in correctly on the same page must replace the earlier error text.
            var signingIn = Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Assert.Contains("Touch Id Settings", signingIn);
            Assert.DoesNotContain("is incorrect", signingIn);
        }

        [Fact]
        public void RememberMeFillsTheEmailButNotThePasswordAfterSignOutAndRestart()
        {
            Phone.Start();
            Phone.Do("tap", "Remember me");
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");
            SignOut();

            // A restart keeps the backend and the caches. The remembered email is filled in, but
            // the password in the view model is empty.
            Phone.Start(restart: true);
            Assert.Contains("entry \"Email\": pat.jones@example.com", Phone.Screen);
            Assert.Equal("", Phone.ViewModel<LoginPageViewModel>().UserPassText);
            Assert.Contains("[checkbox_checked.png] Remember me", Phone.Screen);
        }

        [Fact]
        public void FingerprintSignInAfterOptingIn()
        {
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("Yes");

            Phone.Start(restart: true);
            // After the user opts in, the restarted app opens with the fingerprint dialog, whose
            // choices are a matching touch and a non-matching one.
            Assert.Contains("fingerprint dialog", Phone.Screen);
            Assert.Contains("tabs: 1 Policies *", Phone.Answer("touch the sensor"));
            Phone.Start(restart: true);
            Assert.Contains("We could not authenticate you", Phone.Answer("touch it with another finger"));
        }

        [Fact]
        public void OfflineCardsShowTheLastSignInsCardsOrTheTurnedOnHint()
        {
            Phone.Start();
            // Before any sign-in, the offline card entry shows only a hint popup.
            Assert.Contains("offline insurance cards turned on", Phone.Do("tap", "Insurance card"));
            Phone.Answer("Ok");
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");

            Phone.Start(restart: true);
            Assert.Contains("Policy number: A1000001", Phone.Do("tap", "Insurance card"));
        }

        [Fact]
        public void SignOutGoesBackToLoginAndClearsTheOfflineCards()
        {
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");
            SignOut();

            Assert.IsType<LoginPage>(Phone.Page);
            // Unlike a restart, sign-out must leave no stored cards.
            Assert.False(new InsuranceCardStore().HasStoredInsuranceCards().Result);
        }

        [Fact]
        public void DevModeShowsTheServerPickerAndAChosenApiRebuildsTheProvider()
        {
            Phone.Start();
            var provider = Phone.App.AccountProvider;
            // Typing this email reveals the developer code field, and entering the code sets
            // DevMode and shows the server picker.
            Phone.Do("type", "entry \"Email\"", "@@@zzz@@@");
            Assert.Contains("entry \"Developer code\"", Phone.Screen);
            Phone.Do("type", "Developer code", "867-5309");
            Assert.True(Phone.App.DevMode);

            // Picking index 1 selects UAT. Changing the API builds a new AccountProvider, hence
            // the NotSame check against the instance saved before.
            Phone.Do("pick", "picker \"Server\"", "1");
            Assert.Equal(EnvironmentApi.UAT, Phone.App.EnvironmentApi);
            Assert.NotSame(provider, Phone.App.AccountProvider);
        }

        static void SignOut()
        {
            // The DIY prompt may still be open after sign-in; it is dismissed with Later before
            // the menu is used.
            if (Phone.Screen.Contains("DIY Inspection")) Phone.Answer("Later");
            Phone.Do("tap", "toolbar: Menu");
            Phone.Do("tap", "LOGOUT");
        }
    }
}
