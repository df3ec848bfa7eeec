using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetPasswordPage : ContentPage
    {
        SetPasswordViewModel viewModel;

        public SetPasswordPage(UserProfile userProfile)
        {
            InitializeComponent();
            viewModel = new SetPasswordViewModel(Navigation, userProfile);
            BindingContext = viewModel;

            Password.Unfocused += (object sender, FocusEventArgs args) =>
            {
                //If the user has already entered something into Confirm,
                //immediately validate if they come back and change Password
                if (String.IsNullOrEmpty(ConfirmPassword.Text)) return;

                ConfirmValidationBehaviors.Validate(ConfirmPassword);
            };
        }
    }
}
