/*
 * Shows a roadside landing page backed by a view model that receives the page's navigation and
 * optional vehicle data; each time the page appears it either shows a usages popup or pushes a
 * fresh landing page without vehicle data.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using TorleLin.UI;
using TorleLin.Contracts.MyAccount;
using TorleLin.Data.MyAccount;
using TorleLin.ViewModels;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoadsideLanding : ContentPage
    {
        RoadsideLandingViewModel roadsideLandingViewModel;

        public RoadsideLanding(TorleLin.Models.VehicleData vehicleData = null)
        {
            InitializeComponent();
            // The view model is kept in a field so OnAppearing can read its state later.
            roadsideLandingViewModel = new RoadsideLandingViewModel(Navigation, vehicleData);
            BindingContext = roadsideLandingViewModel;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs on every appearance, so the popup fires again whenever the page
            // returns to view.
            if (roadsideLandingViewModel.VehicleData != null)
            {
                await roadsideLandingViewModel.FireUsagesPopup();
            }
            else if (roadsideLandingViewModel.VehicleData == null && !roadsideLandingViewModel.ClickToCallNoCoverageVisible && !roadsideLandingViewModel.AppSelectOptions.RoadsideClickToCallOnly)
            {
                await Navigation.PushAsync(new RoadsideLanding());
            }
        }
    }
}
