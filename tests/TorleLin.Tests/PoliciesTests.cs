// Policies tab jobs, run as a user would on the device stand-in against the backend stand-in, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Host;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Models;
using TorleLin.ViewModels;
using TorleLin.Views;
using Xamarin.Forms;
using Xunit;

namespace TorleLin.Tests
{
    [Collection("App")]
    public class PoliciesTests
    {
        /// <summary>
        /// Answers alerts until none is left: the DIY prompt gets diyAnswer, and any other alert
        /// gets No.
        /// </summary>
        static string PatOnPolicies(string diyAnswer = "Later")
        {
            Phone.Start();
            var screen = Phone.SignIn("pat.jones@example.com", "Passw0rd!");
            // The fingerprint offer and the DIY prompt come in either order.
            while (screen.Contains("=== alert"))
                screen = Phone.Answer(screen.Contains("DIY Inspection") ? diyAnswer : "No");
            return screen;
        }

        /// <summary>Taps the item whose "tap:" line holds text (a card, a row's content, a link).</summary>
        static string Tap(string text) =>
            Phone.Do("tap", Regex.Match(Phone.Screen, @"^\[(\d+)\] tap: .*" + Regex.Escape(text), RegexOptions.Multiline).Groups[1].Value);

        static string Detail(string policy) => Tap(policy);

        static void Back() => Assert.Null(Platform.Do("back"));

        static string DeviceFile(string name) => Path.Combine(Android.App.Application.Context.FilesDir.Path, name);

        /// <summary>
        /// Console.Out is restored in finally even if act throws, so later output goes to the real
        /// console.
        /// </summary>
        static string Opened(Action act)
        {
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { act(); } finally { Console.SetOut(console); }
            return output.ToString();
        }

        [Fact]
        public void PoliciesTabListsTheCardsWithWarningColourAndLifeDisclaimer()
        {
            var screen = PatOnPolicies();

            foreach (var card in new[] { "Personal Auto Active", "Homeowners Active", "Whole Life In force", "Motorcycle Cancelled" })
                Assert.Contains("tap: [", screen.Split('\n').Single(l => l.Contains(card) && l.Contains("tap:")));
            Assert.Contains("Values shown are as of the date given", screen);
            var rows = Phone.ViewModel<PoliciesLandingViewModel>().PolicyList;
            // Only the cancelled policy, which carries a warning and a status, gets the warning
            // colour; the others get the default.
            Assert.Equal(Color.FromHex("#cc092f"), rows.Single(r => r.Number == "M4000004").StatusColor);
            Assert.Equal(Color.FromHex("#737577"), rows.Single(r => r.Number == "A1000001").StatusColor);
        }

        [Fact]
        public void CardOpensTheDetailOfAnAutoAndOfALifePolicy()
        {
            PatOnPolicies();
            var auto = Detail("Personal Auto");
            Assert.IsType<PolicyDetailPage>(Phone.Page);
            foreach (var text in new[] { "POLICY DETAILS", "A1000001", "10/01/2026", "04/01/2027", "Pat Jones", "Buckeye Insurance Agency", "$142.50", "button: Report a claim" })
                Assert.Contains(text, auto);
            Assert.DoesNotContain("Riders", auto);

            Back();
            // Returning to the tabs shows the DIY prompt again, so it is put off before the next
            // card is opened.
            Phone.Answer("Later");
            var life = Detail("Whole Life");
            foreach (var text in new[] { "03/15/2015", "$250,000.00", "$18,432.10", "Alex Jones", "Waiver of Premium", "How to make a payment", "button: How to report a claim" })
                Assert.Contains(text, life);
        }

        [Fact]
        public void DocumentsListSortAndOpenThePdf()
        {
            PatOnPolicies();
            Detail("Personal Auto");
            var list = Phone.Do("tap", "button: Documents");
            // Newer documents come first by default; sort option 1 orders them by name.
            Assert.True(list.IndexOf("Billing Statement") < list.IndexOf("Declarations Page"));

            list = Phone.Do("pick", "picker \"Sort by\"", "1");
            Assert.True(list.IndexOf("Auto ID Cards") < list.IndexOf("Billing Statement"));
            File.Delete(DeviceFile("D1001_Document.pdf"));
            Tap("Declarations Page");
            // The saved file must begin with the PDF signature, and opening a declarations page
            // sets HasViewedDec.
            Assert.StartsWith("%PDF", File.ReadAllText(DeviceFile("D1001_Document.pdf")));
            Assert.True(Phone.ViewModel<PolicyDocumentsViewModel>().HasViewedDec);
        }

