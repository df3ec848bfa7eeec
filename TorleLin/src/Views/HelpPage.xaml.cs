/*
 * A Xamarin.Forms help page whose list rows, when selected or tapped, raise OnNewMenuClicked,
 * which the page itself handles to open the matching option. A flag lets only the first event on
 * an instance open anything. GoToSelectedOption loads select options from the app's account
 * provider, logs an event, then either pushes a page or offers a roadside phone call. Whatever
 * happens, it then removes this page from the navigation stack and clears the view model's busy
 * state.
 */
using System;
using System.Linq;
using TorleLin.Helpers;
using TorleLin.Models;
using MenuItem = TorleLin.Models.MenuItem;
using TorleLin.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.ViewModels;
using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        /// <summary>
        /// Serves as the BindingContext and supplies the logger, alert, phone and busy-state
        /// helpers used while opening an option.
        /// </summary>
        private HelpViewModel helpViewModel;

        /// <summary>
        /// Set when the first option starts opening and never cleared here, so any later clicks on
        /// this instance are ignored.
        /// </summary>
        private bool isOpeningOption;

        public event EventHandler<MenuItem> OnNewMenuClicked;

        public HelpPage()
        {
            // Created before InitializeComponent and assigned as BindingContext afterward, so the
            // XAML bindings resolve against this view model.
            helpViewModel = new HelpViewModel(Navigation);
            InitializeComponent();
            BindingContext = helpViewModel;
            // The page subscribes to its own event, so outside subscribers and this handler both
            // see each click.
            this.OnNewMenuClicked += MenuPopup_OnNewMenuClicked;
        }

        /// <summary>
        /// Both a row selection and a tap on the row's gesture recognizer raise OnNewMenuClicked;
        /// only the first opens an option, since every option removes this page.
        /// </summary>
        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = (sender as ListView)?.SelectedItem as MenuItem;
            OnNewMenuClicked?.Invoke(this, item);
        }

        private async void MenuPopup_OnNewMenuClicked(object sender, MenuItem e)
        {
            if (isOpeningOption)
                return;
            isOpeningOption = true;
            await GoToSelectedOption(e.MenuItemType, Navigation);
        }

        private void OnMenuItemTapped(object sender, EventArgs e)
        {
            // Only a tap whose parameter is a MenuItem raises the event; any other parameter is
            // ignored.
            if ((e as TappedEventArgs).Parameter is MenuItem item)
            {
                OnNewMenuClicked?.Invoke(this, item);
            }
        }

        private async Task GoToSelectedOption(MenuItemType selectedMenuItemType, INavigation currentNavigation)
        {
            try
            {
                helpViewModel.IsBusy = true;

                // Fetched for every selection, including options that never use it; if this call
                // throws, the catch logs the error and no page opens.
                var selectOptions = await (Application.Current as App).AccountProvider.GetSelectOptions();

                switch (selectedMenuItemType)
                {
                    case MenuItemType.FindAgent:
                        helpViewModel._EventLogger.TrackEvent("Find Agent help page Clicked");
                        await currentNavigation.PushAsync(new Views.FindAgentViews.FindAgentPage());
                        break;
                    case MenuItemType.FindShop:
                        helpViewModel._EventLogger.TrackEvent("Find Repair Shop help page Clicked");
                        await currentNavigation.PushAsync(new Views.FindRepairShopViews.FindRepairShopPage());
                        break;
                    case MenuItemType.ContactUs:
                        helpViewModel._EventLogger.TrackEvent("Contact Us help page Clicked");
                        if (Application.Current is App)
                            await currentNavigation.PushAsync(new ContactUsLandingPage());

                        break;
                    case MenuItemType.Privacy:
                        helpViewModel._EventLogger.TrackEvent("Privacy Security help page Clicked");

                        // Takes the first domain URL typed Privacy; the Terms case below selects
                        // its URL the same way.
                        var privacyURL = selectOptions.DomainUrls.FirstOrDefault(x => x.Type == UrlType.Privacy);
                        await currentNavigation.PushAsync(new GenericWebViewUrl(privacyURL.Url, "Privacy policy"));
                        break;
                    case MenuItemType.TermsConditions:
                        helpViewModel._EventLogger.TrackEvent("Terms Conditions help page Clicked");
                        var termsOfUse = selectOptions.DomainUrls.FirstOrDefault(x => x.Type == UrlType.Terms);
                        await currentNavigation.PushAsync(new GenericWebViewUrl(termsOfUse.Url, "Terms of use"));
                        break;
                    case MenuItemType.Legal:
                        helpViewModel._EventLogger.TrackEvent("Legal help page Clicked");
                        // The legal text from the select options is shown as HTML, not loaded from
                        // a URL.
                        await currentNavigation.PushAsync(new GenericWebViewHtml("Legal", selectOptions.LegalText));
                        break;
                    case MenuItemType.ForgotPassword:
                        helpViewModel._EventLogger.TrackEvent("Forgot Password help page Clicked");
                        await currentNavigation.PushAsync(new ForgotPasswordPage());
                        break;
                    case MenuItemType.ForgotUsername:
                        helpViewModel._EventLogger.TrackEvent("Forgot Username help page Clicked");
                        // Uses the page's own Navigation; the only caller passes that same object
                        // as currentNavigation.
                        await Navigation.PushAsync(new ForgotEmailPage());
                        break;
                    case MenuItemType.RoadsideAssistance:
                        helpViewModel._EventLogger.TrackEvent("Roadside Assistance help page Clicked");

                        // Returns true when "Continue Call" is chosen; choosing Cancel places no
                        // call, but the page is still removed below.
                        bool answer = await helpViewModel.DisplayAlertAsync("", "You can call for Roadside Assistance or login for digital experience.", "Continue Call", "Cancel");

                        if (answer)
                        {
                            helpViewModel.CallPhoneNumber(helpViewModel.GetDomainPhone(PhoneType.RoadsideAssistance).Phone);
                        }

                        break;
                    // Unlisted menu types open nothing, yet the finally block still removes this
                    // page.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, since the awaiting handler is async void.
                helpViewModel.LogError(ex);
            }
            finally
            {
                // Runs after the awaited push, so the new page is already on top and the help page
                // is dropped from beneath it.
                Navigation.RemovePage(this);
                helpViewModel.IsBusy = false;
            }

        }
    }
}
