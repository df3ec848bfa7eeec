/*
 * Backs a screen that lists the parties associated with one life policy rider. The constructor
 * copies the rider's Parties list and Name into bindable properties and sets the page title, so
 * the data is ready as soon as the object exists and nothing else needs to be called.
 */
using System.Collections.Generic;
using TorleLin.Contracts.MyAccount;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class LifeRiderDetailViewModel : BaseViewModel
    {
        private readonly LifePolicyRider _selectedRider;

        private List<LifePolicyAssociatedParty> _lifeList;
        public List<LifePolicyAssociatedParty> LifePolicyList
        {
            get => _lifeList;
            set
            {
                if(Equals(_lifeList, value)) return;
                _lifeList = value;
                OnPropertyChanged();
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if(string.Equals(_name, value)) return;
                _name = value;
                OnPropertyChanged();
            }
        }

        public LifeRiderDetailViewModel(INavigation navigation, LifePolicyRider selectedRider) : base(navigation)
        {
            _selectedRider = selectedRider;
            PageDefaultTitle = "Associated parties".ToUpper();
            // The list is shared with the rider rather than copied, and a null rider throws on
            // this line.
            LifePolicyList = _selectedRider.Parties;
            Name = _selectedRider.Name;
            IsBusy = false;
        }
    }
}
