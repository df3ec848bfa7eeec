// Before sign-in and right after it: registration, forgot e-mail/password, help, set password, paperless sync, terms.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Host;
using Rg.Plugins.Popup.Services;
using TorleLin.ViewModels;
using TorleLin.Views;
using Xamarin.Forms;
using Xunit;
using Reason = TorleLin.ViewModels.RegistrationFailedViewModel.RegistrationFailReason;

namespace TorleLin.Tests
{
    /// <summary>
    /// These tests share the collection, and so the sequential run, with the profile tests because
    /// they use the same static Phone and Platform.
    /// </summary>
    [Collection("App")]
    public class RegistrationTests
    {
        /// <summary>
        /// Looks up a pattern string in the running app's resources and matches text against it.
        /// Phone.Start must have run first so Application.Current exists.
        /// </summary>
        static bool Matches(string key, string text) => Regex.IsMatch(text, (string)Application.Current.Resources[key]);

        /// <summary>
        /// Starts registration from the sign-in screen and submits a policy number. It returns the
        /// screen that follows.
        /// </summary>
        static string FindPolicy(string number)
        {
            Phone.Do("tap", "Create account");
            Phone.Do("type", "entry", number);
            return Phone.Do("tap", "button: Next");
        }

        /// <summary>
        /// Fills the date of birth and ZIP on the verification step, then submits.
        /// </summary>
        static string Verify(string dateOfBirth, string zip)
        {
            Phone.Do("type", "date:", dateOfBirth);
            Phone.Do("type", "entry", zip);
            return Phone.Do("tap", "button: Next");
        }

        [Fact]
        public void RegisterAnInsuredOfATwoInsuredPolicyThenSignInWithTheNewLogin()
        {
            Phone.Start();
            // The lowercase number is accepted. The failure test below uses it in uppercase, so
            // case does not matter.
            FindPolicy("a1000007");
            Verify("1990-07-04", "43017");
            // This policy has two insured people, so a picker appears before account details.
            Assert.IsType<RegistrationSelectInsured>(Phone.Page);
            Phone.Do("tap", "Chris Doe");
            Phone.Do("tap", "button: Next");

            Phone.Do("type", "1", "chris.doe@example.com");
            // Password rules are checked while typing, so the message shows before Finish is
            // tapped.
            Assert.Contains("Password doesn't meet requirements", Phone.Do("type", "2", "short"));
            Phone.Do("type", "2", "Abcdefgh1!x");
            Assert.Contains("Passwords don't match", Phone.Do("type", "4", "Abcdefgh1!y"));
            Phone.Do("type", "4", "Abcdefgh1!x");
            Assert.Contains("Check your inbox", Phone.Do("tap", "button: Finish"));
            Assert.Contains("[paper_airplane.png]", Phone.Screen);
            // OK returns to sign-in with the new e-mail already filled in.
            Assert.Contains("entry \"Email\": chris.doe@example.com", Phone.Do("tap", "button: OK"));

            Phone.SignIn("chris.doe@example.com", "Abcdefgh1!x");
            Phone.Answer("No");
            Assert.DoesNotContain("LoginPage", Phone.Screen);
        }

        [Fact]
        public void EachFailureReasonShowsTheFailedPageWithItsText()
        {
            Phone.Start();
            Assert.Contains("We couldn't find a policy with that number", FindPolicy("Z9999999"));
            Assert.Contains("[registration_failed.png]", Phone.Screen);
            Phone.Do("tap", "button: Try again");
            // Try again on the not-found page goes back to policy entry. A valid number then
            // reaches the verification step.
            Phone.Do("type", "entry", "A1000007");
            Phone.Do("tap", "button: Next");
            // The birth date is one day off, so the details do not match.
            Assert.Contains("doesn't match what we have on file", Verify("1990-07-05", "43017"));
            Phone.Do("tap", "button: Try again");
            Assert.IsType<RegistrationAlmostTherePage>(Phone.Page);

            // Restarting puts the app back at sign-in before the already-registered case.
            Phone.Start();
            FindPolicy("A1000001");
            Assert.Contains("An account is already registered for this policy", Verify("1980-04-12", "43215"));
            Assert.Contains("[registration_exists.png]", Phone.Screen);
            Phone.Do("tap", "button: Log in");
            Assert.IsType<LoginPage>(Phone.Page);
        }

