/*
 * Runs a phone verification flow in a popup that slides in and out from the bottom, bound to a
 * view model built from the user profile, verification type and action. The handlers turn taps,
 * text edits and keyboard completion into view-model state changes or command runs, so the view
 * model holds the flow's state. When the popup closes, a caller-supplied callback runs if the view
 * model reports success.
 */
using System;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PhoneVerificationPopup : PopupPage
    {
        /// <summary>
        /// Set once in the constructor and also used as the BindingContext, so handler changes
        /// reach the bound controls.
        /// </summary>
        private readonly PhoneVerificationViewModel _phoneVerificationViewModel;

        private Action _onSuccess;

        public Action OnSuccess
        {
            get => _onSuccess;
            set
            {
                // Assigning the same delegate again raises no PropertyChanged.
                if (Equals(_onSuccess, value)) {
                    return;
                }

                _onSuccess = value;
                OnPropertyChanged();
            }
        }

        public PhoneVerificationPopup (UserProfile userProfile, PhoneVerificationType type, PhoneVerificationAction action)

        {
            InitializeComponent();
            _phoneVerificationViewModel = new PhoneVerificationViewModel(Navigation, userProfile, type, action);
            Animation = new MoveAnimation(MoveAnimationOptions.Bottom, MoveAnimationOptions.Bottom);
            BindingContext = _phoneVerificationViewModel;
        }

        /// <summary>
        /// Both tap handlers keep ShowChecked and ShowUnchecked opposite and enable submit only
        /// while checked.
        /// </summary>
        private void Checked_OnTapped (object sender, EventArgs e)
        {
            _phoneVerificationViewModel.ShowChecked = true;
            _phoneVerificationViewModel.ShowUnchecked = false;
            _phoneVerificationViewModel.SubmitButtonEnabled = true;
        }

        private void Unchecked_OnTapped (object sender, EventArgs e)
        {
            _phoneVerificationViewModel.ShowChecked = false;
            _phoneVerificationViewModel.ShowUnchecked = true;
            _phoneVerificationViewModel.SubmitButtonEnabled = false;
        }

        private void Verification_TextChanged (object sender, TextChangedEventArgs e)
        {
            // Outside step two, typing changes nothing; in step two it re-enables the button and
            // clears the earlier error.
            if (_phoneVerificationViewModel.StepType == PhoneVerificationStepType.StepTwo) {
                _phoneVerificationViewModel.StepTwoButtonEnabled = true;
                _phoneVerificationViewModel.ShowErrorResult = false;
            }
        }

        /// <summary>
        /// Cancel goes back to step one without closing, unlike Decline below.
        /// </summary>
        private void OnCancelButtonClicked (object sender, EventArgs e)
        {
            _phoneVerificationViewModel.SwitchToStepOne();
        }

        private void OnDeclineButtonClicked (object sender, EventArgs e)
        {
            PopupNavigation.Instance.PopAsync();
        }

        protected override void OnDisappearing ()
        {
            // Runs on every close, including Decline, but calls back only after success and only
            // if a callback is set.
            if (_phoneVerificationViewModel.Success && OnSuccess != null) {
                OnSuccess();
            }
        }

        private void MobileNumber_Completed (object sender, EventArgs e)
        {
            // An invalid number makes completion do nothing.
            if (_phoneVerificationViewModel.IsPhoneNumberValid) {
                _phoneVerificationViewModel.StepZeroSubmitCommand.Execute(null);
            }
        }

        private void Verification_Completed (object sender, EventArgs e)
        {
            // Mirrors the button state, so the keyboard cannot submit while the button is
            // disabled.
            if (_phoneVerificationViewModel.StepTwoButtonEnabled) {
                _phoneVerificationViewModel.StepTwoCommand.Execute(null);
            }
        }
    }
}
