/*
 * Shows one agency's details: hands the page's navigation and the chosen agency to a new view
 * model, then clears any list selection as soon as it is made.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels.FindAgentViewModels;
using Xamarin.Forms;

namespace TorleLin.Views.FindAgentViews
{
	public partial class AgencyInformationPage : ContentPage
	{
		public AgencyInformationPage(AgencyInformation selectedagency)
		{
			
				InitializeComponent();
				BindingContext = new AgentInformationViewModel(this.Navigation,selectedagency);
				//un-highlight selected item
				agencyInfo.ItemSelected += (sender, args) =>
				{
					agencyInfo.SelectedItem = null;
				};
			
		}
	}
}
