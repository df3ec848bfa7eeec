// Billing tab jobs, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using TorleLin.Views;
using Xamarin.Forms;
using Xunit;

namespace TorleLin.Tests
{
    /// <summary>
    /// Shares the App collection with AppStartTests, since each test restarts the same Phone.
    /// </summary>
    [Collection("App")]
    public class BillingTests
    {
        /// <summary>
        /// After sign-in two prompts follow: the first is answered No. WaitFor holds until the next
        /// prompt offers Later as its second answer, so the second Answer does not land on the
        /// first prompt.
        /// </summary>
        static string PatOnBilling()
        {
            Phone.Start();
            Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            Phone.Answer("No");
            Phone.WaitFor("answer 2: Later");
            Phone.Answer("Later");
            Assert.Null(Platform.Do("tab 2"));
            return Phone.Screen;
        }

        /// <summary>
        /// Each call restarts the phone through PatOnBilling, so repeated calls in one test each
        /// begin fresh. The tile label carries the policy's icon: Homeowners uses g_logoicon.png,
        /// Motorcycle uses motorcycle.png, and any other name uses auto.png, so "Personal Auto"
        /// taps "tap: [auto.png] Personal Auto".
        /// </summary>
        static string Details(string policy)
        {
            PatOnBilling();
            Phone.Do("tap", "Billing details");
            return Phone.Do("tap", "tap: [" + (policy == "Homeowners" ? "g_logoicon" : policy == "Motorcycle" ? "motorcycle" : "auto") + ".png] " + policy);
        }

        static string Printed(Action act)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { act(); } finally { Console.SetOut(console); }
            return output.ToString();
        }