        [Fact]
        public void ProofOfInsuranceShowsTheCardAndSavesThePdf()
        {
            PatOnPolicies();
            Detail("Personal Auto");
            var card = Phone.Do("tap", "button: Proof of insurance");
            Assert.Contains("modal InsuranceCardPage", card);
            foreach (var text in new[] { "carousel: 1 of 1", "Brameren Insurance", "Pat Jones", "2019 HOND CIVIC", "VIN: 2HGFC2F59KH512345", "button: Save PDF" })
                Assert.Contains(text, card);
            Assert.DoesNotContain("Add to wallet", card);

            File.Delete(DeviceFile("A1000001_idcard.pdf"));
            Phone.Do("tap", "button: Save PDF");
            // Saving writes the policy's ID card PDF and closes the modal.
            Assert.True(File.Exists(DeviceFile("A1000001_idcard.pdf")));
            Assert.DoesNotContain("modal InsuranceCardPage", Phone.Screen);
        }

        [Fact]
        public void ReportAGlassClaimYesOpensTheGlassClaimSiteAndAPolicyNotReportedOnlineShowsTheCallInPopup()
        {
            PatOnPolicies();
            Detail("Personal Auto");
            Phone.Do("tap", "button: Report a claim");
            Assert.Contains("popup CustomPopupPage", Phone.Screen);
            Assert.Contains("/pages/glass-claim", Opened(() => Phone.Do("tap", "Yes")));

            // A second user, whose sign-in is followed by a Continue screen and then the DIY
            // prompt, has a policy that cannot be reported online.
            Phone.Start();
            Phone.SignIn("kim.park@example.com", "Garden123");
            Phone.Answer("No");
            Phone.Do("tap", "button: Continue");
            Phone.Answer("Later");
            Detail("Dwelling Fire");
            Assert.Contains("To report a claim, please contact\u00A0our 24-hour Loss Reporting Center or contact your agent.\n24-Hour Loss Reporting Center", Phone.Do("tap", "button: Report a claim"));
            // The phone line in the popup opens a tel: link with 1 in front, so 8005550111 becomes
            // tel:18005550111.
            Assert.Contains("open tel:18005550111", Opened(() => Phone.Do("tap", "8005550111")));
        }

        [Fact]
        public void PaymentCardOpensBillingOrTheNoPaymentPopup()
        {
            PatOnPolicies();
            Detail("Homeowners");
            Tap("Make a payment");
            Assert.Contains("popup CustomPopupPage", Phone.Screen);

            // Tapping outside closes the popup before going back.
            Assert.Null(Platform.Do("outside"));
            Back();
            Phone.Answer("Later");
            Detail("Personal Auto");
            Tap("Make a payment");
            Assert.IsType<BillingDetailPage>(Phone.Page);
        }

        [Fact]
        public void RoadsideAsksAboutAnAccidentThenOpensTheVehicleList()
        {
            PatOnPolicies();
            Detail("Personal Auto");
            Phone.Do("tap", "button: Roadside assistance");
            Phone.Answer("No");
            Assert.IsType<VehicleSelection>(Phone.Page);
        }

        [Fact]
        public void LifeRiderRowOpensItsParties()
        {
            PatOnPolicies();
            Detail("Whole Life");
            var rider = Tap("Child Term Rider");
            Assert.IsType<LifeRiderDetail>(Phone.Page);
            Assert.Contains("Casey Jones Covered child", rider);
        }

