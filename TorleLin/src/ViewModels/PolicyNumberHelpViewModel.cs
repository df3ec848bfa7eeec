/*
 * Supplies the bindable state for a policy-number help page: a fixed upper-case title and a
 * company name chosen once at construction. The name raises a change notification only when it
 * differs from the stored value under ordinal comparison.
 */
using System;

using Xamarin.Forms;

 
namespace TorleLin.ViewModels
{
  public class PolicyNumberHelpViewModel : BaseViewModel
    {
        string companyName;
        public string CompanyName
        {
            get => companyName;
            set
            {
                if (string.Equals(companyName, value, StringComparison.Ordinal)) return;
                companyName = value;
                OnPropertyChanged("CompanyName");
            }
        }

        public PolicyNumberHelpViewModel(INavigation navigation) : base(navigation)
        {
            PageDefaultTitle = "Policy Number".ToUpper();
            IsBusy = false;
            // IsBrameren comes from the base class; only its true value picks "Brameren".
            CompanyName = IsBrameren? "Brameren" : "Keystone";
        }
    }
}
