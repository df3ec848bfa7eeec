/*
 * Shows one repair shop's details: a new view model gets the page's navigation and the chosen
 * shop, and any list selection is cleared at once so rows never stay highlighted.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels.FindRepairShopViewModels;
using Xamarin.Forms;

namespace TorleLin.Views.FindRepairShopViews
{
	public partial class RepairShopInformationPage : ContentPage
	{
		public RepairShopInformationPage(RepairShopInformation selectedRepairShop)
		{
			InitializeComponent();
			BindingContext = new RepairShopInformationViewModel(Navigation, selectedRepairShop);
			//un-highlight selected item
			repairShopsInfo.ItemSelected += (sender, args) =>
			{
				repairShopsInfo.SelectedItem = null;
			};
		}
	}
}
