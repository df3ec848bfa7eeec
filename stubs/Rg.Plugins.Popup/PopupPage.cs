// Stand-in for the Rg.Plugins.Popup package: the popup page the app derives from.
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        // How the popup slides in and out; the device stand-in shows it without animating.
        public MoveAnimation Animation { get; set; }

        // The device stand-in calls this when the user taps outside the popup: as in the package,
        // the popup closes when CloseWhenBackgroundIsClicked is set.
        public bool SendBackgroundClick()
        {
            if (CloseWhenBackgroundIsClicked)
                PopupNavigation.Instance.RemovePageAsync(this);
            return CloseWhenBackgroundIsClicked;
        }
    }
}