        // The entries of the EFT form in order: routing, verify routing, account, verify account.
        static void TypeBank(string routing, string verifyRouting, string account, string verifyAccount)
        {
            // Entry ids are read from the screen lines that start with "[n] entry", in screen
            // order. The first four are taken as the bank fields, and fewer than four would throw
            // on the index.
            var values = new[] { routing, verifyRouting, account, verifyAccount };
            var entries = Regex.Matches(Phone.Screen, @"^\[(\d+)\] entry", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();
            for (var i = 0; i < 4; i++) Phone.Do("type", entries[i], values[i]);
        }

        static string Authorize()
        {
            // Submit stays disabled until the authorization box is ticked. After the tap, the line
            // must read "button: Submit" with nothing after it; carriage returns are removed so
            // the "\n" match also holds with Windows line ends.
            Assert.Contains("button: Submit (disabled)", Phone.Screen);
            Assert.Contains("button: Submit\n", Phone.Do("tap", "checkbox_unchecked.png").Replace("\r", ""));
            return Phone.Do("tap", "button: Submit");
        }

        [Fact]
        public void BillingTabShowsTheTilesAndTheOutageBanner()
        {
            var screen = PatOnBilling();
            // Each tile must sit on exactly one line, and that line must show it as tappable with
            // an icon.
            foreach (var tile in new[] { "Make a payment", "Billing details", "Payment history", "Billing documents" })
                Assert.Contains("] tap: [", screen.Split('\n').Single(l => l.Contains(tile)));

            // The outage is added while the app runs, and a new BillingLandingPage is pushed on
            // the UI loop. WaitIdle lets that page finish loading before the screen is read.
            Phone.App.AppSelectOptions.SystemOutageInfo.SystemOutages.Add(new OutageInfo { System = SupportingSystem.MobileAppBilling, MessageText = "Payments are down until 6 PM." });
            Platform.Loop.Invoke(() => Phone.Page.Navigation.PushAsync(new BillingLandingPage()));
            Platform.WaitIdle();
            Assert.Contains("Payments are down until 6 PM.", Phone.Screen);
        }

        [Fact]
        public void BillingDetailsShowTheAmountsAndTheLinksTheFlagsAllow()
        {
            // Carriage returns are removed because labels and values such as "Minimum due" and
            // "$142.50" are matched across a "\n".
            var auto = Details("Personal Auto");
            foreach (var text in new[] { "BILLING DETAILS", "A1000001", "Minimum due\n$142.50", "Due date\n01/05/2027", "Total due\n$570.00", "Direct bill, monthly", "tap: Sign up for Easy Pay (EFT)", "tap: Pay now", "tap: View billing schedule", "Payments made after 7:30 PM ET" })
                Assert.Contains(text, auto.Replace("\r", ""));

            // This policy is expected to show "Update payment information" and no "Pay now" link,
            // so the links follow each policy's own flags.
            var home = Details("Homeowners");
            Assert.Contains("tap: Update payment information", home);
            Assert.DoesNotContain("Pay now", home);

            var cancelled = Details("Motorcycle");
            Assert.Contains("Policy This policy was cancelled on 11/15/2026.", cancelled);
            Assert.Contains("Brameren Insurance Customer Support", cancelled);
            Assert.DoesNotContain("View billing schedule", cancelled);
            // The address link opens a geo: URI with the street address URL-encoded into its
            // query.
            Assert.Contains("open geo:0,0?q=250+N+High+Street+Columbus%2C+OH+43215", Steps.Opened(() => Phone.Do("tap", "tap: 250 N High Street")));
        }

        [Fact]
        public void MakeAPaymentOpensThePaymentPageWhoseUrlRulesHold()
        {
            PatOnBilling();
            Phone.Do("tap", "Make a payment");
            Phone.Do("tap", "tap: [auto.png] Personal Auto");
            var page = Phone.Do("tap", "button: Start payment process");
            Assert.Contains("Min Due: $142.50 Total Due: $570.00", page);
            Assert.Contains("Minimum due $142.50 by 01/05/2027", page);
            // The URL must be on the loopback backend, with any port, under /pay/ with a single
            // session parameter of word characters and nothing after it.
            Assert.Matches(@"^http://127\.0\.0\.1:\d+/pay/\?session=\w+$", Phone.ViewModel<MakePaymentViewModel>().MakePaymentUrl);

            var web = Platform.Loop.Invoke(() => ((ContentPage)Phone.Page).FindByName<WebView>("webViewRef"));
            // Raises the WebView's Navigating event on the UI loop, as a tapped link would. The
            // returned arguments show through Cancel whether the page blocked the navigation.
            WebNavigatingEventArgs Go(string to)
            {
                var e = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = to }, to);
                Platform.Loop.Invoke(() => ((IWebViewController)web).SendNavigating(e));
                Platform.WaitIdle();
                return e;
            }
            // The full-website link is blocked and answered with an alert, which Answer dismisses
            // before the next navigation.
            Assert.True(Go("https://example.com/GoToFullWebsite").Cancel);
            Assert.Contains("Functionality not available in mobile application.", Phone.Screen);
            Phone.Answer("Ok");
            WebNavigatingEventArgs outside = null;
            // An outside page is opened in the browser, which prints "open", and the WebView's own
            // navigation is cancelled.
            Assert.Contains("open https://example.com/westernuniontac_cf.asp", Printed(() => outside = Go("https://example.com/westernuniontac_cf.asp")));
            Assert.True(outside.Cancel);

