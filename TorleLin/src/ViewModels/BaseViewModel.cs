/*
 * Serves as the shared base for the app's view models. It implements INotifyPropertyChanged and
 * exposes bindable state, some kept in its own fields and some forwarded to the running App
 * object, so every view model reads the same environment, mode and screen values. Pages call its
 * helpers to show alerts and popups, log events and errors, dial phones and open map, mail or web
 * links. Pages also use it to start the EFT, roadside-assistance and photo-inspection flows, which
 * go through AccountProvider and push pages on the INavigation given to the constructor. IsBusy is
 * set while these actions run and cleared in finally blocks or after an alert, so bound busy
 * indicators follow them. Error paths converge on HandlePageError, which tags an exception,
 * submits it through SubmitErrorLog and then shows a themed message.
 */
using TorleLin.Helpers;
using TorleLin.Models;
using TorleLin.Views;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Data.MyAccount;
using TorleLin.UI;
using TorleLin.UI.CustomUI;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Media;
using Akavache;
using Newtonsoft.Json;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace TorleLin.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Navigation stack passed in by the page; pushes, popup pushes and pops in this class go
        /// through it, except the toast, which uses the global PopupNavigation.
        /// </summary>
        public INavigation _navigation;

        /// <summary>
        /// A new logger is created for each view model instance; all TrackEvent overloads forward
        /// to it.
        /// </summary>
        public IEventLogger _EventLogger = new EventLogger();

        public IPreferencesService _preferenceService = new PreferencesService();

        public bool IsConstructorCompleted = false;

        /// <summary>
        /// Copied from the App in the constructor and read by GetDomainUrl, GetDomainPhone and
        /// DisplayWarningMessage; if the App later assigns a different options object, this view
        /// model keeps the one it saw at construction.
        /// </summary>
        public AppSelectOptions AppSelectOptions;

        private int boxSize;
        /// <summary>
        /// Like every property setter below, it returns early when the value is unchanged and
        /// otherwise raises PropertyChanged with its own name, so bindings refresh only on real
        /// changes.
        /// </summary>
        public int BoxSize
        {
            get { return boxSize; }
            set
            {
                if (boxSize == value)
                    return;
                boxSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read from the running App on every access rather than cached, so theme lookups follow
        /// the App's current ThemeManager.
        /// </summary>
        public ThemeManager Theme => (Application.Current as App).Theme;

        /// <summary>
        /// Stored on the App, so the value is shared by all view models; only the instance whose
        /// setter ran raises PropertyChanged, and other view models bound to the same value are not
        /// notified.
        /// </summary>
        public EnvironmentMode EnvironmentMode
        {
            get => ((App)Application.Current).EnvironmentMode;
            set
            {
                if (EnvironmentMode == value)
                    return;
                 ((App)Application.Current).EnvironmentMode = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Same shared App storage and single-instance notification as EnvironmentMode.
        /// </summary>
        public EnvironmentApi EnvironmentApi
        {
            get => ((App)Application.Current).EnvironmentApi;
            set
            {
                if (EnvironmentApi == value)
                    return;
                ((App)Application.Current).EnvironmentApi = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses between the two brand wordings used in ShowEftFailurePopup.
        /// </summary>
        public bool IsBrameren => ViewConstants.IsBrameren;

        /// <summary>
        /// Also shared through the App; when true, HandlePageError shows the full exception text
        /// instead of tagging and submitting it to the error log.
        /// </summary>
        public bool DevMode
        {
            get => (Application.Current as App).DevMode;
            set
            {
                if (DevMode == value)
                    return;

                (Application.Current as App).DevMode = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Shared through the App in the same way as DevMode, with the same single-instance
        /// notification.
        /// </summary>
        public bool IsReadOnly
        {
            get => (Application.Current as App).IsReadOnly;
            set
            {
                if (IsReadOnly == value)
                    return;

                (Application.Current as App).IsReadOnly = value;
                OnPropertyChanged();
            }
        }

        private string pageDefaultTitle;
        public string PageDefaultTitle
        {
            get => pageDefaultTitle;
            set
            {
                if (string.Equals(pageDefaultTitle, value, StringComparison.Ordinal))
                    return;

                pageDefaultTitle = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Every server call in this class, including EFT setup, policy summaries, error logging
        /// and photo upload or update, goes through this provider, taken from the App on each
        /// access.
        /// </summary>
        public IMyAccountProvider AccountProvider => (Application.Current as App).AccountProvider;
        protected const AppMessages DefaultErrorMess = AppMessages.Error_General;
        /// <summary>
        /// Sets the defaults every page starts with; RoadsideVisible stays false when the App has
        /// no options loaded yet.
        /// </summary>
        public BaseViewModel(INavigation navigation)
        {
            _navigation = navigation;
            ProcessingText = "Loading...";
            // 125 on Android and 100 on every other platform.
            BoxSize = Device.RuntimePlatform == "Android" ? 125 : 100;

            AppSelectOptions = (Application.Current as App).AppSelectOptions;
            if (AppSelectOptions != null)
            {
                RoadsideVisible = AppSelectOptions.RoadsideEnabled;
            }
            HexColor = "#2e7d32";
        }

        private string _processingText;
        public string ProcessingText
        {
            get => _processingText;
            set
            {
                if (string.Equals(_processingText, value, StringComparison.Ordinal))
                    return;

                _processingText = value;
                OnPropertyChanged();
            }
        }
        private bool roadsideVisible;
        public bool RoadsideVisible
        {
            get => roadsideVisible;
            set
            {
                if (roadsideVisible == value)
                    return;
                roadsideVisible = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set to a fixed default in the constructor; no other method in this class changes it.
        /// </summary>
        private string hexcolor;
        public string HexColor
        {
            get => hexcolor;
            set
            {
                if (string.Equals(hexcolor, value, StringComparison.Ordinal))
                    return;

                hexcolor = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Set by most actions in this class for the duration of the work; HandlePageError,
        /// HandlePageMessage and HandlePageMessageAsync also clear it, so an error path leaves the
        /// page idle.
        /// </summary>
        private bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                OnPropertyChanged();
            }
        }
        
        // Track Events
        protected void TrackEvent(string eventName, string policyNumber)
        {
            // When no user is known (CurrentUser null or empty, or Application.Current not an
            // App), the event is logged without properties and policyNumber is dropped as well.
            var app = Application.Current as App;
            if (!String.IsNullOrEmpty(app?.CurrentUser))
            {
                 Dictionary<string, string> properties = new Dictionary<string, string>
                { { "userEmail", app.CurrentUser },
                    { "policyNumber", policyNumber }
                        };
                _EventLogger.TrackEvent(eventName, properties);
            }
            else
            {
                _EventLogger.TrackEvent(eventName);
            }
        }

        // Track Events
        protected void TrackEvent(string eventName)
        {
            // Logs the user email as the only property when a user is known, otherwise the bare
            // event name.
            var app = Application.Current as App;
            if (!String.IsNullOrEmpty(app?.CurrentUser))
            {
                 Dictionary<string, string> properties = new Dictionary<string, string>
                { { "userEmail", app.CurrentUser } };
                _EventLogger.TrackEvent(eventName, properties);
            }
            else
            {
                _EventLogger.TrackEvent(eventName);
            }
        }

        /// <summary>
        /// The caller supplies every property; no user email is added here.
        /// </summary>
        protected void TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            _EventLogger.TrackEvent(eventName, properties);
        }

        // Error handling
        protected Task HandlePageError(Exception ex = null)
        {
            // Lets callers pass only an exception; the alert then shows the text for
            // AppMessages.Error_General.
            return HandlePageError(AppMessages.Error_General, ex);
        }
        protected async Task HandlePageError(AppMessages m, Exception ex = null)
        {
            // In DevMode the full exception text is shown first and nothing is submitted; in both
            // branches the themed alert below follows, so a developer sees two alerts in a row.
            if (ex != null && DevMode)
            {
                 await ShowErrorDetail(ex);
            }
            else
            {
                if (ex != null)
                {
                    // Tags are added only when missing, so an exception already tagged upstream
                    // keeps its source and environment values.
                    if (!ex.Data.Contains("ErrorSource.Tech"))
                        ex.Data.Add("ErrorSource.Tech", "MobileApp");

                    if (!ex.Data.Contains("ErrorSource.Environment"))
                        ex.Data.Add("ErrorSource.Environment", EnvironmentMode);

                    // The user email is recorded alongside and may be null when nobody is signed
                    // in.
                    var app = (Application.Current as App);
                    if (app != null)
                        ex.Data.Add("ErrorSource.User", app.CurrentUser);

                    try
                    {
                        await SubmitErrorLog(ex);
                    }
                    catch (Exception)
                    {
                        // The error alert below is still shown when the log cannot be sent.
                    }
                }
            }
            // Runs for every call, with or without an exception; IsBusy is cleared only after the
            // user dismisses the alert.
            await Application.Current.MainPage.DisplayAlert("Error", Theme.Text.GetMessage(m), "Ok");
            IsBusy = false;
        }

        /// <summary>
        /// Offers to call roadside assistance when location services fail; the number is the
        /// RoadsideAssistance entry of AppSelectOptions.DomainPhones.
        /// </summary>
        protected async Task GeoLocationError()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Roadside GeoLocation System Error");
                if (await DisplayAlertAsync("Roadside Assistance", "Oops! Something went wrong. Your location services are unavailable on your device. Please call for assistance.", "Call", "Cancel"))
                {
                    // CallPhoneNumber sets and clears IsBusy itself, and the finally block clears
                    // it again afterwards.
                    CallPhoneNumber(GetDomainPhone(PhoneType.RoadsideAssistance).Phone);
                }
            }
            catch (Exception e)
            {
                HandlePageError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// The alert comes first, so the user can place the call before the passed exception is
        /// tagged and logged; a failure while logging lands in the catch and is shown through
        /// HandlePageError.
        /// </summary>
        protected async Task RoadsideErrorClickCall(Exception passedException = null)
        {
            IsBusy = true;
            try
            {
                TrackEvent("Call Roadside Clicked Due To System Error");
                if (await DisplayAlertAsync("Roadside Assistance", "Oops! Something went wrong. Please try again or call for assistance.", "Call", "Cancel"))
                {
                    CallPhoneNumber(GetDomainPhone(PhoneType.RoadsideAssistance).Phone);
                }
                if (passedException is not null)
                {
                    if (!passedException.Data.Contains("ErrorSource.Tech"))
                        passedException.Data.Add("ErrorSource.Tech", "MobileApp");

                    if (!passedException.Data.Contains("ErrorSource.Environment"))
                        passedException.Data.Add("ErrorSource.Environment", EnvironmentMode);

                    var app = (Application.Current as App);
                    // The user tag is added only when the exception does not carry one yet.
                    if (app != null && !passedException.Data.Contains("ErrorSource.User"))
                        passedException.Data.Add("ErrorSource.User", app.CurrentUser);

                    await SubmitErrorLog(passedException);
                }
            }
            catch (Exception e)
            {
                HandlePageError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }



        /// <summary>
        /// Wraps the exception in a Logging object and sends it through AccountProvider; exceptions
        /// from the send propagate, which is why HandlePageError wraps this call in try/catch.
        /// </summary>
        protected async Task SubmitErrorLog(Exception ex)
        {
            Logging logging = new Logging(ex);
            await AccountProvider.SubmitLogging(logging);
        }

        /// <summary>
        /// The alert is not awaited, so IsBusy is cleared as soon as the alert appears, before the
        /// user dismisses it.
        /// </summary>
        protected void HandlePageMessage(AppMessages m, string title = "Message")
        {
            Application.Current.MainPage.DisplayAlert(title, Theme.Text.GetMessage(m), "Ok");
            IsBusy = false;
        }

        /// <summary>
        /// Returns true when the user taps the yes button and false for the no button.
        /// </summary>
        public async Task<bool> DisplayAlertAsync(string title, string message, string yes, string no)
        {
            return await Application.Current.MainPage.DisplayAlert(title, message, yes, no);
        }
        public async Task DisplayAlertAsync(string title, string message, string cancel)
        {
            await Application.Current.MainPage.DisplayAlert(title, message, cancel);
        }

        /// <summary>
        /// Awaits dismissal before clearing IsBusy; the first argument is the alert title and the
        /// optional second is the body, which defaults to "Message".
        /// </summary>
        protected async Task HandlePageMessageAsync(string title, string message = "Message")
        {
            await Application.Current.MainPage.DisplayAlert(title, message, "Ok");
            IsBusy = false;
        }

        /// <summary>
        /// Shows ex.ToString(), which includes the exception type, message and stack trace;
        /// HandlePageError calls it only in DevMode.
        /// </summary>
        private async Task ShowErrorDetail(Exception ex)
        {
            await Application.Current.MainPage.DisplayAlert("Error", ex.ToString(), "Ok");
        }

        public void CallPhoneNumber(object commandParameter)
        {
            IsBusy = true;
            var phone = commandParameter as string;
            TrackEvent("Call Phone Number Clicked");
            // Parentheses, dashes and spaces are stripped and 1 is prefixed, so "(555) 123-4567"
            // becomes tel:15551234567.
            Device.OpenUri(new Uri($"tel:1{phone.ToString().Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "")}"));
            IsBusy = false;
        }

        /// <summary>
        /// The address text is handed to DeviceHelper to open the map app; IsBusy is set and
        /// cleared around the synchronous call.
        /// </summary>
        protected void ShowDirections(object commandParameter)
        {
            IsBusy = true;
            var directions = commandParameter as string;
            TrackEvent("Get Directions Clicked");
            DeviceHelper.OpenMapAppForAddress(directions);
            IsBusy = false;
        }

        /// <summary>
        /// A value without a scheme is opened as http; a value that is still not an absolute URI,
        /// or a null value, is ignored.
        /// </summary>
        protected void OpenWebsite(object commandParameter)
        {
            string url = commandParameter?.ToString();
            if (url != null && (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || Uri.TryCreate("http://" + url, UriKind.Absolute, out uri)))
                Device.OpenUri(uri);
        }

        /// <summary>
        /// Builds a mailto URI from the address and lets the platform open the mail app, tracking
        /// the click first.
        /// </summary>
        protected void SendMail(object commandParameter)
        {
            IsBusy = true;
            var mailAddress = commandParameter as string;
            TrackEvent("Send Mail Clicked");
            Device.OpenUri(new Uri($"mailto:{mailAddress}"));
            IsBusy = false;
        }

        /// <summary>
        /// Maps a product icon key to an AppImage and resolves its file name through the theme; any
        /// key not listed, including "home" and null, falls back to BellSchedule.
        /// </summary>
        public string GetProductImageName(string productIcon)
        {
            AppImage img = AppImage.BellSchedule;
            switch (productIcon)
            {
                case "auto":
                    img = AppImage.Auto;
                    break;
                case "account-bill":
                    img = AppImage.AccountBill;
                    break;
                case "motorcycle":
                    img = AppImage.Motorcycle;
                    break;
                case "life":
                    img = AppImage.Life;
                    break;
                case "business-owners":
                    img = AppImage.BusinessOwners;
                    break;
                case "commercial-package":
                    img = AppImage.CommercialPackage;
                    break;
                case "contractors-tradesmen":
                    img = AppImage.ContractorsTradesmen;
                    break;
                case "crime":
                    img = AppImage.Crime;
                    break;
                case "directors-officers":
                    img = AppImage.DirectorsOfficers;
                    break;
                case "dwelling-fire":
                    img = AppImage.DwellingFire;
                    break;
                case "employment-practices":
                    img = AppImage.EmploymentPractices;
                    break;
                case "farmowners":
                    img = AppImage.FarmOwners;
                    break;
                case "home-auto":
                    img = AppImage.HomeAuto;
                    break;
                case "inland-marine":
                    img = AppImage.InlandMarine;
                    break;
                case "liability":
                    img = AppImage.Liability;
                    break;
                case "misc-auto":
                    img = AppImage.MiscAuto;
                    break;
                case "umbrella":
                    img = AppImage.Umbrella;
                    break;
                case "workers-compensation":
                    img = AppImage.WorkersCompensation;
                    break;
                // The two step keys map to claim step images rather than product images, sharing
                // this lookup.
                case "step-completed":
                    img = AppImage.ClaimStepCompleted;
                    break;
                case "step-progress":
                    img = AppImage.ClaimStepInProgress;
                    break;
            }
            return Theme.GetImage(img);
        }

        /// <summary>
        /// Unknown keys and "account-bill" both resolve to DefaultBackground; unlike
        /// GetProductImageName, "home" has its own entry here.
        /// </summary>
        public string GetProductBackgroundImageName(string productIcon)
        {
            AppImage img = AppImage.DefaultBackground;
            switch (productIcon)
            {
                case "auto":
                    img = AppImage.AutoBackground;
                    break;
                case "home":
                    img = AppImage.HomeBackground;
                    break;
                case "account-bill":
                    img = AppImage.DefaultBackground;
                    break;
                case "motorcycle":
                    img = AppImage.MotorcycleBackground;
                    break;
                case "life":
                    img = AppImage.LifeBackground;
                    break;
                case "business-owners":
                    img = AppImage.BusinessOwnersBackground;
                    break;
                case "commercial-package":
                    img = AppImage.CommercialPackageBackground;
                    break;
                case "contractors-tradesmen":
                    img = AppImage.ContractorsTradesmenBackground;
                    break;
                case "crime":
                    img = AppImage.CrimeBackground;
                    break;
                case "directors-officers":
                    img = AppImage.DirectorsOfficersBackground;
                    break;
                case "dwelling-fire":
                    img = AppImage.DwellingFireBackground;
                    break;
                case "employment-practices":
                    img = AppImage.EmploymentPracticesBackground;
                    break;
                case "farmowners":
                    img = AppImage.FarmOwnersBackground;
                    break;
                case "home-auto":
                    img = AppImage.AutoHomeBackground;
                    break;
                case "inland-marine":
                    img = AppImage.InlandMarineBackground;
                    break;
                case "liability":
                    img = AppImage.LiabilityBackground;
                    break;
                case "misc-auto":
                    img = AppImage.MiscAutoBackground;
                    break;
                case "umbrella":
                    img = AppImage.UmbrellaBackground;
                    break;
                case "workers-compensation":
                    img = AppImage.WorkersCompensationBackground;
                    break;
            }
            return Theme.GetImage(img);
        }

        // eft
        public async Task HandleEftEditClicked(PolicyAccountSummary policyAccountSummary)
        {
            // Asks the server whether EFT entry is allowed for this policy before anything else;
            // exceptions from this call and from navigation are not caught here, so callers such
            // as PopupCompleted_ContinueEFT handle them.
            EftSetupAccountInfo eftSetupAcctinfo = await AccountProvider.StartEftAccountSetup(policyAccountSummary.Number);

            TrackEvent("Modify EFT Page Clicked", policyAccountSummary.Number);

            if (eftSetupAcctinfo.AllowEntry)
            {
                // Policies that still allow EFT sign-up start the Signup flow; all others start
                // Modify.
                EftType eftType = policyAccountSummary.BillingDetail.AllowEftSignup ? EftType.Signup : EftType.Modify;
                await _navigation.PushAsync(new EftStepOnePage(policyAccountSummary, eftType, eftSetupAcctinfo));
            }
            else
            {
                CustomPopupPageViewModel popupVm;
                // Pending changes take precedence over the generic not-allowed popup; both popups
                // show the product image from GetProductImageName.
                if (eftSetupAcctinfo.HasPendingEftChanges)
                {
                    popupVm = PopupHelper.GetEftHasPendingChangesPopupViewModel(policyAccountSummary, eftSetupAcctinfo, GetProductImageName(policyAccountSummary.ProductIcon));
                }
                else
                {
                    popupVm = PopupHelper.GetModifyEftNotAllowedPopupViewModel(policyAccountSummary, eftSetupAcctinfo, GetProductImageName(policyAccountSummary.ProductIcon));
                }

                CustomPopupPage popup = new CustomPopupPage(popupVm);
                // The Pay handler is attached only when the server says to show the payment
                // button; otherwise popup commands have no handler from this method.
                if (eftSetupAcctinfo.NotAllowedShowPaymentButton)
                {
                    popup.OnNewEventTriggered += async (object sender, string commandString) =>
                    {
                        await PopupCompleted_FinishTransaction(sender, commandString, policyAccountSummary);
                    };
                }
                await _navigation.PushPopupAsync(popup);
            }
        }
        /// <summary>
        /// Reacts only to the "EFT Navigation" command and keeps IsBusy set while the EFT flow is
        /// started.
        /// </summary>
        public async Task PopupCompleted_ContinueEFT(object sender, string commandString, PolicyAccountSummary policyAccountSummary)
        {
            if (commandString == "EFT Navigation")
            {
                IsBusy = true;
                try
                {
                    // When the summary carries a make-a-payment reference number, the full summary
                    // list is reloaded and the EFT flow runs on the account whose Number matches
                    // that reference; an unmatched reference ends in the general error alert.
                    if (policyAccountSummary?.PolicyDetail?.MakeAPaymentCard?.MakeAPaymentReferenceNumber != null)
                    {
                        var summaries = await AccountProvider.GetPolicyAccountSummary();
                        var ps = summaries.FirstOrDefault(x => x.Number == policyAccountSummary.PolicyDetail.MakeAPaymentCard.MakeAPaymentReferenceNumber);
                        if (ps != null)
                        {
                            await HandleEftEditClicked(ps);
                        }
                        else
                        {
                            HandlePageError(null);
                        }
                    }
                    else
                    {
                        await HandleEftEditClicked(policyAccountSummary);
                    }
                }
                catch (Exception e)
                {
                    HandlePageError(e);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        /// <summary>
        /// Reacts only to the "Pay" command, opening BillingDetailPage for the same policy with its
        /// second argument set to true.
        /// </summary>
        protected async Task PopupCompleted_FinishTransaction(object sender, string commandString, PolicyAccountSummary policyAccountSummary)
        {
            if (commandString == "Pay")
            {
                TrackEvent("EFT Popup Pay Now Clicked", policyAccountSummary.Number);
                IsBusy = true;
                try
                {
                    await _navigation.PushAsync(new BillingDetailPage(policyAccountSummary, true));
                }
                catch (Exception e)
                {
                    HandlePageError(e);
                }
                finally
                {
                    IsBusy = false;
                }
            }

        }
        /// <summary>
        /// Builds the success popup view model through PopupHelper and pushes it on this view
        /// model's navigation stack.
        /// </summary>
        public async Task DisplaySuccessPopupAsync(string title, string message, bool allowCloseOnBackground = false)
        {
            CustomPopupPageViewModel popupVm = PopupHelper.GetSuccessPopup(title, message, allowCloseOnBackground);
            await _navigation.PushPopupAsync(new CustomPopupPage(popupVm));
        }
        /// <summary>
        /// An empty or null message is replaced by the theme's general error text before the popup
        /// is built.
        /// </summary>
        public async Task DisplayErrorPopupAsync(string title, string message, bool allowCloseOnBackground = false)
        {
            string msg = !string.IsNullOrEmpty(message) ? message : Theme.Info.Message_Error_General;

            CustomPopupPageViewModel popupVm = PopupHelper.GetFailurePopup(title, msg, allowCloseOnBackground);
            await _navigation.PushPopupAsync(new CustomPopupPage(popupVm));
        }
        /// <summary>
        /// The message text ends with "at" and the TechSupport number is passed separately, so
        /// GetFailurePopupWithPhone receives both; IsBrameren picks the wording, and that branch
        /// starts with a non-breaking space.
        /// </summary>
        public async Task ShowEftFailurePopup()
        {
            string message = IsBrameren
                ? "\u00A0Please try again or contact Brameren technical support for assistance at "
                : "Please try again or contact Summitvale technical support for assistance at ";
            string phone = GetDomainPhone(PhoneType.TechSupport).Phone;

            CustomPopupPageViewModel popupVm = PopupHelper.GetFailurePopupWithPhone("Update failed", "We're sorry, but we are unable to process your request.", message, phone);
            await _navigation.PushPopupAsync(new CustomPopupPage(popupVm));
        }
        /// <summary>
        /// Returns the first configured entry of the requested type, or null when AppSelectOptions
        /// lists none of that type; GetDomainPhone works the same way.
        /// </summary>
        public DomainUrl GetDomainUrl(UrlType urlType)
        {
            return AppSelectOptions.DomainUrls.FirstOrDefault(x => x.Type == urlType);
        }

        public DomainPhone GetDomainPhone(PhoneType phoneType)
        {
            return AppSelectOptions.DomainPhones.FirstOrDefault(x => x.Type == phoneType);
        }

        /// <summary>
        /// Other EftType values leave the title as it was; the text is upper-cased, for example
        /// ENROLL IN EASY PAY (EFT).
        /// </summary>
        public void SetPageTitle(EftType eftType)
        {
            switch (eftType)
            {
                case EftType.Signup:
                    PageDefaultTitle = "Enroll in Easy Pay (EFT)".ToUpper();
                    break;
                case EftType.Modify:
                    PageDefaultTitle = "Modify Easy Pay (EFT)".ToUpper();
                    break;
            }
        }

        public int ScreenWidth => (Application.Current as App).ScreenWidth;
        public int ScreenHeight => (Application.Current as App).ScreenHeight;
        /// <summary>
        /// Integer division happens before the cast, so a width of 375 gives 375 / 2 = 187, minus
        /// 30 is 157, returned as 157.0.
        /// </summary>
        public double CancelButtonWidth => (Double)(ScreenWidth / 2 - 30);
        /// <summary>
        /// Callers cannot await this method, so the toast runs alongside whatever they do next;
        /// after duration milliseconds PopAllAsync removes every open popup, not only the toast.
        /// </summary>
        public async void ShowToast(string message, int duration = 3000)
        {
            await PopupNavigation.PushAsync(new ToastMessagePage(message));
            await Task.Delay(duration);
            await PopupNavigation.PopAllAsync();
        }
        public async Task OnRoadsideClicked(string policyNumber = "", string clickTracker = "")
        {
            IsBusy = true;
            try
            {
                // With the default empty clickTracker the event name is "Roadside Clicked " with a
                // trailing space.
                TrackEvent($"Roadside Clicked {clickTracker}");
                // Policies are loaded before the question, so a load failure skips the alert and
                // goes straight to RoadsideErrorClickCall.
                var _userPolicies = await AccountProvider.GetPolicyAccountSummary();
                // Yes always opens the accident page; otherwise VehicleSelection opens when at
                // least one policy is roadside eligible, passing policyNumber (possibly empty),
                // and RoadsideLanding opens with null when none is.
                if (await DisplayAlertAsync("", $"Is the damage the result of an accident?", "Yes", "No"))
                {
                    await _navigation.PushAsync(new RoadsideAccidentPage());
                }
                else if (_userPolicies.Any(x => x.IsRoadsideEligiblePolicy))
                {
                    await _navigation.PushAsync(new VehicleSelection(policyNumber));
                }
                else
                {
                    await _navigation.PushAsync(new RoadsideLanding(null));
                }
            }
            catch (Exception ex)
            {
                await RoadsideErrorClickCall(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// True when the vehicle has a Roadside entry or TowingAndLabor is set; a null vehicle
        /// counts as uncovered.
        /// </summary>
        public static bool HasRoadsideCoverage(VehicleInfo matchVehicleCoverageUsageInfo)
        {
            if (matchVehicleCoverageUsageInfo == null)
                return false;
            if (matchVehicleCoverageUsageInfo.Roadside != null)
                return true;
            if (matchVehicleCoverageUsageInfo.TowingAndLabor)
                return true;
            return false;
        }

        /// <summary>
        /// Both the text-only and the combined email-and-text delivery types count as text
        /// messaging.
        /// </summary>
        public bool IsTextMessageType(MessageDeliveryType currentProfileMessageDeliveryType)
        {
            return currentProfileMessageDeliveryType == MessageDeliveryType.EmailAndTextMessage || currentProfileMessageDeliveryType == MessageDeliveryType.TextMessage;
        }


        /// <summary>
        /// Pops one page from the stack passed to the constructor.
        /// </summary>
        public async Task BackCommandClicked()
        {
            await _navigation.PopAsync();
        }

        /// <summary>
        /// Permission is requested before the camera check, so the prompt can appear even on
        /// devices without a camera; either failure shows one alert and returns null.
        /// </summary>
        public async Task<byte[]> TakePhoto()
        {
            var accessGranted = await HasCameraPermissions();
            if (!DeviceHelper.CanTakePicture() || !accessGranted)
            {
                await DisplayAlertAsync("Camera", "No camera available or camera permissions need enabled for this app.", "OK");
                return null;
            }
            return await DeviceHelper.TakePictureGetBytes();
        }

        /// <summary>
        /// Checks the camera permission and, when it is not granted, requests it; returns true only
        /// for a final Granted status.
        /// </summary>
        private static async Task<bool> HasCameraPermissions()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                if (status != PermissionStatus.Granted)
                {
                    // The explanation alert appears only when the platform reports one should be
                    // shown, and always before the system request.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Camera))
                    {
                        await Application.Current.MainPage.DisplayAlert("Need camera", "This application needs permissions to access the Camera.", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera });

                    // If the request result has no camera entry, the earlier non-granted status
                    // stands and false is returned.
                    if (results.ContainsKey(Permission.Camera))
                        status = results[Permission.Camera];
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded; the user sees only the alert below and the method
                // returns false.
                _ = ex;
                await Application.Current.MainPage.DisplayAlert("Camera Access", "Camera may not be available or permission was not granted on this device, please close the app and verify the settings and try again.", "OK");
            }
            return false;
        }

        /// <summary>
        /// Uploads a new inspection photo and returns a Photo for the UI on success, or null when
        /// bytes is null or the upload fails.
        /// </summary>
        public async Task<Photo> ProcessPhoto(PhotoRequirement photoRequirement, byte[] bytes, DiyInspectionDetail diyInspectionDetail)
        {
            if (bytes != null)
            {
                InspectionPhotoRequest inspectionPhotoRequest = new();
                inspectionPhotoRequest.FullPhoto = Convert.ToBase64String(bytes);
                inspectionPhotoRequest.ImageLabel = photoRequirement.Label;
                inspectionPhotoRequest.PolicyNumber = diyInspectionDetail.PolicyNumber;
                inspectionPhotoRequest.InspectionId = diyInspectionDetail.InspectionId;
                // TypeId must have a value here; .Value throws InvalidOperationException when it
                // is null.
                inspectionPhotoRequest.TypeId = photoRequirement.TypeId.Value;

                // Coordinates are attached only when location permission is granted; without it
                // they keep the request's defaults, and a missing position fix sends 0,0.
                var locationPermissionStatus = await DeviceHelper.CheckSetLocationPermissionStatus();
                if (locationPermissionStatus)
                {
                    IsBusy = true;
                    Xamarin.Forms.Maps.Position? pos = await DeviceHelper.CurrentPosition(10000);
                    if (pos != null)
                    {
                        inspectionPhotoRequest.Latitude = (float)pos.Value.Latitude;
                        inspectionPhotoRequest.Longitude = (float)pos.Value.Longitude;
                    }
                    else
                    {
                        inspectionPhotoRequest.Latitude = 0;
                        inspectionPhotoRequest.Longitude = 0;
                    }
                }

                // A PhotoId above zero is the success signal; zero or below counts as a failed
                // upload and shows the error popup.
                var result = await AccountProvider.UploadImage(inspectionPhotoRequest);

                if (result.PhotoId > 0)
                {
                    // newPhoto used to render image in UI and store lat,long,photoId information to use when updating the image
                    Photo newPhoto = new();
                    newPhoto.PhotoApiPhotoId = result.PhotoId;
                    newPhoto.Label = photoRequirement.Label;
                    newPhoto.PhotoBytes = bytes;
                    newPhoto.PhotoTypeId = photoRequirement.TypeId;

                    TrackEvent($"DIY Inspection Image Uploaded", new Dictionary<string, string>
                    { { "inspectionId", diyInspectionDetail.InspectionId.ToString() },
                      { "photoId", result.PhotoId.ToString() }});

                    return newPhoto;
                }
                else
                {
                    TrackEvent($"DIY Inspection Error Uploading Image", new Dictionary<string, string>
                    { { "inspectionId", diyInspectionDetail.InspectionId.ToString() }});
                    await DisplayErrorPopupAsync("Camera", "Error uploading image, please try again.");
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces an existing inspection photo, reusing its server PhotoApiPhotoId; success is
        /// judged by Status rather than by a new id, and location handling matches ProcessPhoto.
        /// </summary>
        public async Task<Photo> ProcessPhotoUpdate(PhotoRequirement photoRequirement, byte[] bytes, DiyInspectionDetail diyInspectionDetail, Photo existingPhoto)
        {
            if (bytes != null)
            {
                InspectionPhotoUpdateRequest inspectionPhotoUpdateRequest = new();
                inspectionPhotoUpdateRequest.FullPhoto = Convert.ToBase64String(bytes);
                inspectionPhotoUpdateRequest.ImageLabel = photoRequirement.Label;
                inspectionPhotoUpdateRequest.PolicyNumber = diyInspectionDetail.PolicyNumber;
                inspectionPhotoUpdateRequest.InspectionId = diyInspectionDetail.InspectionId;
                inspectionPhotoUpdateRequest.TypeId = photoRequirement.TypeId.Value;
                inspectionPhotoUpdateRequest.PhotoId = existingPhoto.PhotoApiPhotoId;

                var locationPermissionStatus = await DeviceHelper.CheckSetLocationPermissionStatus();
                if (locationPermissionStatus)
                {
                    IsBusy = true;
                    Xamarin.Forms.Maps.Position? pos = await DeviceHelper.CurrentPosition(10000);
                    if (pos != null)
                    {
                        inspectionPhotoUpdateRequest.Latitude = (float)pos.Value.Latitude;
                        inspectionPhotoUpdateRequest.Longitude = (float)pos.Value.Longitude;
                    }
                    else
                    {
                        inspectionPhotoUpdateRequest.Latitude = 0;
                        inspectionPhotoUpdateRequest.Longitude = 0;
                    }
                }

                var result = await AccountProvider.UpdateImage(inspectionPhotoUpdateRequest);
                if(result.Status == SubmitResultStatus.Success)
                {
                    // newPhoto used to render updated image in UI
                    Photo newPhoto = new();
                    newPhoto.Label = photoRequirement.Label;
                    newPhoto.PhotoBytes = bytes;
                    newPhoto.PhotoTypeId = photoRequirement.TypeId;
                    newPhoto.PhotoApiPhotoId = existingPhoto.PhotoApiPhotoId;

                    // Logged under the same event name as a new upload, carrying the existing
                    // photo id.
                    TrackEvent($"DIY Inspection Image Uploaded", new Dictionary<string, string>
                    { { "inspectionId", diyInspectionDetail.InspectionId.ToString() },
                      { "photoId", existingPhoto.PhotoApiPhotoId.ToString() }});
                    
                    return newPhoto;
                }
                else
                {
                    TrackEvent($"DIY Inspection Error Uploading Image", new Dictionary<string, string>
                    { { "inspectionId", diyInspectionDetail.InspectionId.ToString() }});
                    await DisplayErrorPopupAsync("Camera", "Error uploading image, please try again.");
                }                
            }
            return null;
        }

        /// <summary>
        /// Shows the first outage recorded for the given system; this method never sets
        /// ShowWarningMessage back to false.
        /// </summary>
        public void DisplayWarningMessage(SupportingSystem supportingSystem)
        {
            if (AppSelectOptions != null && AppSelectOptions.SystemOutageInfo != null && AppSelectOptions.SystemOutageInfo.SystemOutages.Any(x => x.System == supportingSystem))
            {
                var downTime = AppSelectOptions.SystemOutageInfo.SystemOutages.FirstOrDefault(x => x.System == supportingSystem);
                if (downTime != null)
                {
                    ShowWarningMessage = true;
                    WarningMessage = downTime.MessageText;
                }
            }
        }
        /// <summary>
        /// Static, so one flag is shared by every view model instance and every BlockingTaskWrapper
        /// call.
        /// </summary>
        private static bool TaskBlockingFlag { get; set; } = false;
        /// <summary>
        /// While another wrapped task is still being awaited, returns at once without awaiting the
        /// given task; the flag is reset in finally even when the task faults, and the fault still
        /// reaches the caller.
        /// </summary>
        public static async Task BlockingTaskWrapper(Task task)
        {
            if (TaskBlockingFlag)
                return; // block entry if another task is currently running

            TaskBlockingFlag = true;
            try
            {
                await task;
            }
            finally
            {
                TaskBlockingFlag = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call it with no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // Life verbage properties
        private bool showLifeDisclaimer;
        public bool ShowLifeDisclaimer
        {
            get { return showLifeDisclaimer; }
            set
            {
                if (showLifeDisclaimer == value)
                    return;
                showLifeDisclaimer = value;
                OnPropertyChanged();
            }
        }

        private string lifeDisclaimer;
        public string LifeDisclaimer
        {
            get => lifeDisclaimer;
            set
            {
                if (string.Equals(lifeDisclaimer, value, StringComparison.Ordinal))
                    return;

                lifeDisclaimer = value;
                OnPropertyChanged();
            }
        }

        // System outage properties

        private bool showWarningMessage;
        /// <summary>
        /// Set to true by DisplayWarningMessage together with WarningMessage.
        /// </summary>
        public bool ShowWarningMessage
        {
            get { return showWarningMessage; }
            set
            {
                if (showWarningMessage == value)
                    return;
                showWarningMessage = value;
                OnPropertyChanged();
            }
        }

        private string warningMessage;
        /// <summary>
        /// Holds the MessageText of the matching outage from DisplayWarningMessage; the ==
        /// comparison on strings is ordinal, like the other string setters.
        /// </summary>
        public string WarningMessage
        {
            get { return warningMessage; }
            set
            {
                if (warningMessage == value)
                    return;
                warningMessage = value;
                OnPropertyChanged();
            }
        }
    }
}
