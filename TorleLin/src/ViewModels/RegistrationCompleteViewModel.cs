/*
 * Final registration screen: it keeps the submitted customer details and offers one command that
 * returns to the login page and clears the navigation stack.
 */
using System;
using System.Windows.Input;
using TorleLin.Contracts.MyAccount.Registration;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class RegistrationCompleteViewModel : BaseViewModel
    {
        private readonly RegistrationCustomerInfo _registrationCustomerInfo;

        public ICommand CloseCommand { get; }

        public RegistrationCompleteViewModel(INavigation navigation, RegistrationCustomerInfo customerInfo) : base(navigation)
        {
            PageDefaultTitle = "Create Account".ToUpper();
            IsBusy = false;

            _registrationCustomerInfo = customerInfo;

            CloseCommand = new Command(async () => await CloseCommandClicked());
        }

        private async System.Threading.Tasks.Task CloseCommandClicked()
        {
            ((App)Application.Current).LoadLoginPage(_registrationCustomerInfo.Email);
            await _navigation.PopToRootAsync();
        }
    }
}