        [Fact]
        public void FailedPageTextAndButtonFollowTheReason()
        {
            Phone.Start();
            // The first argument is null. Only the properties derived from the reason and e-mail
            // are read.
            var notValid = new RegistrationFailedViewModel(null, Reason.NotValid, null);
            var exists = new RegistrationFailedViewModel(null, Reason.AlreadyExists, "pat.jones@example.com");

            Assert.True(notValid.ShowNotValid && !notValid.ShowNotFound && notValid.ButtonText == "Try again");
            Assert.True(exists.ShowAlreadyExists && exists.ButtonText == "Log in");
            Assert.Contains("pat.jones@example.com", exists.ExistingText);
        }

        [Fact]
        public void PolicyNumberAndPasswordRulesComeFromTheAppResources()
        {
            Phone.Start();
            // "ab" is too short, and "A1-000" contains a hyphen, so both fail.
            Assert.True(Matches("PolicyNumberRegEx", "a1000007") && !Matches("PolicyNumberRegEx", "ab") && !Matches("PolicyNumberRegEx", "A1-000"));
            Assert.True(Matches("PasswordRegEx", "Abcdefgh1!x"));
            // Each rejected value changes one thing: no uppercase, no digit, or too short.
            Assert.False(Matches("PasswordRegEx", "abcdefgh1!x") || Matches("PasswordRegEx", "Abcdefghi!x") || Matches("PasswordRegEx", "Abc1!x"));
            // The exclusions pattern accepts the valid password but not one that contains "<".
            Assert.True(Matches("PasswordExclusionsRegEx", "Abcdefgh1!x") && !Matches("PasswordExclusionsRegEx", "Abc<defg1!"));
        }

        [Fact]
        public void ForgotEmailRefusesAMalformedNumberThenReturnsToLoginWithTheEmail()
        {
            Phone.Start();
            Phone.Do("tap", "Help");
            Phone.Do("tap", "tap: I forgot my email");
            Phone.Do("type", "entry", "ab");
            // A malformed number raises an alert and does not move to the date step.
            Assert.Contains("Enter a valid policy number", Phone.Do("tap", "button: Next"));
            Phone.Answer("Ok");

            Phone.Do("type", "entry", "A1000001");
            Assert.Contains("Date of birth", Phone.Do("tap", "button: Next"));
            Phone.Do("type", "date:", "1980-04-12");
            Phone.Do("type", "entry", "43215");
            Phone.Do("tap", "button: Submit");
            // Submitting the right details returns to sign-in with the recovered e-mail filled in.
            Assert.Contains("entry \"Email\": pat.jones@example.com", Phone.WaitFor("LoginPage"));
        }

        [Fact]
        public void ForgotPasswordRefusesAnEmptyEmailAndShowsTheResultMessage()
        {
            Phone.Start();
            Phone.Do("tap", "Help");
            Phone.Do("tap", "tap: I forgot my password");
            Assert.Contains("Email is required", Phone.Do("tap", "button: Submit"));
            Phone.Answer("Ok");

            Phone.Do("type", "entry", "nobody@example.com");
            Assert.Contains("We couldn't find an account with that e-mail address.", Phone.Do("tap", "button: Submit"));
            // An unknown address still returns to sign-in, and Help must be reopened for the next
            // try.
            Phone.WaitFor("LoginPage");
            Phone.Do("tap", "Help");
            Phone.Do("tap", "tap: I forgot my password");
            Phone.Do("type", "entry", "sam.lee@example.com");
            Assert.Contains("We sent a temporary password to sam.lee@example.com.", Phone.Do("tap", "button: Submit"));
        }

        [Fact]
        public void HelpRowsLeadWhereTheySay()
        {
            Phone.Start();
            Phone.Do("tap", "Help");
            Phone.Do("tap", "tap: I forgot my password");
            Assert.IsType<ForgotPasswordPage>(Phone.Page);
            // The platform back action leaves the forgot-password page, so the second Help row can
            // be checked from sign-in.
            Platform.Do("back");
            Phone.Do("tap", "Help");
            Phone.Do("tap", "tap: I forgot my email");
            Assert.IsType<ForgotEmailPage>(Phone.Page);
        }

