/*
 * Shows and edits a user profile through a ProfileViewModel, which the constructor creates, binds
 * and fills, and reloads it whenever a "RefreshProfile" string message arrives. Name edits and the
 * Touch ID switch are passed on to the view model.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        readonly ProfileViewModel _profileViewModel;

        public ProfilePage(UserProfile userProfile)
        {
            InitializeComponent();
            _profileViewModel = new ProfileViewModel(Navigation, userProfile);
            BindingContext = _profileViewModel;
            _profileViewModel.PopulateFields();
            // The phone popup asks for a refresh when it finishes or is cancelled.
            MessagingCenter.Subscribe<string>(this, "RefreshProfile", async sender => await _profileViewModel.RepopulatePageWithUpdatedProfile());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Set after the constructor's PopulateFields has run, so Name_TextChanged below
            // enables Submit for name changes from then on.
            _profileViewModel.HasLoaded = true;
        }

        void Name_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_profileViewModel.HasLoaded)
                _profileViewModel.SubmitButtonEnabled = true;
        }

        void TouchId_Toggled(object sender, ToggledEventArgs e)
        {
            _profileViewModel.TouchIdToggled();
        }
    }
}
