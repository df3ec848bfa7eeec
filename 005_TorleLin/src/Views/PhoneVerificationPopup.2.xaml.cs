using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorleLin.Data;
using TorleLin.UI.Extensions;

using TorleLin.Services;
using TorleLin.Services.Accounts;
using TorleLin.Services.Contracts;
using TorleLin.Services.MyAccount;
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using Xamarin.Forms.Internals;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhoneVerificationPopup : Rg.Plugins.Popup.Pages.PopupPage
	{
	}
}
