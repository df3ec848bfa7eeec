/*
 * Code-behind for a login page that binds its view to a LoginPageViewModel and forwards user
 * events to it. The constructor subscribes to a "ShowBiometricChallenge" message, and the first
 * appearance sends it only after the app select options have loaded. Appearing switches the
 * Android soft keyboard to pan mode, and disappearing removes the subscription and restores resize
 * mode. A marker typed into the username reveals a hidden entry that toggles the app's DevMode.
 */
using System;
using TorleLin.Triggers;
using TorleLin.Data.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Application = Xamarin.Forms.Application;

namespace TorleLin.Views
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Created once per page and also used as the BindingContext, so bindings and handlers
        /// share its state.
        /// </summary>
        private readonly LoginPageViewModel _loginPageViewModel;

        public LoginPage(string emailAddress = null)
        {
            InitializeComponent();

            devModeStackLayout.IsVisible = false;
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);

            _loginPageViewModel = new LoginPageViewModel(Navigation);
            BindingContext = _loginPageViewModel;

            // Must be registered before OnAppearing sends this message, otherwise the challenge
            // would never run.
            MessagingCenter.Subscribe<string>("LoginPage", "ShowBiometricChallenge", async (sender) =>
            {
                await _loginPageViewModel.AttemptBiometricChallenge();
            });
            
            _loginPageViewModel.PopulateFields(emailAddress);
        }

        private void EmailTextChanged(object sender, TextChangedEventArgs e)
        {
            //Dev Mode modified from username entry.

            if (entry_userName.Text.Contains("@@@zzz@@@"))
            {
                devModeStackLayout.IsVisible = true;                
                // Setting Text raises TextChanged again, but that pass finds no marker and stops.
                entry_userName.Text = entry_userName.Text.Replace("@@@zzz@@@", string.Empty);
            }
        }

        private void DevPasswordTextChanged(object sender, TextChangedEventArgs e)
        {
            if (devPassword.Text.Contains("867-5309"))
            {
                App application = (App)Application.Current;
                // This is a toggle, so entering the code a second time turns DevMode back off.
                application.DevMode = !application.DevMode;              

                // Clearing the text raises TextChanged again with an empty value, which does not
                // match.
                devPassword.Text = String.Empty;
                devPassword.Unfocus();
                devModeStackLayout.IsVisible = false;

                Title = "Login (Debug)";
            }
        }

        private void Password_Completed(object sender, EventArgs e)
        {
            // Pressing Enter in the password field logs in only when the command exists and a
            // password was typed.
            if (_loginPageViewModel.LoginClicked != null && !string.IsNullOrEmpty(entry_password.Text))
            {
                _loginPageViewModel.LoginClicked.Execute(null);
            }
        }

        private async void LoginPage_OnAppearing(object sender, EventArgs e)
        {
            Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
            // IsLoaded keeps option loading and the biometric prompt to the first appearance.
            if (_loginPageViewModel.IsLoaded)
                return;
            _loginPageViewModel.IsLoaded = true;
            await _loginPageViewModel.LoadAppSelectOptions();
            MessagingCenter.Send<string>("LoginPage", "ShowBiometricChallenge");
        }

        private void LoginPage_OnDisappearing(object sender, EventArgs e)
        {
            OnDisappearing();
            MessagingCenter.Unsubscribe<string>("LoginPage", "ShowBiometricChallenge");
            Application.Current.On<Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        private void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker index selects a name from Apis, and Enum.Parse turns that name into an
            // EnvironmentApi value.
            _loginPageViewModel.UpdateEnvironmentApi((EnvironmentApi)Enum.Parse(typeof(EnvironmentApi), _loginPageViewModel.Apis[pckApi.SelectedIndex]));
        }
    }
}
