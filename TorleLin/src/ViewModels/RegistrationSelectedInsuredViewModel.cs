/*
 * Turns the (name, already-registered) tuples in a RegistrationCustomerInfo into a list of
 * selectable rows. On Next, it copies the selected row's name into that same info object and
 * pushes the create-login page with it. The info instance is shared along the registration flow,
 * so the choice is passed on by mutating it. In this class, IsFormValid is only ever set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TorleLin.Views;
using Xamarin.Forms;
using TorleLin.UI;
using TorleLin.Models;
using TorleLin.Contracts.MyAccount.Registration;
using System.Threading.Tasks;

namespace TorleLin.ViewModels
{
    public class RegistrationSelectedInsuredViewModel : BaseViewModel
    {
        private List<InsuredSelectModel> _insureds;
        public List<InsuredSelectModel> Insureds
        {
            get
            {
                return _insureds;
            }
            set
            {
                if (object.Equals(_insureds, value)) return;
                _insureds = value;
                // SelectedInsured is derived from the list, so replacing the list also raises its
                // change.
                OnPropertyChanged(nameof(SelectedInsured));
                OnPropertyChanged(nameof(Insureds));
            }
        }

        private bool _isFormValid;
        public bool IsFormValid
        {
            get
            {
                return _isFormValid;
            }
            set
            {
                if (_isFormValid == value) return;
                _isFormValid = value;
                OnPropertyChanged(nameof(IsFormValid));
            }
        }

        private readonly RegistrationCustomerInfo _info;
        private string SelectedInsured
        {
            get
            {
                // SingleOrDefault throws InvalidOperationException when more than one row is
                // Selected; that lands in NextCommandClicked's catch. With no row selected, an
                // empty name is returned.
                var result = Insureds.SingleOrDefault(i => i.Selected);
                if (result == null) return String.Empty;
                return result.InsuredName;
            }
        }

        public ICommand NextCommand { get; }
        public RegistrationSelectedInsuredViewModel(INavigation navigation, RegistrationCustomerInfo info) : base(navigation)
        {
            PageDefaultTitle = "Create Account".ToUpper();
            IsBusy           = false;
            _info            = info;

            NextCommand = new Command(async () => await NextCommandClicked());
            // Item1 becomes the name and Item2 the already-registered flag; Selected starts false
            // on every row.
            Insureds = info.Insureds.Select(item => new InsuredSelectModel { InsuredName = item.Item1, AlreadyRegistered = item.Item2 }).ToList();
            IsFormValid = false;
        }

        private async Task NextCommandClicked()
        {
            IsBusy = true;
            try
            {
                // Writes into the shared _info before pushing the page, so the next page sees the
                // chosen name.
                _info.InsuredName = SelectedInsured;
                await _navigation.PushAsync(new RegistrationCreateLoginPage(_info));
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

        public class InsuredSelectModel
        {
            public string InsuredName { get; set; }
            public bool AlreadyRegistered { get; set; }
            public bool Selected { get; set; }
        }
    }
}