            // Typing into the form entry posts the payment. The screen must show the result and no
            // leftover loading text.
            var paid = Phone.Do("type", "form: amount=", "amount=142.50&routing=021000021&account=123456789");
            Assert.Contains("Thank you. $142.50 was applied to policy A1000001.", paid);
            Assert.DoesNotContain("Loading...", paid);
            Phone.Do("tap", "link: Done");
            // Done must leave the details page in front, the last of the pages Platform.Front
            // lists.
            Assert.IsType<BillingDetailPage>(Platform.Loop.Invoke(() => Platform.Front(Phone.App).Last()));
        }

        [Fact]
        public void APolicyThatCantBePaidGetsThePopupWhoseLinkOpensTheEftFlow()
        {
            PatOnBilling();
            Phone.Do("tap", "Make a payment");
            var popup = Phone.Do("tap", "tap: [g_logoicon.png] Homeowners");
            Assert.Contains("This policy is set up on the Easy Pay (EFT) program", popup);
            // The popup's link leads straight into the three-step modify flow for the policy.
            Assert.Contains("Step 1 of 3: Modify", Phone.Do("tap", "click here."));
        }

        [Fact]
        public void PaymentHistorySortsAndTheScheduleListsItsRowsOrSaysThereAreNone()
        {
            PatOnBilling();
            Phone.Do("tap", "Payment history");
            var screen = Phone.Do("tap", "tap: [auto.png] Personal Auto");
            // Each history row yields the type (group 1), transaction date (group 2) or due date
            // (group 3), depending on name.
            string[] Column(string s, string name) => Regex.Matches(s, @"row: (.*?) Transaction date (\S+) .* Effective/Due date (\S+)")
                .Select(m => m.Groups[name == "type" ? 1 : name == "date" ? 2 : 3].Value).ToArray();
            // Dates are compared as DateTime because text order is wrong across years:
            // "12/01/2026" sorts after "01/05/2027" as text but is the earlier date.
            DateTime[] Dates(string[] c) => c.Select(d => DateTime.ParseExact(d, "MM/dd/yyyy", null)).ToArray();
            Assert.Equal(4, Column(screen, "type").Length);
            // Option 1 sorts by type ascending. Options 0 and 3 sort by transaction date and due
            // date, newest first. Each check compares the order shown with that same list
            // re-sorted.
            Assert.Equal(Column(Phone.Do("pick", "Sort & Filter", "1"), "type").OrderBy(t => t), Column(Phone.Screen, "type"));
            Assert.Equal(Dates(Column(Phone.Do("pick", "Sort & Filter", "0"), "date")).OrderByDescending(d => d), Dates(Column(Phone.Screen, "date")));
            Assert.Equal(Dates(Column(Phone.Do("pick", "Sort & Filter", "3"), "due")).OrderByDescending(d => d), Dates(Column(Phone.Screen, "due")));

            Details("Personal Auto");
            var schedule = Phone.Do("tap", "tap: View billing schedule");
            foreach (var text in new[] { "BILLING SCHEDULE", "Remaining installments for A1000001", "row: 01/05/2027 $142.50", "row: 04/05/2027 $142.50", "$3.00 service charge" })
                Assert.Contains(text, schedule);

            Details("Motorcycle");
            // The cancelled policy shows no schedule link, so the schedule is requested through
            // the view model instead.
            Platform.Loop.Invoke(() => Phone.ViewModel<BillingDetailViewModel>().ItemSelected("M4000004"));
            Platform.WaitIdle();
            Assert.Contains("No records found for this policy.", Phone.Screen);
        }

        [Fact]
        public void BillingDocumentsListAndOpenThePdf()
        {
            PatOnBilling();
            Phone.Do("tap", "Billing documents");
            var docs = Phone.Do("tap", "tap: [auto.png] Personal Auto");
            Assert.Contains("Billing Statement 11/20/2026", docs);
            // Only the billing statement is listed for this policy, and the declarations page is
            // expected to be absent.
            Assert.DoesNotContain("Declarations Page", docs);
            Assert.Contains("D1003_Document.pdf as application/pdf", Printed(() => Phone.Do("tap", "tap: Billing Statement")));
        }

        [Fact]
        public void EftSignUpChecksTheRoutingNumbersThenAuthorizesAndThePolicyTurnsPending()
        {
            Details("Personal Auto");
            var one = Phone.Do("tap", "tap: Sign up for Easy Pay (EFT)");
            Assert.Contains("ENROLL IN EASY PAY (EFT)", one);
            Assert.Contains("Step 1 of 2: Enroll", one);
            // The two routing numbers differ only in their last two digits, so the only check that
            // can fail here is the match.
            TypeBank("021000021", "021000012", "123456789", "123456789");
            Assert.Contains("The routing numbers must match.", Phone.Do("tap", "button: Continue"));
            Phone.Answer("Ok");
            TypeBank("021000021", "021000021", "123456789", "123456789");
            // The third withdrawal-day option (index 2) is picked, and the authorize step must
            // show day 3.
            Phone.Do("pick", "picker \"Withdrawal day\"", "2");
            var three = Phone.Do("tap", "button: Continue");
            // Bank numbers are shown masked to their last four digits: ****0021 and ****6789.
            foreach (var text in new[] { "Step 2 of 2: Authorize", "Pat Jones", "****0021", "****6789", "Checking", "Withdrawal day\n3" })
                Assert.Contains(text, three.Replace("\r", ""));

            var done = Authorize();
            Assert.Contains("Your Easy Pay (EFT) request submitted successfully.", done);
            Assert.Contains("Routing number: ****0021", done);
            Assert.Contains("Enjoying the Brameren Insurance app?", Phone.Do("tap", "button: Done"));
            Assert.IsType<BillingLandingPage>(Platform.Loop.Invoke(() => Platform.Front(Phone.App).Last()));

            // Tapping outside dismisses the rating popup, so the details tile can be reached
            // again.
            Assert.Null(Platform.Do("outside"));
            Phone.Do("tap", "Billing details");
            Phone.Do("tap", "tap: [auto.png] Personal Auto");
            var pending = Phone.Do("tap", "tap: Sign up for Easy Pay (EFT)");
            Assert.Contains("Pending Easy Pay (EFT) Activity", pending);
            Assert.Contains("Account number: ****6789", pending);
        }

        [Fact]
        public void EftModifyKeepsTheBankAndRunsTheVerifyStep()
        {
            Details("Homeowners");
            var one = Phone.Do("tap", "tap: Update payment information");
            Assert.Contains("Step 1 of 3: Modify", one);
            // The modify form starts with the stored account, masked, so the user can go on
            // without retyping it.
            Assert.Contains("entry \"****7788\"", one);
            // Picking index 19 must show withdrawal day 20 on the verify step.
            Phone.Do("pick", "picker \"Withdrawal day\"", "19");
            var two = Phone.Do("tap", "button: Continue");
            foreach (var text in new[] { "Step 2 of 3: Verify", "Please verify banking information.", "****0021", "****7788", "Withdrawal day\n20" })
                Assert.Contains(text, two.Replace("\r", ""));
            Assert.Contains("Step 3 of 3: Authorize", Phone.Do("tap", "button: Continue"));
            Assert.Contains("Your Easy Pay (EFT) request submitted successfully.", Authorize());
        }

        [Fact]
        public void EftRemovalStartsConfirmsAndReports()
        {
            Details("Homeowners");
            Phone.Do("tap", "tap: Update payment information");
            var removal = Phone.Do("tap", "tap: Remove Easy Pay (EFT)");
            Assert.Contains("REMOVE EASY PAY (EFT)", removal);
            Assert.Contains("Withdrawals from Checking account ****7788 will stop", removal);
            Assert.Contains("Your request to remove Easy Pay (EFT) submitted successfully", Phone.Do("tap", "button: I Agree"));
            Phone.Do("tap", "button: Done");
            Assert.IsType<BillingLandingPage>(Platform.Loop.Invoke(() => Platform.Front(Phone.App).Last()));
        }

        [Fact]
        public void EftVerifyAndRemovalListTheAccountsPolicies()
        {
            Phone.Start();
            // These pages are built directly with AccountPoliciesVisible set, and each must list
            // the given policy as a row.
            var policies = new System.Collections.Generic.List<BillingAccountPolicy> { new BillingAccountPolicy { Name = "Personal Auto", PolicyNumber = "A1000001" } };
            var summary = new PolicyAccountSummary { Number = "B6000008", Name = "Business account", ProductIcon = "auto" };
            var account = new EftSetupAccountInfo { AccountPoliciesVisible = true, AccountPolicies = policies };
            Platform.Loop.Invoke(() => Phone.Page.Navigation.PushAsync(new EftStepTwoPage(summary, Models.EftType.Modify, account, new EftSetupVerifyInfo())));
            Platform.WaitIdle();
            Assert.Contains("row: Personal Auto A1000001", Phone.Screen);
            Platform.Loop.Invoke(() => Phone.Page.Navigation.PushAsync(new EftRemovalPage(summary, new RemoveEftInfo { Messages = new(), AccountPoliciesVisible = true, AccountPolicies = policies })));
            Platform.WaitIdle();
            Assert.Contains("row: Personal Auto A1000001", Phone.Screen);
        }

        /// <summary>
        /// An empty routing number and 511234567 are both refused with the routing message, so a
        /// nine-digit number alone is not enough. 123456789 against 12345678 fails the account
        /// match. An 18-digit account number breaks the 17-digit limit.
        /// </summary>
        [Theory]
        [InlineData("", "", "123456789", "123456789", "valid routing number")]
        [InlineData("511234567", "511234567", "123456789", "123456789", "valid routing number")]
        [InlineData("021000021", "021000021", "123456789", "12345678", "The account numbers must match.")]
        [InlineData("021000021", "021000021", "123456789012345678", "123456789012345678", "does not exceed 17 digits")]
        public void EftStepOneChecksTheRoutingAndAccountNumbers(string routing, string verifyRouting, string account, string verifyAccount, string message)
        {
            Phone.Start();
            var info = new EftSetupAccountInfo
            {
                AllowEntry = true, Messages = new(), AccountPolicies = new(),
                AccountTypesOptions = new() { new SelectOption { Text = "Checking", Value = "Checking", Selected = true } },
                WithdrawalDayOptions = new() { new SelectOption { Text = "5", Value = "5", Selected = true } }
            };
            var summary = new PolicyAccountSummary { Number = "A1000001", Name = "Personal Auto", ProductIcon = "auto" };
            Platform.Loop.Invoke(() => Phone.Page.Navigation.PushAsync(new EftStepOnePage(summary, Models.EftType.Signup, info)));
            Platform.WaitIdle();
            TypeBank(routing, verifyRouting, account, verifyAccount);
            Assert.Contains(message, Phone.Do("tap", "button: Continue"));
        }

        [Fact]
        public void NextDraftDateWarnsOfTwoPremiumsWithinTenDays()
        {
            Details("Homeowners");
            Phone.Do("tap", "tap: Update payment information");
            bool WarnsFor(int daysAhead)
            {
                // Offsets daysAhead to daysAhead+4 are tried until the day of month is at most 28.
                // Five offsets always find one, since no more than three days in a row (29th to
                // 31st) exceed 28. For example, on the 27th, WarnsFor(2) skips the 29th and later
                // and lands on an early day of the next month.
                var day = Enumerable.Range(daysAhead, 5).Select(d => DateTime.Now.AddDays(d).Day).First(d => d <= 28);
                // The picker's index is the day minus one, as with index 19 for day 20 above.
                Phone.Do("pick", "picker \"Withdrawal day\"", (day - 1).ToString());
                // The change handler is called on the UI loop after the pick, so the warning is
                // worked out for the day just picked.
                Platform.Loop.Invoke(() => ((EftStepOnePage)Phone.Page).OnSelectedWithdrawlDayChanged(null, null));
                return Phone.Screen.Contains("Based on the withdrawal day selected, two month's premium may be withdrawn.");
            }
            // A day two days ahead must warn, and one fourteen days ahead must not.
            Assert.True(WarnsFor(2));
            Assert.False(WarnsFor(14));
        }

        [Fact]
        public void EftThatIsNotAllowedGetsItsPopupInsteadOfTheForm()
        {
            Details("Motorcycle");
            // The summary is fetched by blocking on Result off the UI loop. The view model is then
            // called directly, because this cancelled policy shows no EFT link to tap.
            var summary = Phone.App.AccountProvider.GetPolicyAccountSummary().Result.Single(p => p.Number == "M4000004");
            Platform.Loop.Invoke(() => Phone.ViewModel<BillingDetailViewModel>().HandleEftEditClicked(summary));
            Platform.WaitIdle();
            var popup = Phone.Screen;
            Assert.Contains("popup CustomPopupPage", popup);
            Assert.Contains("Easy Pay can't be set up online for this policy.", popup);
            Assert.DoesNotContain("Pay now", popup);
        }
    }
}
