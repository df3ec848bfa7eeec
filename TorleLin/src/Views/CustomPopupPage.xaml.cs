using System;
using TorleLin.ViewModels;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    /// <summary>
    /// The app's general popup. Yes, No and the web link close it and then tell the caller which
    /// command string was chosen (YesButtonCommandString, NoButtonCommandString, or the link's
    /// HeaderStackWebLinkUrl such as "EFT Navigation").
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private readonly CustomPopupPageViewModel _viewModel;

        public event EventHandler<string> OnNewEventTriggered;

        public CustomPopupPage(CustomPopupPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = _viewModel = viewModel;
        }

        private void Yes_OnClicked(object sender, EventArgs e)
        {
            _viewModel.YesButtonCommand.Execute(null);
            OnNewEventTriggered?.Invoke(this, _viewModel.YesButtonCommandString);
        }

        private void No_OnClicked(object sender, EventArgs e)
        {
            _viewModel.NoButtonCommand.Execute(null);
            OnNewEventTriggered?.Invoke(this, _viewModel.NoButtonCommandString);
        }

        private void WebLink_OnTapped(object sender, EventArgs e)
        {
            _viewModel.UrlCommand.Execute(_viewModel.HeaderStackWebLinkUrl);
            OnNewEventTriggered?.Invoke(this, _viewModel.HeaderStackWebLinkUrl);
        }
    }
}
