/*
 * Shows a terms-and-conditions popup whose bindings use a view model built with this page's
 * Navigation, and closes the topmost popup when the button is pressed.
 */
using System;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileTermsConditionsPage : PopupPage
    {
        MobileTermsConditionsViewModel mobileTermsConditionsViewModel;
        public MobileTermsConditionsPage()
        {
            InitializeComponent();
            mobileTermsConditionsViewModel = new MobileTermsConditionsViewModel(Navigation);
            // Set after the view model exists so XAML bindings resolve against it.
            BindingContext = mobileTermsConditionsViewModel;
        }
        void OnButtonClicked(object sender, EventArgs e)
        {
            // The pop is not awaited, so the handler returns before the closing animation
            // finishes.
            _ = PopupNavigation.PopAsync();


        }
    }
}