        [Fact]
        public void MenuWebPageShowsTitleAndUrlAndSendsMailAndPhoneLinksToTheDevice()
        {
            PatOnPolicies();
            Phone.Do("tap", "toolbar: Menu");
            var page = Phone.Do("tap", "PRIVACY POLICY");
            Assert.Contains("GenericWebViewUrl: PRIVACY POLICY", page);
            Assert.Contains("/pages/privacy", page);

            // Finds the single WebView inside the page's RelativeLayout, on the platform loop.
            var web = Platform.Loop.Invoke(() => ((RelativeLayout)((ContentPage)Phone.Page).Content).Children.OfType<WebView>().Single());
            var mail = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "mailto:help@example.com");
            var phone = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "tel:(800) 555-0117");
            // SendNavigating raises Navigating as a link tap would. The page cancels both requests
            // and hands them to the device, reducing the phone number to digits with 1 in front.
            var opened = Opened(() => Platform.Loop.Invoke(() => { ((IWebViewController)web).SendNavigating(mail); ((IWebViewController)web).SendNavigating(phone); }));
            Assert.True(mail.Cancel && phone.Cancel);
            Assert.Contains("mailto:help@example.com", opened);
            Assert.Contains("tel:18005550117", opened);
        }

        [Fact]
        public void HtmlWebPageShowsTitleAndContent()
        {
            Phone.Start();
            // The page is built and pushed on the platform loop. Its title shows in upper case and
            // the HTML body as plain text.
            var page = Platform.Loop.Invoke(() => new GenericWebViewHtml("Legal", "<p>Terms <b>apply</b></p>"));
            Platform.Loop.Invoke(() => Phone.App.MainPage.Navigation.PushAsync(page));
            Platform.WaitIdle();
            Assert.Contains("GenericWebViewHtml: LEGAL", Phone.Screen);
            Assert.Contains("web: Terms apply", Phone.Screen);
        }

        [Fact]
        public void DiyPromptStartsTheOnePendingInspection()
        {
            PatOnPolicies("Start");
            Assert.IsType<InspectionLandingPage>(Phone.Page);
        }

        // The rules, through the view models with the app's provider answering from a list.
        static PolicyAccountSummary Summary(string number, bool life = false, bool warning = false, string status = "Active", bool include = true) => new PolicyAccountSummary
        {
            Number = number, Name = "Policy " + number, Status = status, HasWarning = warning, IncludeInPolicyList = include, IsLifePolicy = life, ProductIcon = life ? "life" : "auto",
            Agency = new AgencyView { Name = "Agent", WebsiteUrl = "" },
            PolicyDetail = new PolicyDetail { ShowPolicyDetail = true, MakeAPaymentCard = new PolicyMakeAPaymentCardView { Amount = "$1.00", AmountVisible = true, MakeAPaymentVisible = true } }
        };

        /// <summary>
        /// Starts a fresh app, then on the platform loop replaces its provider and select options,
        /// so view models read only these values. create also runs on the loop, and WaitIdle lets
        /// any work it schedules finish before the result is returned.
        /// </summary>
        internal static T OnApp<T>(List<PolicyAccountSummary> summaries, Func<T> create)
        {
            Phone.Start();
            // The proxy implements IMyAccountProvider, and every call on it goes to
            // Answers.Invoke.
            var provider = DispatchProxy.Create<IMyAccountProvider, Answers>();
            ((Answers)provider).Summaries = summaries;
            Platform.Loop.Invoke(() =>
            {
                Phone.App.AccountProvider = provider;
                Phone.App.AppSelectOptions = new AppSelectOptions
                {
                    LifeDisclaimerText = "Life text", CompanyName = "Co", DomainPhones = new List<DomainPhone> { new DomainPhone { Type = PhoneType.CustomerCare, Phone = "8005550117" } },
                    SystemOutageInfo = new SystemOutageInfo { SystemOutages = new List<OutageInfo> { new OutageInfo { System = SupportingSystem.MobileAppGeneral, MessageText = "Down tonight" } } }
                };
            });
            var result = Platform.Loop.Invoke(create);
            Platform.WaitIdle();
            return result;
        }

        public class Answers : DispatchProxy
        {
            public List<PolicyAccountSummary> Summaries;
            /// <summary>
            /// Each GetPolicyAccountSummary call gets the same list, as an already completed task.
            /// Any other method throws, so an unexpected call fails the test.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == "GetPolicyAccountSummary" ? Task.FromResult(Summaries) : throw new NotSupportedException(method.Name);
        }

        [Fact]
        public void CardsLeaveOutPoliciesNotInTheListAndWarnOnlyWithAStatus()
        {
            var offLoop = new List<string>();
            var vm = OnApp(new List<PolicyAccountSummary> { Summary("A"), Summary("B", warning: true, status: "Cancelled"), Summary("C", warning: true, status: ""), Summary("D", include: false) }, () =>
            {
                var m = new PoliciesLandingViewModel(Phone.App.MainPage.Navigation);
                // Records property changes raised off the platform thread. PopulateFields must
                // raise all of them on the loop, so the list stays empty.
                m.PropertyChanged += (s, e) => { if (System.Threading.Thread.CurrentThread != Platform.Loop.Thread) lock (offLoop) offLoop.Add(e.PropertyName); };
                m.PopulateFields();
                return m;
            });

            Assert.Empty(offLoop);

            // D is left out because IncludeInPolicyList is false. C has a warning but an empty
            // status, so only B, with both a warning and a status, gets the warning colour.
            Assert.Equal(new[] { "A", "B", "C" }, vm.PolicyList.Select(r => r.Number));
            Assert.Equal(new[] { "#737577", "#cc092f", "#737577" }.Select(Color.FromHex), vm.PolicyList.Select(r => r.StatusColor));
            // With no life policy in the list the disclaimer is hidden, and the outage text from
            // the select options becomes the warning message.
            Assert.False(vm.ShowLifeDisclaimer);
            Assert.True(vm.ShowWarningMessage);
            Assert.Equal("Down tonight", vm.WarningMessage);
        }

        [Fact]
        public void LifeDetailShowsLifeSectionsAndAPolicyWithoutDetailShowsTheStatusCard()
        {
            var life = Summary("L", life: true);
            var closed = Summary("X", status: "Cancelled");
            closed.PolicyDetail.ShowPolicyDetail = false;
            closed.Agency = null;
            var rider = new LifePolicyRider { Name = "Rider", Parties = new List<LifePolicyAssociatedParty>() };
            var (l, x) = OnApp(new List<PolicyAccountSummary> { life, closed }, () =>
            {
                // The same rider is listed twice, and two rows give a list height of 170.
                var a = new PolicyDetailViewModel(Phone.App.MainPage.Navigation, life, null, new LifePolicyDetail { HasRiders = true, Riders = new List<LifePolicyRider> { rider, rider } });
                var b = new PolicyDetailViewModel(Phone.App.MainPage.Navigation, closed, null);
                a.PopulateFields(); b.PopulateFields();
                return (a, b);
            });

            // A life policy shows the life sections instead of the general detail, with life
            // wording on the payment and claim buttons.
            Assert.True(l.ShowLifeDetail && !l.ShowPolicyDetail && l.ShowLifeRiders && l.ShowLifeDisclaimer);
            Assert.Equal(170, l.RidersListHeight);
            Assert.Equal(("How to make a payment", "How to report a claim"), (l.MakePaymentText, l.ClaimButtonText));
            // A cancelled policy with no detail and no agency shows the contact card, with its
            // status in the header and the customer care number from the select options.
            Assert.True(x.ShowContactCardForCancelled && !x.ShowClaimsDocumentsButtons && !x.ShowLifeDetail && !x.ShowAgentInfo);
            Assert.Equal("Policy Cancelled", x.ContactCardHeaderPartialViewModel.ContactCardHeaderText);
            Assert.Equal("8005550117", x.CustomerSupportPhone);
        }

        [Fact]
        public void PolicyWithNoDocumentsShowsTheToastInsteadOfAList()
        {
            var vm = OnApp(new List<PolicyAccountSummary> { Summary("A") }, () =>
            {
                var m = new PolicyDetailViewModel(Phone.App.MainPage.Navigation, Summary("A"), new PolicyDocuments { Docs = new List<DocumentInfo>() });
                m.PopulateFields();
                // With an empty document list the command shows a toast and pushes no page.
                m.DocumentsClicked.Execute(null);
                return m;
            });
            Assert.Contains("No documents available for this policy.", Phone.Screen);
            Assert.IsNotType<PolicyDocumentsPage>(Phone.Page);
        }

        [Fact]
        public void DocumentsSortNewestFirstThenByName()
        {
            var docs = new List<DocumentInfo>
            {
                new DocumentInfo { Name = "B", CreateDate = new DateTime(2026, 1, 1) }, new DocumentInfo { Name = "C", CreateDate = new DateTime(2026, 3, 1) },
                new DocumentInfo { Name = "A", CreateDate = new DateTime(2026, 2, 1) }
            };
            var vm = OnApp(new List<PolicyAccountSummary>(), () => new PolicyDocumentsViewModel(Phone.App.MainPage.Navigation, docs, DocumentListType.PolicyDocuments));
            // Setting SortListSelection re-sorts lstDocs. Option 0 puts the newest first (C in
            // March, A in February, B in January), 1 sorts by name and 2 by name descending.
            string Order(int sort) { vm.SortListSelection = sort; return string.Concat(vm.lstDocs.Select(d => d.Name)); }

            Assert.Equal("CAB", string.Concat(vm.lstDocs.Select(d => d.Name)));
            Assert.Equal("ABC", Order(1));
            Assert.Equal("CBA", Order(2));
            Assert.Equal("CAB", Order(0));
        }

        [Fact]
        public void IdCardButtonFollowsEligibilityAndThePdfButtonTheDetail()
        {
            // Proof of insurance shows only when the policy is eligible and its detail makes the
            // ID card visible. The Save PDF button shows only when the card has a policy summary.
            var eligible = Summary("A");
            eligible.IsEligibleToHaveIDCard = true;
            eligible.PolicyDetail.ViewIDCardVisible = true;
            var card = new IdCardData { CustomerName1 = "PAT JONES", CustomerName2 = "alex jones", Vehicles = new List<Vehicle>() };
            var (yes, no, online, offline) = OnApp(new List<PolicyAccountSummary>(), () =>
            {
                var nav = Phone.App.MainPage.Navigation;
                var c1 = new InsuranceCardViewModel(nav, card, eligible);
                var c2 = new InsuranceCardViewModel(nav, card, null);
                c1.PopulateFields(); c2.PopulateFields();
                return (new PolicyDetailViewModel(nav, eligible, null), new PolicyDetailViewModel(nav, Summary("B"), null), c1, c2);
            });

            Assert.True(yes.ShouldVisibleProofofInsurance);
            Assert.False(no.ShouldVisibleProofofInsurance);
            Assert.True(online.ShouldGeneratePdfVisible);
            Assert.False(offline.ShouldGeneratePdfVisible);
            // Names given in upper or lower case come out in title case, and two names give the
            // plural label.
            Assert.Equal(new[] { "Pat Jones", "Alex Jones" }, online.Insureds);
            Assert.Equal("Insureds", online.InsuredsLabel);
        }

        [Fact]
        public void DiyPromptWithSeveralPendingInspectionsOpensTheirList()
        {
            // Two eligible policies that have not been started and end in five days, so the DIY
            // prompt has more than one inspection to offer.
            var pending = new[] { Summary("H1"), Summary("H2") }.ToList();
            foreach (var s in pending)
            {
                s.IsDiyInspectionEligiblePolicy = true;
                s.Address = new Address { Line1 = "1 Elm St", Line2 = "Apt " + s.Number };
                s.DiyInspectionSummary = new DiyInspectionSummary { HasUserStarted = false, EndDate = DateTime.Now.AddDays(5) };
            }
            OnApp(pending, () => 0);
            // Making the Policies landing the main page runs the DIY check against the proxy's
            // list. Start then opens the list of both properties, whose address lines are joined
            // as "Line1 Line2,".
            Platform.Loop.Invoke(() => Phone.App.MainPage = new NavigationPage(new PoliciesLandingPage()));
            Platform.WaitIdle();
            Phone.Answer("Start");
            Assert.IsType<InspectionPolicyListPage>(Phone.Page);
            Assert.Contains("1 Elm St Apt H2,", Phone.Screen);
        }
    }
}
