/*
 * Builds the app's main shell: four bottom tabs, each with its own navigation stack, plus a
 * hamburger toolbar item that opens a popup menu. The menu's items are built from the account
 * provider's select options. Each tab switch logs an analytics event chosen by tab index, then
 * pops the newly shown tab's stack back to its root page. A chosen menu item is routed by its
 * type, logged, and pushed onto the current tab's stack. Select options are fetched again when an
 * item is chosen rather than reused from when the menu opened.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views.FindAgentViews;
using TorleLin.Views.FindRepairShopViews;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;
using ToolbarPlacement = Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement;

namespace TorleLin.Views
{
    /// <summary>
    /// MainTabbed is the failmode event container that manages the toolbar icons
    /// for main section navigation and the menu page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbed : Xamarin.Forms.TabbedPage
    {
        /// <summary>
        /// Created once in the constructor and shared by the tab-change handler and the menu
        /// routing.
        /// </summary>
        private EventLogger _eventLogger;
        public MainTabbed()
        {
            InitializeComponent();
            _eventLogger = new EventLogger();
            this.CurrentPageChanged += async (sender, e) =>
            {
                // The index is the tab's position in Children, so cases 0 to 3 follow the order of
                // the Add calls at the end of the constructor. Reordering those calls means
                // updating these cases. An index outside 0 to 3 logs nothing but still pops.
                var index = this.Children.IndexOf(this.CurrentPage);
                // Captured before the switch; it is the newly current tab's stack, which is popped
                // to its root after the event is logged.
                var currentNavigation = this.CurrentPage.Navigation;
                switch (index)
                {
                    case 0:
                        _eventLogger.TrackEvent("Policies Tab Clicked");
                        break;
                    case 1:
                        _eventLogger.TrackEvent("Billing Tab Clicked");
                        break;
                    case 2:
                        _eventLogger.TrackEvent("Claims Tab Clicked");
                        break;
                    case 3:
                        _eventLogger.TrackEvent("Me Tab Clicked");
                        break;
                }
                ///fix events not working on the inside navigation on tabbed pages
                await currentNavigation.PopToRootAsync();
            };

            // Every tap fetches select options, builds a fresh item list and a fresh popup, then
            // pushes it with the Rg popup extension.
            this.ToolbarItems.Add(new ToolbarItem("Menu", "hamburger.png", async () =>
            {
                AppSelectOptions data = await (Application.Current as App).AccountProvider.GetSelectOptions();
                var menuPopup = new MainMenuPopup(GetMenuItems(data));
                
                await Navigation.PushPopupAsync(menuPopup);
                // Subscribed only after the push completes, and on the new popup instance, so each
                // popup carries its own handler.
                menuPopup.OnNewMenuClicked += MenuPopup_OnNewMenuClicked;
            }, ToolbarItemOrder.Default, 0));
            // Android-only setting that moves the tab bar to the bottom of the screen.
            On<Android>()
                .SetToolbarPlacement(ToolbarPlacement.Bottom);

            // Wrapping each landing page in its own NavigationPage gives every tab an independent
            // stack, which the menu pushes onto and the tab handler pops.
            var policiesTab = new NavigationPage(new PoliciesLandingPage())
            {
                Title = "Policies",
                Icon = "tab_policies.png",
                BarBackgroundColor = Color.White
            };
            var billingTab = new NavigationPage(new BillingLandingPage())
            {
                Title = "Billing",
                Icon = "tab_billing.png",
                BarBackgroundColor = Color.White
            };
            var claimsTab = new NavigationPage(new ClaimsLandingPage())
            {
                Title = "Claims",
                Icon = "tab_claims.png",
                BarBackgroundColor = Color.White
            };
            var accountTab = new NavigationPage(new ProfileLandingPage())
            {
                Title = "Me",
                Icon = "tab_account.png",
                BarBackgroundColor = Color.White
            };

            // This order fixes the indexes 0 to 3 used by the CurrentPageChanged switch.
            Children.Add(policiesTab);
            Children.Add(billingTab);
            Children.Add(claimsTab);
            Children.Add(accountTab);
        }

        private async void MenuPopup_OnNewMenuClicked(object sender, TorleLin.Models.MenuItem e)
        {
            // Read when the menu event fires, so the target page lands on whichever tab is visible
            // at that moment.
            var currentNavigation = this.CurrentPage.Navigation;
            await GoToSelectedOption(e.MenuItemType, currentNavigation);
        }

        private async Task GoToSelectedOption(MenuItemType selectedMenuItemType, INavigation currentNavigation)
        {
            // Any exception thrown while fetching options, prompting or navigating is caught and
            // discarded. The action then simply ends with no message shown.
            try
            {
                // Fetched for every selection, although only the Privacy, Terms and Legal cases
                // read it.
                AppSelectOptions data = await (Application.Current as App).AccountProvider.GetSelectOptions();

                switch (selectedMenuItemType)
                {
                    case MenuItemType.FindAgent:
                        _eventLogger.TrackEvent("Find Agent Hamburger Clicked");
                        await currentNavigation.PushAsync(new FindAgentPage());

                        break;
                    case MenuItemType.FindShop:
                        _eventLogger.TrackEvent("Find Repair Shop Hamburger Clicked");
                        await currentNavigation.PushAsync(new FindRepairShopPage());
                        break;
                    case MenuItemType.ContactUs:
                        _eventLogger.TrackEvent("Contact Us Hamburger Clicked");
                        if (Application.Current is App)
                        {
                            await currentNavigation.PushAsync(new ContactUsLandingPage());
                        }
                        break;
                    case MenuItemType.Privacy:
                        _eventLogger.TrackEvent("Privacy Security Hamburger Clicked");
                        // FirstOrDefault yields null when no URL of this type exists. Reading .Url
                        // then throws, the catch below takes it, and no page opens. The Terms case
                        // behaves the same way.
                        var PrivacyUrl = data.DomainUrls.FirstOrDefault(x => x.Type == UrlType.Privacy);
                        await currentNavigation.PushAsync(new GenericWebViewUrl(PrivacyUrl.Url, "Privacy policy"));
                        break;
                    case MenuItemType.TermsConditions:
                        _eventLogger.TrackEvent("Terms Conditions Hamburger Clicked");
                        var TermsUrl = data.DomainUrls.FirstOrDefault(x => x.Type == UrlType.Terms);
                        await currentNavigation.PushAsync(new GenericWebViewUrl(TermsUrl.Url, "Terms of use"));
                        break;
                    case MenuItemType.Legal:
                        _eventLogger.TrackEvent("Legal Hamburger Clicked");
                        await currentNavigation.PushAsync(new GenericWebViewHtml("Legal", data.LegalText));
                        break;
                    case MenuItemType.AboutApplication:
                        _eventLogger.TrackEvent("About Application Hamburger Clicked");
                        await currentNavigation.PushAsync(new AboutApplicationPage());
                        break;
                    case MenuItemType.LogOut:
                        _eventLogger.TrackEvent("Logout Hamburger Clicked");
                        await LogOut(currentNavigation);
                        break;
                    case MenuItemType.RoadsideAssistance:
                        // The policy summary is loaded before the prompt. Answering Yes opens the
                        // accident page whatever the policies are. Answering No opens vehicle
                        // selection if at least one policy is roadside eligible, otherwise the
                        // roadside landing page with null. For example, two policies with one
                        // eligible and the answer No leads to VehicleSelection("").
                        var _userPolicies = await (Application.Current as App).AccountProvider.GetPolicyAccountSummary();
                        _eventLogger.TrackEvent("Roadside Hamburger Clicked");
                        if (await DisplayAlertAsync("", "Is the damage the result of an accident?", "Yes", "No"))
                        {
                            await currentNavigation.PushAsync(new RoadsideAccidentPage());
                        }
                        else if (_userPolicies.Any(x => x.IsRoadsideEligiblePolicy))
                        {
                            await currentNavigation.PushAsync(new VehicleSelection(""));
                        }
                        else
                        {
                            await currentNavigation.PushAsync(new RoadsideLanding(null));
                        }
                        break;
                    // Unlisted menu types fall through without logging or navigating.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        protected async Task<bool> DisplayAlertAsync(string title, string message, string yes, string no)
        {
            // Shows the alert on the application's MainPage rather than on this page. It returns
            // true when the first button ("yes") is tapped.
            return await Application.Current.MainPage.DisplayAlert(title, message, yes, no);
        }

        private async Task LogOut(INavigation currentNavigation)
        {
            // Order of logout: stored insurance cards are cleared first, then biometric checking
            // is disabled, then the provider signs out, and only then does the app load the login
            // page. The tab stack is popped to its root last.
            await new InsuranceCardStore().ClearInsuranceCards();
            ///reset biometric data
            App app= (App)Application.Current;
            app.EnableBiometricCheck = false;
            await app.AccountProvider.LogOut();
            app.LoadLoginPage(null);
            await currentNavigation.PopToRootAsync();
        }

        /// <summary>
        /// build the menu items from the select options
        /// </summary>
        /// <param name="options">failmode admin users settings</param>
        public List<TorleLin.Models.MenuItem> GetMenuItems(AppSelectOptions options)
        {

            // Delegates entirely to MenuOptionsService, which decides which items the given
            // options allow.
            var menuOptionsService = new MenuOptionsService();
            return  menuOptionsService.GetMenuOptions(options);
        }

    }
}
