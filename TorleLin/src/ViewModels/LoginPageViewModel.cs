/*
 * Backs the login screen. It exposes bindable text, flags and commands, prefills the email and
 * password, and signs the user in through the inherited AccountProvider. A login runs
 * OnLoginClicked, which logs out, authenticates and stores the token and its expiry on the App
 * object. LoginSuccess then loads options, policies and ID cards, saves the credentials and
 * navigates onward. A failure whose message equals MDL_ACCT_ONLY rebuilds the App's account
 * provider for Mdl/Default and retries the same credentials. Biometric login fills in the stored
 * credentials and takes the same path. Each change to the remember-me flag saves a preference on a
 * background task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount;
using TorleLin.Contracts.MyAccount.Authentication;
using TorleLin.Data.MyAccount;
using TorleLin.UI;
using TorleLin.Helpers;
using TorleLin.Views;
using Xamarin.Forms;
using Environment = System.Environment;

namespace TorleLin.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        /// <summary>
        /// nameof yields the literal text "MDL_ACCT_ONLY", and OnLoginClicked compares a failed
        /// result's FailureMessage to it with exact string equality to pick the account-only retry
        /// branch.
        /// </summary>
        private const string MDL_ACCT_ONLY = nameof(MDL_ACCT_ONLY);

        /// <summary>
        /// The three stores are created here and owned by this view model; LoginSuccess writes ID
        /// cards through its own separate InsuranceCardStore instance, not through
        /// _insuranceCardStore.
        /// </summary>
        private readonly IPreferencesService _preferencesService = new PreferencesService();
        private readonly ICredentialsStore _credentialsStore = new CredentialsStore();
        private readonly IInsuranceCardStore _insuranceCardStore = new InsuranceCardStore();
        private ICommand _loginClicked;
        private ICommand _urlCreateAccountClicked;
        private ICommand _callRoadsideClicked;
        private ICommand _helpClicked;
        private ICommand _insuranceCardClicked;
        private ICommand _rememberMeCommand;
        private string _aboutCompanyText;
        private string _email;
        private string _userPassText;
        private string _loginResponse;
        private bool _errorResult;
        private string _registerAccountText;
        private bool _loginButtonEnabled;
        private int _currentApiIndex;
        private IList<string> _apis;
        private bool _shouldRememberMe;
        private bool _isLoaded;

        /// <summary>
        /// Every command property uses the same guard: an equal value returns early with no
        /// notification, otherwise the field is replaced and PropertyChanged is raised. The
        /// constructor assigns each command once.
        /// </summary>
        public ICommand LoginClicked
        {
            get { return _loginClicked; }
            set
            {
                if (Equals(_loginClicked, value))
                    return;
                _loginClicked = value;
                OnPropertyChanged(nameof(LoginClicked));
            }
        }

        public ICommand UrlCreateAccountClicked
        {
            get { return _urlCreateAccountClicked; }
            set
            {
                if (Equals(_urlCreateAccountClicked, value))
                    return;
                _urlCreateAccountClicked = value;
                OnPropertyChanged(nameof(UrlCreateAccountClicked));
            }
        }

        public ICommand CallRoadsideClicked
        {
            get { return _callRoadsideClicked; }
            set
            {
                if (Equals(_callRoadsideClicked, value))
                    return;
                _callRoadsideClicked = value;
                OnPropertyChanged(nameof(CallRoadsideClicked));
            }
        }

        public ICommand HelpClicked
        {
            get { return _helpClicked; }
            set
            {
                if (Equals(_helpClicked, value))
                    return;
                _helpClicked = value;
                OnPropertyChanged(nameof(HelpClicked));
            }
        }

        public ICommand InsuranceCardClicked
        {
            get { return _insuranceCardClicked; }
            set
            {
                if (Equals(_insuranceCardClicked, value))
                    return;
                _insuranceCardClicked = value;
                OnPropertyChanged(nameof(InsuranceCardClicked));
            }
        }

        public ICommand RememberMeCommand
        {
            get { return _rememberMeCommand; }
            set
            {
                if (Equals(_rememberMeCommand, value))
                    return;
                _rememberMeCommand = value;
                OnPropertyChanged(nameof(RememberMeCommand));
            }
        }

        /// <summary>
        /// String properties compare ordinally, so a change in letter case alone still counts as a
        /// change and notifies bindings.
        /// </summary>
        public string AboutCompanyText
        {
            get { return _aboutCompanyText; }
            set
            {
                if (string.Equals(_aboutCompanyText, value, StringComparison.Ordinal))
                    return;
                _aboutCompanyText = value;
                OnPropertyChanged(nameof(AboutCompanyText));
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal))
                    return;
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string UserPassText
        {
            get { return _userPassText; }
            set
            {
                if (string.Equals(_userPassText, value, StringComparison.Ordinal))
                    return;
                _userPassText = value;
                OnPropertyChanged(nameof(UserPassText));
            }
        }

        /// <summary>
        /// Holds the message shown after a failed login; every place that sets it also sets
        /// ErrorResult to true.
        /// </summary>
        public string LoginResponse
        {
            get { return _loginResponse; }
            set
            {
                if (string.Equals(_loginResponse, value, StringComparison.Ordinal))
                    return;
                _loginResponse = value;
                OnPropertyChanged(nameof(LoginResponse));
            }
        }

        public bool ErrorResult
        {
            get { return _errorResult; }
            set
            {
                if (_errorResult == value)
                    return;
                _errorResult = value;
                OnPropertyChanged(nameof(ErrorResult));
            }
        }

        public string RegisterAccountText
        {
            get { return _registerAccountText; }
            set
            {
                if (string.Equals(_registerAccountText, value, StringComparison.Ordinal))
                    return;
                _registerAccountText = value;
                OnPropertyChanged(nameof(RegisterAccountText));
            }
        }

        /// <summary>
        /// Starts true in the constructor; the only place that turns it false is a login failure
        /// mentioning "most current version", and nothing in this class turns it back on.
        /// </summary>
        public bool LoginButtonEnabled
        {
            get { return _loginButtonEnabled; }
            set
            {
                if (_loginButtonEnabled == value)
                    return;
                _loginButtonEnabled = value;
                OnPropertyChanged(nameof(LoginButtonEnabled));
            }
        }

        /// <summary>
        /// Computed on each read and never announced through PropertyChanged, so bindings pick it
        /// up only when they read it.
        /// </summary>
        public bool ShowCurrentApi => EnvironmentMode == EnvironmentMode.Mdl;

        /// <summary>
        /// Position of the current environment inside Apis; it maps a picker selection back to an
        /// entry by index.
        /// </summary>
        public int CurrentApiIndex
        {
            get { return _currentApiIndex; }
            set
            {
                if (_currentApiIndex == value)
                    return;
                _currentApiIndex = value;
                OnPropertyChanged(nameof(CurrentApiIndex));
            }
        }

        public IList<string> Apis
        {
            get { return _apis; }
            set
            {
                if (Equals(_apis, value))
                    return;
                _apis = value;
                OnPropertyChanged(nameof(Apis));
            }
        }

        /// <summary>
        /// Besides notifying, every real change calls RememberMeClicked, which saves the new value
        /// as the username preference on a background task. Prefill and the toggle command both go
        /// through this setter, so both persist the value.
        /// </summary>
        public bool ShouldRememberMe
        {
            get => _shouldRememberMe;
            set
            {
                if (_shouldRememberMe != value)
                {
                    _shouldRememberMe = value;
                    OnPropertyChanged(nameof(ShouldRememberMe));
                    RememberMeClicked();
                }
            }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                if (_isLoaded == value)
                    return;
                _isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }

        public LoginPageViewModel(INavigation navigation) : base(navigation)
        {
            // Kept in a field because LoginSuccess and the click handlers push pages and pop to
            // root through it.
            _navigation = navigation;
            IsBusy = false;
            // ToUpper uses the current culture, giving "LOGIN" in most cultures.
            PageDefaultTitle = "Login".ToUpper();
            LoginButtonEnabled = true;

            // Entries are enum names in fixed order: Default 0, UAT 1, SIT 2, Development 3.
            // Brameren follows at 4 when IsBrameren is set. Localhost comes last in DEBUG builds,
            // at 4 or 5.
            Apis = new List<EnvironmentApi>
            {
                EnvironmentApi.Default,
                EnvironmentApi.UAT,
                EnvironmentApi.SIT,
                EnvironmentApi.Development
            }.Select(x => x.ToString()).ToList();

            if(IsBrameren)
            {
                Apis.Add(EnvironmentApi.Brameren.ToString());
            }

            // AddLocalhostApi carries Conditional("DEBUG"), so this call is dropped entirely from
            // builds where DEBUG is not defined.
            AddLocalhostApi();
            // IndexOf returns -1 when the current API is not in the list, for example Localhost in
            // a release build or Brameren when that flag is off.
            CurrentApiIndex = Apis.IndexOf(EnvironmentApi.ToString());

            // Each command wraps an async lambda, so Execute returns at the first await and does
            // not wait for the handler; each handler catches its own exceptions and resets IsBusy.
            LoginClicked                 = new Command (async () => await OnLoginClicked());
            UrlCreateAccountClicked      = new Command (async () => await OnCreateAccountClicked());
            CallRoadsideClicked          = new Command (async () => await OnCallRoadsideClicked());
            InsuranceCardClicked         = new Command (async () => await OnInsuranceCardClicked());
            HelpClicked                  = new Command (async () => await OnHelpClicked());
            RememberMeCommand            = new Command (RememberMeCommandClicked);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private void AddLocalhostApi()
        {
            Apis.Add(EnvironmentApi.Localhost.ToString());
        }

        /// <summary>
        /// Only flips the flag; the ShouldRememberMe setter does the saving.
        /// </summary>
        private void RememberMeCommandClicked()
        {
            ShouldRememberMe = !ShouldRememberMe;
        }

        /// <summary>
        /// Starts the prefill on the thread pool and returns at once without awaiting, so the field
        /// updates land later and off the calling thread.
        /// </summary>
        public void PopulateFields(string userEmail = null)
        {
            Task.Run(async () => await SetPrefilledLoginInfo(userEmail));
        }

        /// <summary>
        /// Order matters: the default or passed-in email is set first, then RememberMeEmail may
        /// replace it with a remembered username and clear the password.
        /// </summary>
        private async Task SetPrefilledLoginInfo(string userEmail)
        {
            SetUserEmailPassword(userEmail);            
            await RememberMeEmail();
        }

        private void SetUserEmailPassword(string userEmail = null)
        {
            if (EnvironmentMode == EnvironmentMode.Prod)
            {
                Email = string.Empty;
                UserPassText = string.Empty;
            }
            else if (string.IsNullOrEmpty(userEmail))
            {
                if(DependencyService.Get<ICompanyService>().IsBrameren() == false)
                {
                    Email = "tester.one@test.example";
                    UserPassText = "TEST_PASSWORD_PLACEHOLDER";
                }
                else
                {
                    Email = "tester.two@test.example";
                    UserPassText = "TEST_PASSWORD_PLACEHOLDER";
                }
            }

            if (!string.IsNullOrEmpty(userEmail))
            {
                Email = userEmail;                
            }                
        }

        private async Task OnLoginClicked()
        {
            IsBusy = true;
            try
            {
                // Any current session is ended through AccountProvider before a new attempt,
                // including the Mdl/Development shortcut below.
                await AccountProvider.LogOut();

                var versionNumber = DependencyService.Get<IVersionHelper>().GetCodeBuildVersion();
                var app = (App)Application.Current;
                var isBrameren = DependencyService.Get<ICompanyService>().IsBrameren();

                // In Mdl mode with the Development API, the App switches to Development mode and
                // LoginSuccess runs without Authenticate, so no token or expiry is stored.
                if (EnvironmentMode == EnvironmentMode.Mdl && EnvironmentApi == EnvironmentApi.Development)
                {
                    app.EnvironmentMode = EnvironmentMode.Development;
                    await LoginSuccess();
                    return;
                }

                // The build version is sent with the credentials; the generic failure branch below
                // reads the returned message for a version complaint.
                var result = await AccountProvider.Authenticate(Email, UserPassText, versionNumber);

                if (result.Success)
                {
                    // Expiry is local clock time plus the given seconds; for example, 3600 at
                    // 10:00 gives 11:00.
                    app.TokenExpirationDateTime = CalculateExpirationDateTime(result.ExpiresInSeconds);
                    app.AuthToken = result.Token;
                    IsReadOnly = result.IsReadOnly;

                    ErrorResult = false;

                    await LoginSuccess();
                }
                else if(result.FailureMessage == MDL_ACCT_ONLY)
                {
                    app.EnvironmentMode = EnvironmentMode.Mdl;
                    app.EnvironmentApi = EnvironmentApi.Default;
                    app.AccountProvider = new CachingAccountProvider(app.Log, isBrameren, app.EnvironmentMode, app.EnvironmentApi);
                    result = await AccountProvider.Authenticate(Email, UserPassText, versionNumber);

                    if (result.Success)
                    {
                        ErrorResult = false;

                        app.EnvironmentMode = EnvironmentMode.Development;
                        app.EnvironmentApi = EnvironmentApi.Development;
                        app.AccountProvider = new CachingAccountProvider(app.Log, isBrameren, app.EnvironmentMode, app.EnvironmentApi);

                        await LoginSuccess();
                    }
                    else
                    {
                        ErrorResult = true;
                        LoginResponse = result.FailureMessage;
                    }
                }
                else
                {
                    ErrorResult = true;
                    LoginResponse = result.FailureMessage;
                    // ToLower makes the match case-insensitive; on a match the login button stays
                    // disabled for the life of this view model.
                    if(LoginResponse.ToLower().Contains("most current version"))
                    {
                        LoginButtonEnabled = false;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the whole attempt, including from LoginSuccess, ends here;
                // finally clears IsBusy on every path, including the early return.
                HandlePageError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Uses DateTime.Now, so the result is local time; a negative argument gives a moment
        /// already past.
        /// </summary>
        static DateTime CalculateExpirationDateTime(int resultExpiresInSeconds)
        {
            return DateTime.Now.AddSeconds(resultExpiresInSeconds);
        }

        /// <summary>
        /// When options arrive, they are copied onto the App and drive roadside visibility and two
        /// captions. A CompanyName of "Acme" gives "About Acme" and "New to Acme? " with a trailing
        /// space. A null result leaves all of these unchanged.
        /// </summary>
        public async Task LoadAppSelectOptions()
        {
            IsBusy = true;
            try
            {
                AppSelectOptions = await AccountProvider.GetSelectOptions();
                if (AppSelectOptions != null)
                {
                    ((App)Application.Current).AppSelectOptions = AppSelectOptions;
                    RoadsideVisible = AppSelectOptions.RoadsideEnabled;
                    AboutCompanyText = $"About {AppSelectOptions.CompanyName}";
                    RegisterAccountText = $"New to {AppSelectOptions.CompanyName}? ";                    
                }
            }
            catch (Exception e)
			{
                await HandlePageError(AppMessages.Error_General, e);
			}
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Static, so the guard is shared by every instance of this view model; finally resets it
        /// even when the check throws.
        /// </summary>
        static bool BiometricCheckInProgress;

        public async Task AttemptBiometricChallenge()
        {
            //Check to see if we should prompt for Biometric authentication
            if (BiometricCheckInProgress == true)
                return;

            BiometricCheckInProgress = true;

            try
            {
                // The && chain short-circuits, so each later await runs only if every earlier
                // check passed. A fingerprint preference that was never set (null) counts as off.
                bool doLogin = 
                    ((App)Application.Current).EnableBiometricCheck &&
                    await DeviceHelper.HasFingerprintSensor() &&
                    await _credentialsStore.HasStoredCredentials() &&
                    (await _preferencesService.IsFingerprintPreferenceEnabled() ?? false);

                ((App)Application.Current).EnableBiometricCheck = false;

                // EnableBiometricCheck is cleared whatever the outcome, so the prompt is offered
                // once until something else sets the flag again.
                if (doLogin)
                    await ShowTouchIdNotification(this, null);
            }
            catch (Exception e)
            {
                await HandlePageError(AppMessages.Error_General, e);
            }
            finally
            {
                BiometricCheckInProgress = false;
            }
        }       

        /// <summary>
        /// A successful biometric check fills the fields from the credentials store and runs the
        /// same OnLoginClicked path as a manual login; a failed check only shows a message.
        /// </summary>
        async Task ShowTouchIdNotification(object sender, EventArgs e)
        {
            try
            {
                if(await DeviceHelper.AuthenticateFingerprint())
                {
                    var credentials = await _credentialsStore.GetCredentials();
                    Email = credentials.Username;
                    UserPassText = credentials.Password;

                    await OnLoginClicked();
                }
                else
                {
                    ErrorResult = true;
                    LoginResponse = "We could not authenticate you. Try email and password?";
                }
            }
            catch(Exception exception)
            {
                HandlePageError(exception);
            }
        }

        /// <summary>
        /// Runs after every successful authentication: it records the event, settles the biometric
        /// opt-in, saves the credentials, loads data and navigates, then finishes with account
        /// data, ID cards and the push token.
        /// </summary>
        async Task LoginSuccess()
        {
            var properties = new Dictionary<string, string>
            {
                {"userEmail", Email}
            };

            TrackEvent("Login Success", properties);

            var app = (App)Application.Current;

            // The opt-in prompt appears only on devices with a sensor, for accounts that are not
            // read-only, and while the preference is still null; saving the answer stops the
            // prompt from appearing again.
            if(await DeviceHelper.HasFingerprintSensor() && IsReadOnly == false)
            {
                if((await _preferencesService.IsFingerprintPreferenceEnabled()) == null)
                {
                    // if preference for fingerprint is not set then give them the opt in 
                    var authenticationType = app.IsFaceId ? "Face Id Settings" : "Touch Id Settings";
                    var message = app.IsFaceId ? "Would you like to enable Face Id Login for this application?" : "Would you like to enable Touch Id Login for this application?";
                    var isEnabled = await app.MainPage.DisplayAlert(authenticationType, message, "Yes", "No");
                    await _preferencesService.SaveFingerprintPreference(isEnabled);
                }
            }            

            
            app.CurrentUser = Email;

            // The typed email and password are stored after each success; the biometric flow and
            // RememberMeEmail later read these credentials back.
            await _credentialsStore.InsertCredentials(new UserCredentials(Email, UserPassText));

            AppSelectOptions = await AccountProvider.GetSelectOptions();

            if (AppSelectOptions != null)
            {
                app.AppSelectOptions = AppSelectOptions;
                RoadsideVisible = AppSelectOptions.RoadsideEnabled;
            }

            // Policies are fetched before navigation but are passed to LoadAccount and used for ID
            // cards only afterwards.
            var policies = await LoadPolicies();

            bool needsToResetPassword = false;
            // Read-only sessions skip the expiry lookup, so they never go to the set-password
            // page.
            if(IsReadOnly == false)
            {
                needsToResetPassword = (await AccountProvider.GetPasswordExpired()).IsPasswordExpired;
            }

            if (needsToResetPassword)
            {
                var profile = await AccountProvider.GetProfile();
                // The typed password goes into the profile as the current password for
                // SetPasswordPage.
                profile.PasswordCurrent = UserPassText;

                await _navigation.PushAsync(new SetPasswordPage(profile));
            }
            else
            {
                PreferredEmail preferredEmail = await AccountProvider.GetPreferredEmail();
                // Either the root page is replaced with MainTabbed and the stack is popped to
                // root, or PaperlessSync is pushed modally. In both cases the method carries on
                // below after navigating.
                if (preferredEmail.NavigateToYourPolicies)
                {
                    Application.Current.MainPage = new MainTabbed();
                    await _navigation.PopToRootAsync();
                }
                else
                {
                    await _navigation.PushModalAsync(new PaperlessSync(preferredEmail));
                }
            }

            var feedbackStatus = await AccountProvider.GetFeedbackStatus();
            app.AllowFeedback = feedbackStatus.IsEligible;

            // When options are null, roadside is treated as disabled.
            AccountProvider.LoadAccount(policies, AppSelectOptions?.RoadsideEnabled ?? false);

            // Cards are fetched one eligible policy at a time and null results are skipped. The
            // store is cleared and refilled, so it ends up holding only this login's cards, or
            // none when no policy is eligible.
            var idCards = new List<IdCardData>();
            var policiesToAdd = policies.Where(p => p.IsEligibleToHaveIDCard);

            foreach (var policy in policiesToAdd)
            {
                var card = await AccountProvider.GetIdCardData(policy.Number);
                if (card != null)
                {
                    idCards.Add(card);
                }
            }

            var cardStore = new InsuranceCardStore();
            await cardStore.ClearInsuranceCards();
            await cardStore.InsertInsuranceCards(idCards);
			
            // Push registration is skipped for read-only sessions, as the password-expiry check
            // is.
            if(IsReadOnly == false)
            {
                await SetPushToken();
            }
            
        }

        /// <summary>
        /// Does nothing when the App has no push token. IsAndroid is true only when RuntimePlatform
        /// equals "Android". Errors are handled here, so a failed registration does not reach
        /// OnLoginClicked's catch.
        /// </summary>
        async Task SetPushToken()
        {
            try
            {
                var token = ((App)Application.Current).PushToken;

                if (token != null)
                {
                    var deviceId = await DeviceHelper.GetDeviceId();

                    var info = new PushTokenInfo
                    {
                        DeviceId = deviceId,
                        PushToken = token,
                        UserId = Email,
                        IsBrameren = IsBrameren,
                        IsAndroid = Device.RuntimePlatform == "Android"
                    };

                    await AccountProvider.SetUserPushToken(info);
                }
            }
            catch(Exception e)
            {
                HandlePageError(e);
            }
        }

        async Task<List<PolicyAccountSummary>> LoadPolicies()
        {
            return await AccountProvider.GetPolicyAccountSummary();
        }

        /// <summary>
        /// Each navigation handler follows one pattern: set IsBusy, record the event, push the
        /// page, route any exception to HandlePageError, and clear IsBusy in finally.
        /// </summary>
        async Task OnCreateAccountClicked()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Register User Clicked");                
                await _navigation.PushAsync(new RegistrationFindPolicyPage());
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
        
        async Task OnHelpClicked()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Help Clicked");
                await _navigation.PushAsync(new HelpPage());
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

        async Task OnCallRoadsideClicked()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Call Roadside Clicked on Login Screen");
                // The second button text means confirm; dismissing with "Cancel" places no call.
                bool confirmed = await DisplayAlertAsync("",
                    "You can call for Roadside Assistance or login for digital experience.",
                    "Continue Call", "Cancel");

                if (confirmed)
                {
                    // The number comes from GetDomainPhone for the roadside type and is dialed
                    // only after the user confirms.
                    var domainPhone = GetDomainPhone(PhoneType.RoadsideAssistance);

                    CallPhoneNumber(domainPhone.Phone);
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
        /// Shows the offline cards that LoginSuccess saved at the last login; without any saved
        /// cards it explains that logging in turns them on. TrackEvent runs before the try, outside
        /// its catch.
        /// </summary>
        async Task OnInsuranceCardClicked()
        {
            TrackEvent("Insurance Card Clicked on Login Screen");
            IsBusy = true;
            try
            {
                bool hasStoredInsuranceCards = await _insuranceCardStore.HasStoredInsuranceCards();

                if (hasStoredInsuranceCards)
                {
                    var cards = await _insuranceCardStore.GetInsuranceCards();
                    await _navigation.PushModalAsync(new InsuranceCardPage(cards));
                }
                else
                {
                    await DisplayAlertAsync("Looks like you don't have offline insurance cards turned on", "To turn it on, simply log in. After that, you'll always have access to your card here, until you manually log out of the app.", "Ok");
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
        /// Restores a remembered username only when the save-username preference is true and a
        /// stored username is non-empty, and it clears the password so the user must type it again.
        /// Otherwise the flag is set false. The inner catch reports the error and the outer finally
        /// clears IsBusy.
        /// </summary>
        async Task RememberMeEmail()
        {
            IsBusy = true;
            try
            {
                try
                {
                    var isRememberMeSet = await _preferencesService.IsSaveUsernamePreferenceEnabled();
                    var credential = await _credentialsStore.GetCredentials();
                    if (!string.IsNullOrEmpty(credential?.Username) && (isRememberMeSet ?? false))
                    {
                        ShouldRememberMe = true;
                        Email = credential.Username;
                        UserPassText = string.Empty;
                    }
                    else
                        ShouldRememberMe = false;
                }
                catch (Exception e)
                {
                    await HandlePageError(AppMessages.Error_General, e);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fire-and-forget: the setter returns at once while the save runs on the thread pool.
        /// </summary>
        void RememberMeClicked()
        {
            Task.Run(async () => await RememberMeToggled());
        }
        
        /// <summary>
        /// Saves ShouldRememberMe as read when the task runs, which is the latest value rather than
        /// the one that started the task.
        /// </summary>
        public async Task RememberMeToggled()
        {
            IsBusy = true;
            try
            {
                await _preferencesService.SaveUsernamePreference(ShouldRememberMe);
            }
            catch (Exception e)
            {
                await HandlePageError(AppMessages.Error_General, e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Stores the chosen API, then replaces App.AccountProvider with a new
        /// CachingAccountProvider built from the company flag and the App's current mode and API.
        /// </summary>
        public void UpdateEnvironmentApi(EnvironmentApi api)
        {
            EnvironmentApi = api;
            var app = (App) Application.Current;
            var isBrameren = DependencyService.Get<ICompanyService>().IsBrameren();
            app.AccountProvider = new CachingAccountProvider(app.Log, isBrameren, app.EnvironmentMode, app.EnvironmentApi);
        }
    }
}
