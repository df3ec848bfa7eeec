// Me tab, menu and shared popups, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using Rg.Plugins.Popup.Extensions;
using TorleLin.Contracts.MyAccount;
using TorleLin.Views;
using Xunit;

namespace TorleLin.Tests
{
    /// <summary>
    /// Joining the "App" collection makes xUnit run these tests one after another, together with
    /// every other class in that collection, instead of in parallel. This matters because they all
    /// drive the shared static Phone and Steps state.
    /// </summary>
    [Collection("App")]
    public class ProfileTests
    {
        /// <summary>
        /// Signs in, opens the fifth tab by its zero-based index 4, and checks that the three menu
        /// rows exist. It then returns the screen after tapping Profile, so callers can assert on
        /// the profile page right away.
        /// </summary>
        static string Profile()
        {
            Steps.SignedIn();
            var me = Steps.Tab(4);
            Assert.Contains("Profile", me);
            Assert.Contains("Notifications", me);
            Assert.Contains("Paperless", me);
            return Phone.Do("tap", "tap: Profile");
        }

        [Fact]
        public void ProfileRefusesAnEmptyNameSavesANameAndChecksThePasswordRules()
        {
            // The first name entry has an empty label and holds the seeded name. Clearing it
            // through that label tests the required-name alert before any save succeeds.
            Assert.Contains("entry \"\": Pat Jones", Profile());
            Phone.Do("type", "entry \"\": Pat Jones", "");
            Phone.Do("tap", "button: Save");
            Assert.Contains("Name is required", Phone.Screen);
            Phone.Answer("Ok");
            // Entry "2" is the same name field, addressed by its on-screen index. After the alert
            // is dismissed, the screen lists each element as "[n] kind".
            Phone.Do("type", "2", "Patricia Jones");
            Assert.Contains("Your profile has been updated.", Phone.Do("tap", "button: Save"));
            // Waiting for the greeting confirms that the saved name reaches other parts of the UI,
            // not just the success message. The greeting uses only the first word, "Patricia".
            Assert.Contains("Hi, Patricia", Phone.WaitFor("Hi, Patricia"));

            Phone.Do("tap", "button: Change password");
            // Fills the change-password popup and taps Update, returning the resulting screen. It
            // is called once per rule, and each call is followed by Answer("Ok") so the next
            // attempt starts from the same popup.
            string Password(string current, string next, string confirm)
            {
                // Collects the indexes of every "[n] entry" line on the current screen. Taking the
                // last three keeps the page's own entries out and fills current, new and confirm
                // in that order.
                var entries = Regex.Matches(Phone.Screen, @"^\[(\d+)\] entry", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
                Phone.Do("type", entries[^3], current);
                Phone.Do("type", entries[^2], next);
                Phone.Do("type", entries[^1], confirm);
                return Phone.Do("tap", "button: Update password");
            }
            // "short" breaks the composition rule, so the message listing the required character
            // classes appears.
            Assert.Contains("1 uppercase, 1 lowercase, 1 special character, and 1 number", Password("Passw0rd!", "short", "short"));
            Phone.Answer("Ok");
            // The two new values differ only in their last digit, which isolates the confirm-match
            // rule.
            Assert.Contains("must match", Password("Passw0rd!", "NewPassw0rd!23", "NewPassw0rd!24"));
            Phone.Answer("Ok");
            // The new password is valid and confirmed, so only the wrong current password can
            // cause this refusal.
            Assert.Contains("Your current password is incorrect.", Password("wrong", "NewPassw0rd!23", "NewPassw0rd!23"));
            Phone.Answer("Ok");
            Assert.Contains("Password updated", Password("Passw0rd!", "NewPassw0rd!23", "NewPassw0rd!23"));
        }

        [Fact]
        public void ChangeLoginEmailChecksBothEntriesThenShowsThePendingChangeWithResendAndCancel()
        {
            Profile();
            Phone.Do("tap", "button: Change");
            Phone.Do("type", "2", "pat.new@example.com");
            Phone.Do("type", "3", "pat.other@example.com");
            // Entries 2 and 3 are the new e-mail and its confirmation. A mismatch is refused
            // before anything is sent.
            Assert.Contains("Email addresses do not match", Phone.Do("tap", "button: Update"));
            Phone.Answer("Ok");
            Phone.Do("type", "3", "pat.new@example.com");
            // With matching entries, a toast page is shown instead of an alert. The wait
            // afterwards lets it close and the profile page return before the test navigates.
            Assert.Contains("ToastMessagePage", Phone.Do("tap", "button: Update"));
            Phone.WaitFor("--- ProfilePage");

            // Leaving and reopening Profile reloads it, so the pending-change banner appears only
            // if the backend kept the request.
            Steps.Back();
            var profile = Phone.Do("tap", "tap: Profile");
            Assert.Contains("Email address change to pat.new@example.com. It is pending your verification.", profile);
            Assert.Contains("Resending the verification code", Phone.Do("tap", "button: Resend"));
            Phone.WaitFor("--- ProfilePage");
            Assert.Contains("Your pending activity has been cancelled.", Phone.Do("tap", "button: Cancel change"));
            // After Cancel change, the reloaded profile must no longer mention the pending
            // verification.
            Assert.DoesNotContain("pending your verification", Phone.WaitFor("--- ProfilePage"));
        }

        [Fact]
        public void PhonePopupVerifiesANewMobileWithThePrintedCodeThenOpensAlertsAndAddsAndRemovesAHomePhone()
        {
            Profile();
            // The first Remove opens a confirmation that warns about text notifications, and the
            // second Remove confirms it. Once the mobile number is gone, an Add button takes its
            // place as element 5.
            Phone.Do("tap", "button: Remove");
            Assert.Contains("This will turn off any text notifications", Phone.Screen);
            Phone.Do("tap", "button: Remove");
            Assert.Contains("[5] button: Add", Phone.WaitFor("button: Add"));

            Phone.Do("tap", "button: Add");
            Phone.Do("type", "1", "6145550199");
            Phone.Do("tap", "button: Add");
            // The unchecked box must be ticked before Send code is used in this flow.
            Phone.Do("tap", "tap: [checkbox_unchecked.png]");
            // Steps.Opened captures what the action sends out, and the six-digit code is read from
            // that text. The code is never hard-coded.
            var sent = Steps.Opened(() => Phone.Do("tap", "button: Send code"));
            var code = Regex.Match(sent, @"verification code is (\d{6})").Groups[1].Value;
            // The wrong code is always different from the real one. If the printed code is 000000,
            // 111111 is typed; otherwise 000000 is typed.
            Phone.Do("type", "1", code == "000000" ? "111111" : "000000");
            Assert.Contains("Invalid or expired code", Phone.Do("tap", "button: Verify"));
            Phone.Do("type", "1", code);
            Assert.Contains("Your phone number is now verified.", Phone.Do("tap", "button: Verify"));
            Phone.Do("tap", "button: Finish");
            // Finishing verification leads straight to the alerts page. That page shows the new
            // number, and claim status texts are not yet opted in.
            Assert.IsType<AlertsPage>(Phone.Page);
            Assert.Contains("Texts are sent to 6145550199", Phone.Screen);
            Assert.Contains("[checkbox_unchecked.png] Claim status updates", Phone.Screen);

            Steps.Back();
            Assert.Contains("6145550199", Phone.WaitFor("6145550199"));
            // Element 8 is the existing home phone row, and the Remove tapped next deletes it.
            Phone.Do("tap", "8");
            Phone.Do("tap", "button: Remove");
            // The trailing newline makes the wait match only when Add is the whole line at index
            // 7. That is the layout once the home number is gone.
            Assert.DoesNotContain("6145550100", Phone.WaitFor("[7] button: Add\n"));
            Phone.Do("tap", "7");
            Phone.Do("type", "1", "6145550188");
            // A home phone is saved without a verification code, unlike the mobile number above.
            Assert.Contains("Your phone number is now saved.", Phone.Do("tap", "button: Add"));
            Phone.Do("tap", "button: Finish");
            Assert.Contains("6145550188", Phone.WaitFor("6145550188"));
        }

        [Fact]
        public void AlertsSelectAllIsSavedAndShownAgain()
        {
            Steps.SignedIn();
            Steps.Tab(4);
            var alerts = Phone.Do("tap", "tap: Notifications");
            Assert.Contains("[checkbox_unchecked.png] Company news", alerts);
            // The Update settings button stays hidden until a checkbox changes.
            Assert.DoesNotContain("Update settings", alerts);
            Phone.Do("tap", "tap: Select all");
            Assert.Contains("Your notification settings have been saved.", Phone.Do("tap", "button: Update settings"));

            Phone.WaitFor("--- AlertsPage");
            Steps.Back();
            var again = Phone.Do("tap", "tap: Notifications");
            // Reopening Notifications reloads the saved settings. Checked boxes here prove that
            // Select all was stored, not just drawn.
            Assert.Contains("[checkbox_checked.png] Company news", again);
            Assert.Contains("[checkbox_checked.png] Payment received", again);
            // With every box checked, the toggle row offers Clear all instead of Select all.
            Assert.Contains("tap: Clear all", again);
        }

        [Fact]
        public void PaperlessAsksForTheTermsTheFirstTimeAndSavesTheSwitches()
        {
            Steps.SignedIn();
            Steps.Tab(4);
            var paperless = Phone.Do("tap", "tap: Paperless");
            Assert.Contains("Paperless billing isn't available for life policies.", paperless);
            // Switch 7 can be toggled without asking for terms, so no agreement text appears.
            Phone.Do("toggle", "7");
            Assert.DoesNotContain("You have agreed", Phone.WaitFor("---"));

            // Switch 4 is the first paperless switch turned on in this session, and it opens the
            // terms popup. The box must be ticked before Agree takes effect.
            Phone.Do("toggle", "4");
            Assert.Contains("popup TermsPopup", Phone.WaitFor("popup TermsPopup"));
            Phone.Do("tap", "tap: [checkbox_unchecked.png]");
            Phone.Do("tap", "button: Agree");
            Assert.Contains("You have agreed to the Paperless Terms & Conditions", Phone.WaitFor("You have agreed"));
            Steps.Back();
            // Waiting for idle lets the save finish before Paperless is reopened. Otherwise the
            // reload could still show the switch off.
            Platform.WaitIdle();
            Phone.Do("tap", "tap: Paperless");
            Assert.Contains("[4] switch: on", Phone.WaitFor("[4] switch: on"));
        }

        [Fact]
        public void MenuShowsTheUserAboutShowsVersionSupportAndDeviceAndReadOnlySessionsAreRefused()
        {
            // This account's sessions are read-only. Both a password update and a settings update
            // are expected to be refused with the same alert.
            Steps.SignedIn("viewer@example.com", "Viewer123");
            Steps.Tab(4);
            Phone.Do("tap", "tap: Profile");
            Phone.Do("tap", "button: Change password");
            Assert.Contains("All data is read-only while impersonating users.", Phone.Do("tap", "button: Update password"));
            Phone.Answer("Ok");
            Steps.Back();
            Phone.Do("tap", "tap: Notifications");
            Phone.Do("tap", "tap: Select all");
            Assert.Contains("All data is read-only while impersonating users.", Phone.Do("tap", "button: Update settings"));
            Phone.Answer("Ok");

            Phone.Do("tap", "toolbar: Menu");
            // The menu shows the profile's e-mail, pat.jones, not the viewer login used to sign
            // in.
            Assert.Contains("pat.jones@example.com", Phone.WaitFor("pat.jones@example.com"));
            var about = Phone.Do("tap", "ABOUT APP");
            Assert.Contains("Version ", about);
            // Tapping the support number opens a tel: link with a 1 placed before the ten digits
            // shown.
            Assert.Contains("tel:18005550118", Steps.Opened(() => Phone.Do("tap", "tap: 8005550118")));
            Assert.Contains("Device id: ", Phone.WaitFor("Device id: "));
        }

        [Fact]
        public void PaperlessEmailChangeNeedsMatchingEntriesThenSavesTheAccountEmail()
        {
            Steps.SignedIn();
            Steps.Tab(4);
            // Only opening Paperless must not record a save event.
            Assert.DoesNotContain("Update Paperless Save Clicked", Steps.Opened(() => Phone.Do("tap", "tap: Paperless")));
            // Reads the profile straight from the provider and blocks on Result. The change page
            // is then pushed on the UI loop for the second paperless setting.
            var profile = Phone.App.AccountProvider.GetProfile().Result;
            Steps.OnLoop(() => Phone.Page.Navigation.PushAsync(new PaperlessEmailChange(profile, profile.PaperlessSettings[1])));
            Phone.Do("type", "2", "pat.bills@example.com");
            Phone.Do("type", "3", "pat.other@example.com");
            // Save stays disabled while the two e-mail entries differ. The matching value typed
            // next enables it.
            Assert.Contains("button: Save (disabled)", Phone.Screen);
            Phone.Do("type", "3", "pat.bills@example.com");
            Assert.Contains("Your Paperless settings have been successfully updated.", Phone.Do("tap", "button: Save"));
            // The saved address is checked in the provider's profile, not only in the on-screen
            // message.
            Assert.Equal("pat.bills@example.com", Phone.App.AccountProvider.GetProfile().Result.PaperlessSettings[1].AccountEmail);
        }

        [Fact]
        public void FeedbackPositiveAndNegativePathsSendEachStepAndEndWithTheirText()
        {
            Steps.SignedIn();
            // Waits for idle, pushes the feedback popup on the UI loop, and returns the screen
            // once its "Enjoying" question shows. Both paths below start this way.
            string Open() { Platform.WaitIdle(); Steps.OnLoop(() => Phone.App.MainPage.Navigation.PushPopupAsync(new FeedBackPage(FeedbackJourney.Claims))); return Phone.WaitFor("Enjoying"); }

            // Everything sent while the positive path runs is collected, so both the start event
            // and the final submission can be checked.
            var sent = Steps.Opened(() =>
            {
                Assert.Contains("Enjoying the Brameren Insurance app?", Open());
                Assert.Contains("How about telling us what you liked?", Phone.Do("tap", "Yes!"));
                Phone.Do("tap", "Ok, sure");
                // g_scale4 is the rating choice that yields rating 4 in the submitted entry.
                Phone.Do("tap", "g_scale4");
                Phone.Do("type", "editor", "Great app");
                Assert.Contains("We got your feedback!", Phone.Do("tap", "button: Submit"));
                Phone.Do("tap", "button: Close");
            });
            Assert.Contains("FeedbackStarted", sent);
            Assert.Contains("SubmitFeedback answer True rating 4 Great app", sent);

            Open();
            Assert.Contains("Would you mind giving us some feedback?", Phone.Do("tap", "Not really"));
            Phone.Do("tap", "Ok, sure");
            // On the negative path, Cancel still ends on the same thank-you text as Submit.
            Assert.Contains("We got your feedback!", Phone.Do("tap", "button: Cancel"));
        }
    }
}