        [Fact]
        public void ExpiredPasswordIsSetAfterSignInAndTheNewOneSignsIn()
        {
            Phone.Start();
            // Console output is redirected to capture the temporary password that is printed. The
            // finally block restores it even if a step throws.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Phone.Do("tap", "Help");
                Phone.Do("tap", "tap: I forgot my password");
                Phone.Do("type", "entry", "sam.lee@example.com");
                Phone.Do("tap", "button: Submit");
            }
            finally { Console.SetOut(console); }
            Phone.WaitFor("LoginPage");
            // The capture runs to the first whitespace and drops the trailing period.
            var temporary = Regex.Match(output.ToString(), @"temporary password is (\S+)\.").Groups[1].Value;

            Phone.SignIn("sam.lee@example.com", temporary);
            Phone.Answer("No");
            // Signing in with the temporary password leads to the set-password page instead of the
            // main tabs.
            Assert.IsType<SetPasswordPage>(Phone.Page);
            Phone.Do("type", "1", "Newpassw0rd!");
            Phone.Do("type", "3", "Newpassw0rd!");
            Phone.Do("tap", "button: Finish");
            Phone.WaitFor("LoginPage");

            // The new password signs in and goes on to the paperless sync modal.
            Assert.Contains("modal PaperlessSync", Phone.SignIn("sam.lee@example.com", "Newpassw0rd!"));
        }

        [Fact]
        public void PaperlessSyncSavesTheEmailAndGoesOnToTheMainTabs()
        {
            Phone.Start();
            Phone.SignIn("sam.lee@example.com", "Secret123");
            Phone.Answer("No");
            // With a single e-mail on file, sync only confirms where notices will go.
            Assert.Contains("Your Paperless email notifications will now be sent to sam.lee@example.com", Phone.Screen);

            Assert.Contains("tabs: 1 Policies *", Phone.Do("tap", "button: Continue"));
        }

        [Fact]
        public void PaperlessSyncListsTheEmailsAndSavesThePickedOne()
        {
            Phone.Start();
            Phone.SignIn("kim.park@example.com", "Garden123");
            Phone.Answer("No");
            // With several e-mails, a picker is shown instead of a confirmation.
            Assert.Contains("Select your email address", Phone.Screen);

            Phone.Do("tap", "kim.bills@example.com");
            Assert.Contains("tabs: 1 Policies *", Phone.Do("tap", "button: Continue"));
            // Every paperless setting, not just one, now holds the picked address.
            Assert.All(Phone.App.AccountProvider.GetProfile().Result.PaperlessSettings, s => Assert.Equal("kim.bills@example.com", s.AccountEmail));
        }

        [Fact]
        public void TermsPopupsShowTheirTextAndReturnTheChoice()
        {
            Phone.Start();
            string choice = null;
            // Records whether the popup sends the "Agreed" message. The handler is removed before
            // the asserts, so a failure cannot leave it subscribed.
            MessagingCenter.Subscribe<string>(this, "Agreed", _ => choice = "Agreed");
            Platform.Loop.Invoke(() => PopupNavigation.Instance.PushAsync(new TermsPopup(null)));
            // Agree is disabled until the checkbox is ticked.
            Assert.Contains("button: Agree (disabled)", Phone.Screen);
            Phone.Do("tap", "checkbox_unchecked.png");
            Phone.Do("tap", "button: Agree");
            MessagingCenter.Unsubscribe<string>(this, "Agreed");
            Assert.Equal("Agreed", choice);
            // Agreeing closes the popup, leaving the popup stack empty.
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            Platform.Loop.Invoke(() => PopupNavigation.Instance.PushAsync(new MobileTermsConditionsPage()));
            Assert.Contains("text STOP to 55555", Phone.Screen);
            // Close pops the mobile terms popup.
            Phone.Do("tap", "button: Close");
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        }
    }
}
