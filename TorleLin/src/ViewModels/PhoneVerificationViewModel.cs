/*
 * Runs a popup flow that adds, changes, verifies or removes a mobile or home phone number on a
 * user profile. The constructor picks the first step from the action, and SwitchToStep turns on
 * one step panel and records StepType, which MoveToNextStep uses to advance. For a mobile number,
 * step zero writes the number into the shared profile, step one sends a code, step two submits a
 * six-digit code and step three refreshes the profile page and closes the popups. A home add or
 * change saves at step zero and jumps to step three. Every async handler sets IsBusy and clears it
 * in finally.
 */
namespace TorleLin.ViewModels
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    using TorleLin.Contracts.MyAccount;
    using TorleLin.UI;
    using TorleLin.Models;
    using TorleLin.Views;

    using Rg.Plugins.Popup.Extensions;
    using Rg.Plugins.Popup.Services;

    using Xamarin.Forms;

    //// ReSharper disable once ClassNeverInstantiated.Global
    //// ReSharper disable once UnusedAutoPropertyAccessor.Global
    public class PhoneVerificationViewModel : BaseViewModel
    {
        /// <summary>
        /// Current step. MoveToNextStep branches on it, and SwitchToStep sets it together with the
        /// five visibility flags.
        /// </summary>
        private PhoneVerificationStepType _stepType;

        private PhoneVerificationType _phoneType;

        private PhoneVerificationAction _action;

        /// <summary>
        /// The profile passed to the constructor. Step zero, step two and the remove step write the
        /// number, the code or a blanked field into it before handing it to AccountProvider.
        /// </summary>
        private readonly UserProfile _userProfile;

        /// <summary>
        /// Like each settable property below, the setter returns early when the value equals the
        /// current one, so bindings get PropertyChanged only on a real change; strings are compared
        /// ordinally.
        /// </summary>
        public PhoneVerificationStepType StepType
        {
            get => this._stepType;

            set
            {
                if (this._stepType == value) return;

                this._stepType = value;

                this.OnPropertyChanged(nameof(this.StepType));
            }
        }

        public PhoneVerificationType PhoneType
        {
            get => this._phoneType;

            set
            {
                if (this._phoneType == value) return;

                this._phoneType = value;

                this.OnPropertyChanged(nameof(this.PhoneType));
            }
        }

        public PhoneVerificationAction Action
        {
            get => this._action;

            set
            {
                if (this._action == value) return;

                this._action = value;

                this.OnPropertyChanged(nameof(this.Action));
            }
        }

        private string _phoneNumber;
        public string PhoneNumber
        {
            get => this._phoneNumber;

            set
            {
                if (string.Equals(this._phoneNumber, value, StringComparison.Ordinal)) return;

                this._phoneNumber = value;

                this.OnPropertyChanged(nameof(this.PhoneNumber));
            }
        }

        /// <summary>
        /// This class only reads this flag, in ValidatePhoneFields, which rejects the number unless
        /// it is true and PhoneNumber is non-empty.
        /// </summary>
        private bool _isPhoneNumberValid;

        public bool IsPhoneNumberValid
        {
            get => this._isPhoneNumberValid;

            set
            {
                if (this._isPhoneNumberValid == value) return;

                this._isPhoneNumberValid = value;

                this.OnPropertyChanged(nameof(this.IsPhoneNumberValid));
            }
        }

        /// <summary>
        /// Each command is created once in the constructor and wraps one of the async handlers
        /// below.
        /// </summary>
        public Command CancelCommand { get; }
        public Command StepZeroSubmitCommand { get; }
        public Command StepOneSubmitCommand { get; }
        public Command TermsCommand { get; }
        public Command StepTwoCommand { get; }
        public Command ResendVerificationCommand { get; }
        public Command StepThreeFinishCommand { get; }
        public Command StepRemoveCommand { get; }

        /// <summary>
        /// Set false in the constructor and again by SwitchToStepOne.
        /// </summary>
        private bool _submitButtonEnabled;

        //// ReSharper disable once UnusedMember.Global
        public bool SubmitButtonEnabled
        {
            get => this._submitButtonEnabled;

            set
            {
                if (this._submitButtonEnabled == value) return;

                this._submitButtonEnabled = value;

                this.OnPropertyChanged(nameof(this.SubmitButtonEnabled));
            }
        }

        private bool _stepTwoButtonEnabled;
        
        public bool StepTwoButtonEnabled
        {
            get => this._stepTwoButtonEnabled;

            set
            {
                if (this._stepTwoButtonEnabled == value) return;

                this._stepTwoButtonEnabled = value;

                this.OnPropertyChanged(nameof(this.StepTwoButtonEnabled));
            }
        }

        private bool _showChecked;

        //// ReSharper disable once UnusedMember.Global
        public bool ShowChecked
        {
            get => this._showChecked;

            set
            {
                if (this._showChecked == value) return;

                this._showChecked = value;

                this.OnPropertyChanged(nameof(this.ShowChecked));
            }
        }

        private bool _showUnchecked;

        //// ReSharper disable once UnusedMember.Global
        public bool ShowUnchecked
        {
            get => this._showUnchecked;

            set
            {
                if (this._showUnchecked == value) return;

                this._showUnchecked = value;

                this.OnPropertyChanged(nameof(this.ShowUnchecked));
            }
        }

        /// <summary>
        /// SwitchToStep assigns all five Step*Visible flags at once, so at most one of them is true
        /// after any step change.
        /// </summary>
        private bool _stepZeroVisible;

        public bool StepZeroVisible
        {
            get => this._stepZeroVisible;

            set
            {
                if (this._stepZeroVisible == value) return;

                this._stepZeroVisible = value;

                this.OnPropertyChanged(nameof(this.StepZeroVisible));
            }
        }

        private bool _stepOneVisible;

        public bool StepOneVisible
        {
            get => this._stepOneVisible;

            set
            {
                if (this._stepOneVisible == value) return;

                this._stepOneVisible = value;

                this.OnPropertyChanged(nameof(this.StepOneVisible));
            }
        }

        private bool _stepTwoVisible;

        public bool StepTwoVisible
        {
            get => this._stepTwoVisible;

            set
            {
                if (this._stepTwoVisible == value) return;

                this._stepTwoVisible = value;

                this.OnPropertyChanged(nameof(this.StepTwoVisible));
            }
        }

        private bool _stepThreeVisible;

        public bool StepThreeVisible
        {
            get => this._stepThreeVisible;

            set
            {
                if (this._stepThreeVisible == value) return;

                this._stepThreeVisible = value;

                this.OnPropertyChanged(nameof(this.StepThreeVisible));
            }
        }

        private bool _stepRemoveVisible;

        public bool StepRemoveVisible
        {
            get => this._stepRemoveVisible;

            set
            {
                if (this._stepRemoveVisible == value) return;

                this._stepRemoveVisible = value;

                this.OnPropertyChanged(nameof(this.StepRemoveVisible));
            }
        }

        /// <summary>
        /// Built in the constructor from the action and type names, e.g. Change and Home give
        /// "Change Home Number".
        /// </summary>
        private string _stepZeroHeaderText;

        public string StepZeroHeaderText
        {
            get => this._stepZeroHeaderText;

            set
            {
                if (string.Equals(this._stepZeroHeaderText, value, StringComparison.Ordinal)) return;

                this._stepZeroHeaderText = value;

                this.OnPropertyChanged(nameof(this.StepZeroHeaderText));
            }
        }

        /// <summary>
        /// "Add" or "Update" for those two actions; Verify and Remove leave it unset.
        /// </summary>
        private string _stepZeroChangeButtonText;

        public string StepZeroChangeButtonText
        {
            get => this._stepZeroChangeButtonText;

            set
            {
                if (string.Equals(this._stepZeroChangeButtonText, value, StringComparison.Ordinal)) return;

                this._stepZeroChangeButtonText = value;

                this.OnPropertyChanged(nameof(this.StepZeroChangeButtonText));
            }
        }

        /// <summary>
        /// Cleared whenever step one, step two or the expired state is entered, and checked by
        /// ValidateVerificationCode before it is copied to the profile.
        /// </summary>
        private string _verificationCode;

        public string VerificationCode
        {
            get => this._verificationCode;

            set
            {
                if (string.Equals(this._verificationCode, value, StringComparison.Ordinal)) return;

                this._verificationCode = value;

                this.OnPropertyChanged(nameof(this.VerificationCode));
            }
        }

        /// <summary>
        /// Set only for a mobile number; for home it stays null.
        /// </summary>
        private string _stepTwoText;

        public string StepTwoText
        {
            get => this._stepTwoText;

            set
            {
                if (string.Equals(this._stepTwoText, value, StringComparison.Ordinal)) return;

                this._stepTwoText = value;

                this.OnPropertyChanged(nameof(this.StepTwoText));
            }
        }

        /// <summary>
        /// SwitchToStepTwo shows Continue and hides Resend; the expired branch of MoveToNextStep
        /// does the opposite.
        /// </summary>
        private bool _stepTwoContinueCommandVisible;

        public bool StepTwoContinueCommandVisible
        {
            get => this._stepTwoContinueCommandVisible;

            set
            {
                if (this._stepTwoContinueCommandVisible == value) return;

                this._stepTwoContinueCommandVisible = value;

                this.OnPropertyChanged(nameof(this.StepTwoContinueCommandVisible));
            }
        }

        private bool _stepTwoResendCommandVisible;

        public bool StepTwoResendCommandVisible
        {
            get => this._stepTwoResendCommandVisible;

            set
            {
                if (this._stepTwoResendCommandVisible == value) return;

                this._stepTwoResendCommandVisible = value;

                this.OnPropertyChanged(nameof(this.StepTwoResendCommandVisible));
            }
        }

        /// <summary>
        /// Assigned once in the constructor and not changed afterwards in this class.
        /// </summary>
        private string _verificationErrorText;

        public string VerificationErrorText
        {
            get => this._verificationErrorText;

            set
            {
                if (string.Equals(this._verificationErrorText, value, StringComparison.Ordinal)) return;

                this._verificationErrorText = value;

                this.OnPropertyChanged(nameof(this.VerificationErrorText));
            }
        }

        private bool _showVerificationInput;

        //// ReSharper disable once UnusedMember.Global
        public bool ShowVerificationInput
        {
            get => this._showVerificationInput;

            set
            {
                if (this._showVerificationInput == value) return;

                this._showVerificationInput = value;

                this.OnPropertyChanged(nameof(this.ShowVerificationInput));
            }
        }

        /// <summary>
        /// Cleared at the start of each code submission and set when the code fails the format
        /// check or the server answers Error.
        /// </summary>
        private bool _showErrorResult;

        //// ReSharper disable once UnusedMember.Global
        public bool ShowErrorResult
        {
            get => this._showErrorResult;

            set
            {
                if (this._showErrorResult == value) return;

                this._showErrorResult = value;

                this.OnPropertyChanged(nameof(this.ShowErrorResult));
            }
        }

        private bool _changeCommandVisible;

        //// ReSharper disable once UnusedMember.Global
        public bool ChangeCommandVisible
        {
            get => this._changeCommandVisible;

            set
            {
                if (this._changeCommandVisible == value) return;

                this._changeCommandVisible = value;

                this.OnPropertyChanged(nameof(this.ChangeCommandVisible));
            }
        }

        /// <summary>
        /// e.g. type Mobile gives "New mobile number".
        /// </summary>
        private string _phoneNumberLabel;
        public string PhoneNumberLabel
        {
            get => this._phoneNumberLabel;

            set
            {
                if (string.Equals(this._phoneNumberLabel, value, StringComparison.Ordinal)) return;

                this._phoneNumberLabel = value;

                this.OnPropertyChanged(nameof(this.PhoneNumberLabel));
            }
        }

        /// <summary>
        /// Starts true and is turned off only for the Verify action, where the number comes from
        /// the profile.
        /// </summary>
        private bool _phoneNumberEnabled;
        public bool PhoneNumberEnabled
        {
            get => this._phoneNumberEnabled;

            set
            {
                if (this._phoneNumberEnabled == value) return;

                this._phoneNumberEnabled = value;

                this.OnPropertyChanged(nameof(this.PhoneNumberEnabled));
            }
        }

        private string _stepThreeText;
        public string StepThreeText
        {
            get => this._stepThreeText;

            set
            {
                if (string.Equals(this._stepThreeText, value, StringComparison.Ordinal)) return;

                this._stepThreeText = value;

                this.OnPropertyChanged(nameof(this.StepThreeText));
            }
        }

        /// <summary>
        /// Set only for a mobile number.
        /// </summary>
        private string _stepRemoveText;
        public string StepRemoveText
        {
            get => this._stepRemoveText;

            set
            {
                if (string.Equals(this._stepRemoveText, value, StringComparison.Ordinal)) return;

                this._stepRemoveText = value;

                this.OnPropertyChanged(nameof(this.StepRemoveText));
            }
        }

        /// <summary>
        /// Set true only on the finish step and after a successful removal, just before all popups
        /// are closed.
        /// </summary>
        private bool _success;

        //// ReSharper disable once UnusedMember.Global
        public bool Success
        {
            get => this._success;

            set
            {
                if (this._success == value) return;

                this._success = value;

                this.OnPropertyChanged(nameof(this.Success));
            }
        }

        /// <summary>
        /// Set false in the constructor and not changed elsewhere in this class.
        /// </summary>
        private bool _closeWhenBackIsClicked;

        //// ReSharper disable once UnusedMember.Global
        public bool CloseWhenBackIsClicked
        {
            get => this._closeWhenBackIsClicked;

            set
            {
                if (this._closeWhenBackIsClicked == value) return;

                this._closeWhenBackIsClicked = value;

                this.OnPropertyChanged(nameof(this.CloseWhenBackIsClicked));
            }
        }
        
        /// <summary>
        /// A new two-span string is built on every read; only the second span takes the HexColor
        /// foreground.
        /// </summary>
        public FormattedString TermsConditionsLinkText => new FormattedString
        {
            Spans =
            {
                new Span
                {
                    Text = "I have read and agree to the "
                },
                new Span
                {
                    Text = "Mobile Terms & Conditions.",
                    ForegroundColor = Color.FromHex(HexColor)
                }
            }
        };

        /// <summary>
        /// Initializes labels and texts, chooses the starting step from the action and then builds
        /// the commands. A value of type or action outside the handled cases throws before any
        /// command exists.
        /// </summary>
        public PhoneVerificationViewModel(INavigation navigation, UserProfile userProfile, PhoneVerificationType type, PhoneVerificationAction action)
            : base(navigation)
        {
            this.IsBusy = false;
            this._userProfile = userProfile;

            this.PhoneType = type;
            this.Action = action;

            this.CloseWhenBackIsClicked = false;
            // e.g. Mobile becomes "New mobile number".
            this.PhoneNumberLabel = $"New {type.ToString().ToLower()} number";
            this.PhoneNumberEnabled = true;
            this.StepZeroHeaderText = $"{this.Action} {this.PhoneType} Number";

            switch (action)
            {
                case PhoneVerificationAction.Verify:
                    // Verify skips number entry: it starts at step one with the number loaded from
                    // the profile, and the field is disabled so that number cannot be edited.
                    this.SwitchToStep(PhoneVerificationStepType.StepOne);
                    this.StepZeroVisible = false;
                    this.StepOneVisible = true;
                    this.PhoneNumberEnabled = false;
                    this.PhoneNumber = GetNumberFromProfile(userProfile, type);
                    this.StepType = PhoneVerificationStepType.StepOne;
                    break;
                case PhoneVerificationAction.Add:
                    this.StepZeroChangeButtonText = "Add";
                    this.SwitchToStep(PhoneVerificationStepType.StepZero);
                    break;
                case PhoneVerificationAction.Change:
                    this.StepZeroChangeButtonText = "Update";
                    this.SwitchToStep(PhoneVerificationStepType.StepZero);
                    break;
                case PhoneVerificationAction.Remove:
                    // Remove goes straight to the confirmation step and shows the number currently
                    // on the profile.
                    this.SwitchToStep(PhoneVerificationStepType.StepRemove);
                    this.PhoneNumber = GetNumberFromProfile(userProfile, type);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(action), action, null);
            }

            // Home gets only StepThreeText, so StepTwoText and StepRemoveText stay null for a home
            // number.
            switch (type)
            {
                case PhoneVerificationType.Mobile:
                    this.StepRemoveText = "This will turn off any text notifications you currently have on.";
                    this.StepTwoText = "A confirmation code has been sent to your mobile number. Please enter the code below.";
                    this.StepThreeText = "Your phone number is now verified.";
                    break;
                case PhoneVerificationType.Home:
                    this.StepThreeText = "Your phone number is now saved.";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            this.ShowChecked = false;
            this.ShowUnchecked = true;
            this.SubmitButtonEnabled = false;
            this.VerificationErrorText = "Invalid or expired code";
            this.StepTwoButtonEnabled = true;
            this.StepTwoButtonEnabled = false;
            
            // Each lambda is async void because Command takes an Action. Every handler except
            // CancelCommandClicked catches its own exceptions, since nothing awaits these lambdas.
            this.StepZeroSubmitCommand = new Command(async () => await this.StepZeroSubmitCommandClicked());
            this.StepOneSubmitCommand = new Command(async () => await this.StepOneSubmitCommandClicked());
            this.CancelCommand = new Command(async () => await this.CancelCommandClicked());
            this.TermsCommand = new Command(async () => await this.TermsCommandClicked());
            this.StepTwoCommand = new Command(async () => await this.StepTwoCommandClicked());
            this.ResendVerificationCommand = new Command(async () => await this.SendVerificationCommandClicked());
            this.StepThreeFinishCommand = new Command(async () => await this.StepThreeFinishCommandClicked());
            this.StepRemoveCommand = new Command(async () => await this.StepRemoveCommandClicked());
        }

        /// <summary>
        /// Reads the field that matches the type and throws for any other value.
        /// RestoreNumberOnProfile is the write side, but it treats every non-mobile type as home.
        /// </summary>
        private static string GetNumberFromProfile(UserProfile userProfile, PhoneVerificationType phoneType)
        {
            switch (phoneType)
            {
                case PhoneVerificationType.Mobile:
                    return userProfile.MobilePhone;
                case PhoneVerificationType.Home:
                    return userProfile.HomePhone;
                default:
                    throw new ArgumentOutOfRangeException(nameof(phoneType), phoneType, null);
            }
        }

        /// <summary>
        /// Puts back the number saved before a removal attempt.
        /// </summary>
        private void RestoreNumberOnProfile(string number)
        {
            if (this.PhoneType == PhoneVerificationType.Mobile) this._userProfile.MobilePhone = number;
            else this._userProfile.HomePhone = number;
        }

        /// <summary>
        /// Validates the entered number and then branches on type: mobile moves on to code sending,
        /// while home saves immediately and finishes. A failed validation shows an alert and
        /// returns, and finally still clears IsBusy.
        /// </summary>
        private async Task StepZeroSubmitCommandClicked()
        {
            this.IsBusy = true;

            try
            {
                this.TrackEvent($"Update {this.PhoneType.ToString()} Phone Save Clicked");

                if (!await this.ValidatePhoneFields()) return;

                if (!string.IsNullOrEmpty(this.PhoneNumber))
                {
                    switch (this.PhoneType)
                    {
                        // Mobile makes no server call here. The number goes into both
                        // MobileNumberVerify and MobilePhone on the shared profile, which the step
                        // one send then uses.
                        case PhoneVerificationType.Mobile:

                            this._userProfile.MobileNumberVerify = this.PhoneNumber;
                            this._userProfile.MobilePhone = this.PhoneNumber;

                            this.SwitchToStepOne();
                            break;
                        case PhoneVerificationType.Home:
                            // Home sends a new profile carrying only Name, the new HomePhone and
                            // the current MobilePhone, leaving every other field at its default.
                            // The shared profile's HomePhone is not updated here.
                            var profile = new UserProfile
                                               {
                                                   Name = this._userProfile.Name,
                                                   HomePhone = this.PhoneNumber,
                                                   MobilePhone = this._userProfile.MobilePhone
                                               };

                            var result = await this.AccountProvider.UpdateProfile(profile);

                            // A null result is reported as a page error and the flow stays on step
                            // zero.
                            if (result == null)
                            {
                                this.HandlePageError((Exception)null);
                                return;
                            }

                            switch (result.Status)
                            {
                                case SubmitResultStatus.InvalidSubmission:
                                    await this.HandlePageError();
                                    break;
                                case SubmitResultStatus.Error:
                                    // Error shows the server's message in an alert and stays on
                                    // step zero; InvalidSubmission goes to the generic page error.
                                    await this.DisplayAlertAsync("Error", result.Message, "Ok");
                                    break;
                                case SubmitResultStatus.Success:
                                    this.SwitchToStepThree();
                                    break;
                            }

                            break;
                        default:
                            // Thrown inside the try, so it is caught below and passed to
                            // HandlePageError.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Asks the server to send a code for the profile's mobile number. MoveToNextStep then goes
        /// to step two, because StepType is StepOne at this point. An exception leaves the step
        /// unchanged.
        /// </summary>
        private async Task StepOneSubmitCommandClicked()
        {
            this.IsBusy = true;

            try
            {
                await this.AccountProvider.SendVerificationForMobileNumber(this._userProfile);

                this.MoveToNextStep();
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Checks the code locally, stores it on the profile and submits it. For example, "12345"
        /// fails the length check and "12a456" fails the digit check; both show the error and
        /// return without a server call. "123456" is copied to MobileNumberConfirmationCode and
        /// sent.
        /// </summary>
        private async Task StepTwoCommandClicked()
        {
            this.IsBusy = true;
            this.ShowErrorResult = false;

            try
            {
                this.TrackEvent($"Update {this.PhoneType.ToString()} Phone Verify Code Clicked");

                if (this.ValidateVerificationCode())
                {
                    this._userProfile.MobileNumberConfirmationCode = this.VerificationCode;
                }
                else
                {
                    this.ShowErrorResult = true;
                    return;
                }

                var result = await this.AccountProvider.SubmitVerificationForMobileNumber(this._userProfile);

                if (result == null)
                {
                    this.HandlePageError((Exception)null);
                    return;
                }

                switch (result.Status)
                {
                    case SubmitResultStatus.InvalidSubmission:
                        await this.HandlePageError();
                        break;
                    case SubmitResultStatus.Error:
                        // A rejected code keeps the user on step two with the error shown so they
                        // can try again.
                        this.ShowErrorResult = true;
                        break;
                    case SubmitResultStatus.Success:
                        // StepType is StepTwo here, so this moves to step three.
                        this.MoveToNextStep();
                        break;
                }
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Tells the profile page to refresh, marks success and closes every open popup, not just
        /// this one.
        /// </summary>
        private async Task StepThreeFinishCommandClicked()
        {
            this.IsBusy = true;

            try
            {
                this.TrackEvent($"Update {this.PhoneType.ToString()} Phone Finish Clicked");

                // The sender argument is the string "ProfilePage", so a subscriber must use string
                // as the sender type and "RefreshProfile" as the message.
                MessagingCenter.Send("ProfilePage", "RefreshProfile");

                this.Success = true;

                await PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Removes the stored number. Mobile has its own remove call. Home is removed by blanking
        /// the field and sending the whole shared profile. The local field is cleared before the
        /// call and put back if the server does not answer with Success.
        /// </summary>
        private async Task StepRemoveCommandClicked()
        {
            this.IsBusy = true;

            try
            {
                this.TrackEvent($"Remove {this.PhoneType.ToString()} Phone Finish Clicked");

                // Captured before blanking so the field can be restored when the server does not
                // confirm.
                var previousNumber = GetNumberFromProfile(this._userProfile, this.PhoneType);

                SubmitResult result;

                switch (this.PhoneType)
                {
                    case PhoneVerificationType.Mobile:
                        this._userProfile.MobilePhone = string.Empty;

                        // The mobile removal call takes no profile; only the local copy is
                        // blanked.
                        result = await this.AccountProvider.RemoveMobileNumber();

                        break;
                    case PhoneVerificationType.Home:
                        this._userProfile.HomePhone = string.Empty;

                        // Home sends the whole shared profile with HomePhone blank.
                        result = await this.AccountProvider.UpdateProfile(this._userProfile);

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (result == null)
                {
                    this.HandlePageError((Exception)null);
                }
                else
                {
                    switch (result.Status)
                    {
                        case SubmitResultStatus.Success:
                            break;
                        case SubmitResultStatus.InvalidSubmission:
                            await this.HandlePageError();
                            break;
                        case SubmitResultStatus.Error:
                            await this.DisplayAlertAsync("Error", result.Message, "Ok");
                            break;
                    }
                }

                // A null result also lands here: result?.Status is null, which is not Success, so
                // the number is restored after the error is shown.
                if (result?.Status != SubmitResultStatus.Success)
                {
                    this.RestoreNumberOnProfile(previousNumber);
                    return;
                }

                // The refresh, the Success flag and the close run only after a Success result.
                MessagingCenter.Send("ProfilePage", "RefreshProfile");

                this.Success = true;

                await PopupNavigation.Instance.PopAllAsync();
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Bound to ResendVerificationCommand. It sends a new code and goes directly to step two,
        /// which brings Continue back, hides Resend and clears the typed code.
        /// </summary>
        private async Task SendVerificationCommandClicked()
        {
            this.IsBusy = true;

            try
            {
                await this.AccountProvider.SendVerificationForMobileNumber(this._userProfile);

                this.SwitchToStepTwo();
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Accepts exactly six characters, each an ASCII digit 0 to 9. The explicit character class
        /// rejects other Unicode digits that \d would match.
        /// </summary>
        private bool ValidateVerificationCode()
        {
            if (string.IsNullOrEmpty(this.VerificationCode)) return false;
            if (this.VerificationCode.Length != 6) return false;
            if (!System.Text.RegularExpressions.Regex.IsMatch(this.VerificationCode, @"^[0-9]+$")) return false;

            return true;
        }

        /// <summary>
        /// Pushes the terms page as a popup on top of this one, using the Rg popup extension on the
        /// injected navigation.
        /// </summary>
        private async Task TermsCommandClicked()
        {
            this.IsBusy = true;

            try
            {
                await this._navigation.PushPopupAsync(new MobileTermsConditionsPage());
            }
            catch (Exception exception)
            {
                await this.HandlePageError(ex: exception);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true without awaiting anything when the number is present and flagged valid.
        /// Otherwise it shows an alert and returns false.
        /// </summary>
        private async Task<bool> ValidatePhoneFields()
        {
            if (!string.IsNullOrEmpty(this.PhoneNumber) && this.IsPhoneNumberValid)
            {
                return true;
            }

            await this.DisplayAlertAsync("Error", "Mobile phone number must be in standard format", "Ok");

            return false;
        }
        
        /// <summary>
        /// Asks the profile page to refresh and closes only the top popup, unlike the finish steps,
        /// which close all of them. There is no IsBusy change or catch here.
        /// </summary>
        private async Task CancelCommandClicked()
        {
            MessagingCenter.Send("ProfilePage", "RefreshProfile");
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// StepOne goes to StepTwo, and StepTwo goes to StepThree. StepTwoExpired keeps its step
        /// and panel, swaps Continue for Resend, hides the input and clears the code. Any other
        /// step does nothing. StepType reaches StepTwoExpired only through its public setter,
        /// because no method here switches to it.
        /// </summary>
        public void MoveToNextStep()
        {
            switch (this.StepType)
            {
                case PhoneVerificationStepType.StepOne:
                    this.SwitchToStepTwo();
                    return;
                case PhoneVerificationStepType.StepTwo:
                    this.SwitchToStepThree();
                    return;
                case PhoneVerificationStepType.StepTwoExpired:
                    this.StepTwoContinueCommandVisible = false;
                    this.StepTwoResendCommandVisible = true;
                    this.ShowVerificationInput = false;
                    this.ChangeCommandVisible = false;
                    this.ShowErrorResult = false;
                    this.VerificationCode = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Sets every visibility flag from the one step, then records it. A step outside these
        /// five, such as StepTwoExpired, hides all five panels.
        /// </summary>
        private void SwitchToStep(PhoneVerificationStepType step)
        {
            this.StepZeroVisible = step == PhoneVerificationStepType.StepZero;
            this.StepOneVisible = step == PhoneVerificationStepType.StepOne;
            this.StepTwoVisible = step == PhoneVerificationStepType.StepTwo;
            this.StepThreeVisible = step == PhoneVerificationStepType.StepThree;
            this.StepRemoveVisible = step == PhoneVerificationStepType.StepRemove;

            this.StepType = step;
        }

        /// <summary>
        /// Besides showing step one, it clears any earlier code and resets the checkbox and submit
        /// state.
        /// </summary>
        public void SwitchToStepOne()
        {
            this.SwitchToStep(PhoneVerificationStepType.StepOne);

            this.VerificationCode = string.Empty;

            this.ShowUnchecked = true;
            this.ShowChecked = false;
            this.SubmitButtonEnabled = false;
            this.ShowVerificationInput = true;
        }

        /// <summary>
        /// Resets step two to its entry state: input shown, Continue visible, Resend hidden, error
        /// hidden and code cleared.
        /// </summary>
        public void SwitchToStepTwo()
        {
            this.SwitchToStep(PhoneVerificationStepType.StepTwo);

            this.ShowVerificationInput = true;
            this.StepTwoContinueCommandVisible = true;
            this.StepTwoResendCommandVisible = false;
            this.ShowVerificationInput = true;
            this.ChangeCommandVisible = true;
            this.ShowErrorResult = false;
            this.VerificationCode = string.Empty;
        }

        /// <summary>
        /// Changes only the visible panel; the step three text was already set by the constructor.
        /// </summary>
        public void SwitchToStepThree()
        {
            this.SwitchToStep(PhoneVerificationStepType.StepThree);
        }
    }
}
