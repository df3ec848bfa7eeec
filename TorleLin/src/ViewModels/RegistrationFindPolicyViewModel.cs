/*
 * Checks a typed policy number against a regex held in the app resources, keeps the last capture
 * group that matched, and looks that policy up through AccountProvider. The result status then
 * decides the next step: a general error, a not-found page, a locked-account message that returns
 * to login, or the next registration page. IsBusy stays true for the whole lookup and is cleared
 * in finally. IsFormValid has no field of its own and mirrors IsPolicyNumberValid. The help
 * command only pushes a help page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TorleLin.Views;
using Xamarin.Forms;
using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Contracts.MyAccount.Registration;
using System.Text.RegularExpressions;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.ViewModels
{
    public class RegistrationFindPolicyViewModel : BaseViewModel
    {
        private string _policyNumberText;
        private bool _isPolicyNumberValid;
        private ICommand _nextCommand;
        private ICommand _policyNumberHelpCommand;

        public string PolicyNumberText
        {
            get
            {
                return _policyNumberText;
            }
            set
            {
                if (String.Equals(_policyNumberText, value, StringComparison.Ordinal)) return;
                _policyNumberText = value; OnPropertyChanged(nameof(PolicyNumberText));
            }
        }

        public bool IsPolicyNumberValid
        {
            get
            {
                return _isPolicyNumberValid;
            }
            set
            {
                if (_isPolicyNumberValid == value) return;
                _isPolicyNumberValid = value;
                // IsFormValid is computed from this property, so its change has to be raised here
                // or bindings on it would never refresh.
                OnPropertyChanged(nameof(IsFormValid));
                OnPropertyChanged(nameof(IsPolicyNumberValid));
            }
        }

        public ICommand NextCommand
        {
            get { return _nextCommand; }
            private set
            {
                if (Equals(_nextCommand, value)) return;
                _nextCommand = value;
                OnPropertyChanged(nameof(NextCommand));
            }
        }

        public ICommand PolicyNumberHelpCommand
        {
            get { return _policyNumberHelpCommand; }
            private set
            {
                if (Equals(_policyNumberHelpCommand, value)) return;
                _policyNumberHelpCommand = value;
                OnPropertyChanged(nameof(PolicyNumberHelpCommand));
            }
        }

        public bool IsFormValid
        {
            get
            {
                return IsPolicyNumberValid;
            }
        }

        public RegistrationFindPolicyViewModel(INavigation navigation) : base(navigation)
        {
            PageDefaultTitle = "Create Account".ToUpper();
            IsBusy           = false;

            // Command wraps the async lambda, so any exception escaping NextCommandClicked would
            // go unobserved; the method catches everything itself for this reason.
            NextCommand               = new Command(async () => await NextCommandClicked());
            PolicyNumberHelpCommand   = new Command(async () => await PolicyNumberHelpCommandClicked());
        }

        private async Task NextCommandClicked()
        {
            IsBusy = true;
            try
            {
                // The pattern is read from the "PolicyNumberRegEx" application resource on every
                // click; a missing key throws and is reported through the catch below.
                var regex = App.Current.Resources["PolicyNumberRegEx"].ToString();
                // A null PolicyNumberText makes Regex.Match throw ArgumentNullException, which
                // also ends in HandlePageError. IgnoreCase lets lowercase input match, and the
                // value is uppercased before it is sent.
                var match = Regex.Match(PolicyNumberText, regex, RegexOptions.IgnoreCase);
                if (match.Success != true || match.Captures.Count <= 0)
                {
                    throw new Exception("Policy number is incorrect");
                }

                var strippedPolicy = string.Empty;
                // Group 0 is the whole match, so the loop starts at 1. Each successful group
                // overwrites the previous one, so the highest-numbered group that matched wins.
                // For example, if groups 1 and 3 matched, group 3's value is used.
                for (var i = 1; i < match.Groups.Count; i++)
                {
                    if (match.Groups[i].Success)
                        strippedPolicy = match.Groups[i].Value;
                }

                // If the pattern has no capture groups, or only empty ones matched, this stays
                // empty and the input is rejected even though the overall match succeeded.
                if (string.IsNullOrEmpty(strippedPolicy))
                    throw new Exception("Policy number is incorrect");

                var reg = new FindRegistration { PolicyNumber = strippedPolicy.ToUpper() };
                var policyResult = await AccountProvider.FindPolicy(reg);
                if (policyResult == null)
                {
                    // A null result is reported with no exception.
                    await HandlePageError((Exception)null);
                    return;
                }
                // A status other than the three handled cases causes neither navigation nor a
                // message; the finally block still clears IsBusy.
                switch (policyResult.Status)
                {
                    case SubmitResultStatus.Error:
                        await HandlePageError(AppMessages.Error_General);
                        break;
                    case SubmitResultStatus.InvalidSubmission:
                        // An InvalidSubmission on a policy that is not locked shows the failure
                        // page with the NotFound reason. A locked policy instead shows the
                        // server's message and sends the user back to login.
                        if (!policyResult.IsPolicyLocked)
                        {
                            await _navigation.PushAsync(new RegistrationFailed(RegistrationFailedViewModel.RegistrationFailReason.NotFound));
                        }
                        else
                        {
                            await HandlePageMessageAsync("Too many failed attempts", policyResult.Message);
                            ((App)App.Current).LoadLoginPage();
                            // The login page is loaded first, and only then is this navigation
                            // stack popped to its root.
                            await _navigation.PopToRootAsync();
                        }
                        break;
                    case SubmitResultStatus.Success:                 
                        // The full lookup result is handed to the next page, so it carries
                        // whatever the provider returned.
                        await _navigation.PushAsync(new RegistrationAlmostTherePage(policyResult));
                        break;
                }
            }
            catch (Exception ex)
            {
                await HandlePageError(ex: ex);
            }
            finally
            {
                // This runs on every path, including the early return after a null result, so the
                // busy indicator never stays on.
                IsBusy = false;  
            }
        }

        private async Task PolicyNumberHelpCommandClicked()
        {
            await _navigation.PushAsync(new PolicyNumberHelpPage());
        }
    }
}
