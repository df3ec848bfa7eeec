// Claims tab and roadside jobs, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System;
using System.IO;
using System.Linq;
using Host;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using TorleLin.Views;
using Xamarin.Forms;
using Xunit;

namespace TorleLin.Tests
{
    /// <summary>Shared steps of the claims, finder, inspection and profile tests.</summary>
    static class Steps
    {
        /// <summary>
        /// Starts the app and signs in, declining a Touch Id offer if the first alert mentions it.
        /// Unless diy is null, it answers the prompt option ": " + diy when that option appears. It
        /// returns the screen text after these steps.
        /// </summary>
        public static string SignedIn(string email = "pat.jones@example.com", string password = "Passw0rd!", string diy = "Later")
        {
            Phone.Start();
            Phone.SignIn(email, password);
            if (Phone.WaitFor("=== alert").Contains("Touch Id")) Phone.Answer("No");
            // The answer is given only when WaitFor's text really contains the option; otherwise
            // the current screen is returned.
            return diy != null && Phone.WaitFor(": " + diy).Contains(": " + diy) ? Phone.Answer(diy) : Phone.Screen;
        }

        /// <summary>
        /// The tab command must return null from Platform.Do; the screen is read after it.
        /// </summary>
        public static string Tab(int n) { Assert.Null(Platform.Do("tab " + n)); return Phone.Screen; }

        public static string Back() { Assert.Null(Platform.Do("back")); return Phone.Screen; }

        /// <summary>What the app hands to the phone (dialler, browser, map app) while act runs.</summary>
        public static string Opened(Action act)
        {
            // Console.Out is swapped for a StringWriter while act runs. The finally block puts the
            // real writer back even if act throws, so later output is not lost.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { act(); } finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>
        /// Runs work on Platform.Loop and returns its result; the tests create and touch view
        /// models and views through this.
        /// </summary>
        public static T OnLoop<T>(Func<T> work) => Platform.Loop.Invoke(work);
    }

    /// <summary>
    /// Tests in the "App" collection, shared with FindersTests, are not run in parallel by xUnit,
    /// since they all drive the same static Phone.
    /// </summary>
    [Collection("App")]
    public class ClaimsTests
    {
        [Fact]
        public void ClaimsTabShowsItsTilesTheRoadsideTileByOptionAndTheOutageBanner()
        {
            Steps.SignedIn();
            var screen = Steps.Tab(3);
            foreach (var tile in new[] { "Report a claim", "Your claims", "Find a repair shop", "Roadside Assistance" })
                Assert.Contains(tile, screen);

            var vm = Steps.OnLoop(() =>
            {
                // These options are changed on the loop before the view model is built.
                // RoadsideVisible and the warning are expected to reflect them: the roadside
                // option is off, and a claims outage is added.
                Phone.App.AppSelectOptions.RoadsideEnabled = false;
                Phone.App.AppSelectOptions.SystemOutageInfo.SystemOutages.Add(new OutageInfo { System = SupportingSystem.MobileAppClaims, MessageText = "Claims are down" });
                return new ClaimsLandingViewModel(null);
            });
            Assert.False(vm.RoadsideVisible);
            Assert.True(vm.ShowWarningMessage);
            Assert.Equal("Claims are down", vm.WarningMessage);
        }

        [Fact]
        public void YourClaimsListsTheClaimsOfPoliciesWithClaimsAndShowsOpenAndPendingProgress()
        {
            Steps.SignedIn();
            Steps.Tab(3);
            // Only policies that have claims are listed, so the Whole Life policy is absent.
            var list = Phone.Do("tap", "Your claims");
            Assert.Contains("Claim no. C2600087", list);
            Assert.Contains("Homeowners H2000002", list);
            Assert.DoesNotContain("Whole Life", list);

            var open = Phone.Do("tap", "C2600087");
            foreach (var text in new[] { "Claim reported", "Damage appraisal", "Jane Doe", "Dana Whitfield 8005550131", "24-hour Loss-reporting center 8005550111" })
                Assert.Contains(text, open);
            // The adjuster's ten-digit number is dialled as a tel URI with a leading 1.
            Assert.Contains("tel:18005550131", Steps.Opened(() => Phone.Do("tap", "tap: Dana Whitfield")));

            Steps.Back();
            // This claim is pending and has no claim number, so it shows What to Expect instead of
            // Claim Activity.
            var pending = Phone.Do("tap", "Homeowners H2000002");
            Assert.Contains("What to Expect", pending);
            Assert.Contains("We received your claim and are assigning a claim number.", pending);
            Assert.DoesNotContain("Claim Activity", pending);
        }

