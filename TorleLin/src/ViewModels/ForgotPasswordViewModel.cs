/*
 * Sends a password-reset request for an email address. SubmitForgotPassword checks that the email
 * is present and flagged valid, copies it into a ForgotPasswordInfo and calls
 * AccountProvider.ResetPassword. Success and invalid submission both show the server message and
 * pop this page, while a server error goes to the shared error handler.
 */
using TorleLin.Contracts.MyAccount;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class ForgotPasswordViewModel : BaseViewModel
    {
        private readonly ForgotPasswordInfo _forgotPasswordInfo;

        #region binding parameters
        private string emailText;
        public string EmailText
        {
            get => emailText;
            set
            {
                if (String.Equals(emailText, value))
                {
                    return;
                }
                emailText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read only by GetValidationResult; this class never sets it.
        /// </summary>
        private bool isEmailValid;
        public bool IsEmailValid
        {
            get => isEmailValid;
            set
            {
                if (isEmailValid == value)
                {
                    return;
                }
                isEmailValid = value;
                OnPropertyChanged();
            }
        }
        #endregion

        public Command SubmitCommand { get; }

        public ForgotPasswordViewModel(INavigation navigation) : base(navigation)
        {
            _forgotPasswordInfo = new ForgotPasswordInfo();
            #region set commands
            SubmitCommand = new Command(async () => await SubmitForgotPassword());
            #endregion
        }
         
        /// <summary>
        /// Clears the busy flag and sets the title to FORGOT PASSWORD.
        /// </summary>
        public void PopulateFields()
        {
            IsBusy = false;

            PageDefaultTitle = "Forgot password".ToUpper();
        }

        private async Task SubmitForgotPassword()
        {
            // The finally block clears IsBusy even when validation fails and the method returns
            // early.
            IsBusy = true;
            try
            {
                var errorString = GetValidationResult();
                if (!string.IsNullOrEmpty(errorString))
                {
                    await DisplayAlertAsync("Error", errorString, "Ok");
                    return;
                }

                _forgotPasswordInfo.Email = EmailText;

                var result = await AccountProvider.ResetPassword(_forgotPasswordInfo);
                if (result == null)
                {
                    HandlePageError(null);
                    return;
                }

                switch (result.Status)
                {
                    case SubmitResultStatus.Error:
                        await HandlePageError();
                        break;
                    // Both outcomes show the server message and return to the previous page, so
                    // the user sees the same result either way.
                    case SubmitResultStatus.InvalidSubmission:
                    case SubmitResultStatus.Success:
                        ShowToast(result.Message, 3000);
                        await _navigation.PopAsync();
                        break;
                }
            }
            catch (Exception ex) 
            {
                await HandlePageError(ex: ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Whitespace-only text counts as missing, and an email flagged invalid fails even when it
        /// is filled in.
        /// </summary>
        private string GetValidationResult()
        {
            if (String.IsNullOrWhiteSpace(EmailText) || !IsEmailValid)
            {
                return "Email is required";
            }

            return String.Empty;
        }
    }
}
