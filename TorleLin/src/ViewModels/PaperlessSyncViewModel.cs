/*
 * Backs the screen where the user confirms or chooses the email address used to log in and to
 * receive paperless notifications. The constructor shows only options that are not disabled and
 * picks one of two layouts: with ForceSync the list is hidden and the account email is simply
 * confirmed, otherwise the user picks from the list. On submit, the option flagged Selected is
 * written into the shared PreferredEmail object and sent, and success replaces the app's main
 * page.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class PaperlessSyncViewModel : BaseViewModel
    {
        /// <summary>
        /// The same object is read for the options, changed on submit and sent, so the choices made
        /// in the list must be recorded on its Options entries.
        /// </summary>
        private readonly PreferredEmail _preferredEmail;
        private List<PreferredEmailOption> _preferredEmailOptions;
        private string _titleMessage;
        private string _otherMessage;
        private bool _showList;

        public List<PreferredEmailOption> PreferredEmailOptions
        {
            get => _preferredEmailOptions;
            set
            {
                if (Equals(_preferredEmailOptions, value))
                {
                    return;
                }

                _preferredEmailOptions = value;
                OnPropertyChanged(nameof(PreferredEmailOptions));
            }
        }

        public string TitleMessage
        {
            get => _titleMessage;
            set
            {
                if (string.Equals(_titleMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _titleMessage = value;
                OnPropertyChanged(nameof(TitleMessage));
            }
        }

        public string OtherMessage
        {
            get => _otherMessage;
            set
            {
                if (string.Equals(_otherMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _otherMessage = value;
                OnPropertyChanged(nameof(OtherMessage));
            }
        }

        public bool ShowList
        {
            get => _showList;
            set
            {
                if (_showList == value)
                {
                    return;
                }

                _showList = value;
                OnPropertyChanged(nameof(ShowList));
            }
        }

        public Command SubmitCommand { get; }

        public PaperlessSyncViewModel(INavigation navigation, PreferredEmail preferredEmail) : base(navigation)
        {
            IsBusy = false;
            PageDefaultTitle = "Email Preference".ToUpper();
            
            _preferredEmail = preferredEmail;

            // Options with Disable set to true are left out of the displayed list, but they stay
            // in _preferredEmail.Options.
            PreferredEmailOptions = _preferredEmail.Options.Where(x => x.Disable == false).ToList();

            // ForceSync hides the list, and the message names the AccountEmail that will be used.
            if (_preferredEmail.ForceSync)
            {
                ShowList = false;
                // The welcome title depends on the IsBrameren flag from the base class.
                TitleMessage = IsBrameren ? "Welcome to MyBrameren" : "Welcome to MyIntegrity";
                OtherMessage = $"Your Paperless email notifications will now be sent to {_preferredEmail.AccountEmail}. Press continue.";
            }
            else
            {
                ShowList = true;
                TitleMessage = "Select your email address";
                OtherMessage =
                    "There are multiple email addresses associated with your online account. Select the email address you want to use to log in and receive Paperless email notifications.";
            }

            // The async lambda awaits the submit, and errors inside it are caught by the submit
            // method's own catch block.
            SubmitCommand = new Command(async () => await SubmitPreferredEmailUpdate());
        }

        private async Task SubmitPreferredEmailUpdate()
        {
            IsBusy = true;
            try
            {
                TrackEvent("Update Preferred Email Sync Save Clicked");
                // Reads the full Options list, not the filtered one, and takes the first entry
                // marked Selected; when none is marked, SelectedEmail becomes null and is still
                // sent.
                var selectedEmail = _preferredEmail.Options.FirstOrDefault(x => x.Selected == true)?.Email;
                _preferredEmail.SelectedEmail = selectedEmail;
                var result = await AccountProvider.SetPreferredEmail(_preferredEmail);

                if (result == null)
                {
                    HandlePageError();
                    return;
                }
                switch (result.Status)
                {
                    case SubmitResultStatus.Error:
                        await HandlePageError(DefaultErrorMess);
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        await DisplayAlertAsync("Error", result.Message, "Ok");
                        break;
                    case SubmitResultStatus.Success:
                        // Replacing MainPage discards the current navigation stack and lands the
                        // user on the tabbed main view.
                        Application.Current.MainPage = new Views.MainTabbed();
                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(DefaultErrorMess, ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