        [Fact]
        public void ReportAClaimListsThePhonesAndTheFormChecksSubmitsAndListsTheNewClaim()
        {
            Steps.SignedIn();
            Steps.Tab(3);
            var report = Phone.Do("tap", "Report a claim");
            foreach (var text in new[] { "REPORT A CLAIM", "8005550111", "8005550112", "Safelite website", "Personal Auto" })
                Assert.Contains(text, report);

            Assert.Contains("[1] button: No", Phone.Do("tap", "tap: [auto.png] Personal Auto"));
            var form = Phone.Do("tap", "button: No");
            Assert.IsType<SubmitClaimPage>(Phone.Page);
            // Form entries are addressed by index. Entry 2 is prefilled with the signed-in email.
            Assert.Contains("[2] entry \"\": pat.jones@example.com", form);
            Phone.Do("type", "2", "pat.jones@example.com");
            Phone.Do("type", "3", "6145550101");
            Phone.Do("type", "5", "Columbus");
            Phone.Do("pick", "7", "35");
            // Entry 6 is still empty here, so submitting fails validation and the alert is
            // dismissed with Ok.
            Assert.Contains("All fields are required", Phone.Do("tap", "Submit claim"));
            Phone.Answer("Ok");

            Phone.Do("type", "6", "Franklin");
            var done = Phone.Do("tap", "Submit claim");
            // A feedback page may appear after submitting; it is declined in two taps.
            if (done.Contains("FeedBackPage"))
            {
                Phone.Do("tap", "Not really");
                done = Phone.Do("tap", "No, thanks");
            }
            Assert.Contains("Your claim has been submitted", done);
            // The new claim number is the trimmed line right after the first line starting "Claim
            // no.". It is then looked up in Your claims.
            var number = done.Split('\n').SkipWhile(l => !l.StartsWith("Claim no.")).Skip(1).First().Trim();
            Phone.Do("tap", "button: OK");
            Steps.Back();
            Assert.Contains("Claim no. " + number, Phone.Do("tap", "Your claims"));

            // A failed profile request shows the error, and the states still load.
            var failed = PoliciesTests.OnApp(new System.Collections.Generic.List<PolicyAccountSummary>(), () =>
            {
                Phone.App.AppSelectOptions.AllUsStates = new System.Collections.Generic.List<SelectOption> { new SelectOption() };
                Phone.App.AppSelectOptions.DomainPhones.Add(new DomainPhone { Type = PhoneType.Claims });
                var m = new SubmitClaimViewModel(Phone.App.MainPage.Navigation, new PolicyAccountSummary { Number = "A1" });
                m.PopulateFields();
                return m;
            });
            Assert.Contains("Oops! Something went wrong", Phone.WaitFor("Oops"));
            Assert.Single(failed.States);
        }

