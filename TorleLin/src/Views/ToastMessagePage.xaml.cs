/*
 * Shows a popup whose XAML bindings read the given message text through a view model built from it
 * in the constructor.
 */
using TorleLin.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToastMessagePage : Rg.Plugins.Popup.Pages.PopupPage
	{
        ToastMessageViewModel viewModel;

		public ToastMessagePage(string messageText)
		{
			InitializeComponent();

            viewModel = new ToastMessageViewModel(messageText);
            this.BindingContext = viewModel;
        }


    }
}