        [Fact]
        public void RoadsideRoutesByAccidentEligibilityAndUsagesAndTheRequestPageExitsOnItsUrls()
        {
            Steps.SignedIn();
            Steps.Tab(3);
            Phone.Do("tap", "Roadside Assistance");
            // Answering Yes leads to calling the Claims Center; answering No lists the vehicles.
            Phone.Answer("Yes");
            Assert.Contains("tel:18005550111", Steps.Opened(() => Phone.Do("tap", "Call Claims Center")));

            Steps.Back();
            Phone.Do("tap", "Roadside Assistance");
            var vehicles = Phone.Answer("No");
            Assert.Contains("2019 HOND CIVIC VIN 2HGFC2F59KH512345", vehicles);

            Phone.Do("tap", "2012 FORD F-150");
            // The F-150 has used up its roadside coverage, so it gets a coverage message and a
            // call button instead of a request.
            var exceeded = Phone.Answer("OK");
            Assert.Contains("exceeded your Roadside Assistance coverage", exceeded);
            Assert.Contains("button: Call Roadside Assistance", exceeded);

            Steps.Back();
            Phone.Do("tap", "2019 HOND CIVIC");
            Assert.Contains("/roadside/request/", Phone.Do("tap", "Get Roadside Assistance"));
            Steps.Back();
            Steps.Back();
            // After leaving the request page, the Civic's row offers Resume for the unfinished
            // request.
            Assert.Contains("Resume", Phone.WaitFor("2019 HOND CIVIC VIN 2HGFC2F59KH512345 Resume"));

            Phone.Do("tap", "2019 HOND CIVIC");
            var web = Steps.OnLoop(() => Phone.Page.FindByName<WebView>("webViewRef"));
            // Navigation events are sent to the web view by hand. A URL under /roadside/request/
            // must not be cancelled, while /roadside/close is cancelled and leads back to the
            // claims landing page after an Ok alert.
            var stay = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "http://127.0.0.1/roadside/request/x");
            var exit = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "http://127.0.0.1/roadside/close");
            Steps.OnLoop(() => { ((IWebViewController)web).SendNavigating(stay); ((IWebViewController)web).SendNavigating(exit); return 0; });
            // WaitIdle lets the navigation handlers finish before their Cancel flags are read.
            Platform.WaitIdle();
            Assert.False(stay.Cancel);
            Assert.True(exit.Cancel);
            Phone.Answer("Ok");
            Assert.IsType<ClaimsLandingPage>(Phone.Page);
            Phone.Do("tap", "Roadside Assistance");
            Phone.Answer("No");
            // Once the request page has been exited through its close URL, Resume is gone.
            Assert.DoesNotContain("Resume", Phone.WaitFor("F-150"));
        }

        [Fact]
        public void ClaimRowsAreGroupedByPolicyAndOnlyOpenClaimsCarryStepsAndAdjuster()
        {
            Steps.SignedIn();
            // The policy order is P2, P1, P3, and P3 has no claims.
            var policies = new[] { new PolicyAccountSummary { Number = "P2", Name = "Two" }, new PolicyAccountSummary { Number = "P1", Name = "One" }, new PolicyAccountSummary { Number = "P3" } }.ToList();
            var claims = new[]
            {
                new Claim { PolicyNumber = "P1", ClaimNumber = " C1 ", AdjusterPhone = "(800) 555-0199", Steps = new() { new ClaimProgressStep() }, OtherParties = new() },
                new Claim { PolicyNumber = "P2", IsPending = true },
                new Claim { PolicyNumber = "P1", IsPending = true },
            }.ToList();
            var rows = Steps.OnLoop(() => { var vm = new ClaimDetailViewModel(null, policies, claims); vm.PopulateFields(); return vm.ClaimDetailItems; });

            // Rows follow the policy list order rather than the claim order: P2's claim comes
            // first, then both of P1's, and P3 gives none.
            Assert.Equal(new[] { "P2", "P1", "P1" }, rows.Select(r => r.PolicyNumber));
            Assert.Equal("C1", rows[1].ClaimNumber);
            // The claim number is trimmed, and "(800) 555-0199" is reduced to its digits,
            // 8005550199.
            Assert.Equal("8005550199", rows[1].AdjusterPhone);
            Assert.Equal(1, rows[1].NumberSteps);
            // The pending claim has no number, and only it shows the pending view.
            Assert.Null(rows[2].ClaimNumber);
            Assert.True(Steps.OnLoop(() => new ClaimStepDetailViewModel(null, rows[2]).ShowPending));
            Assert.False(Steps.OnLoop(() => new ClaimStepDetailViewModel(null, rows[1]).ShowPending));
        }
    }
}
