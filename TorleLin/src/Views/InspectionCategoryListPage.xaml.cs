/*
 * Lists an inspection's photo requirements, builds a view model from the inspection detail, photo
 * categories and requirements, and passes each tapped requirement to it. Selection is cleared on
 * every tap and item selection, so rows never stay highlighted.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.ViewModels;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Models;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionCategoryListPage : ContentPage
    {
        private InspectionCategoryListViewModel viewModel;

        public InspectionCategoryListPage(DiyInspectionDetail detail, PhotoTypesCategories photoTypeCategories, PhotoRequirements requirements)
        {
            InitializeComponent();
            viewModel = new InspectionCategoryListViewModel(this.Navigation, detail, photoTypeCategories, requirements);
            this.BindingContext = viewModel;
        }

        private async void OnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            this.lstPhotoTypes.SelectedItem = null;
            // The tap parameter is cast straight to PhotoRequirement, so the gesture's
            // CommandParameter must be bound to one, or this cast throws.
            var requirement = (PhotoRequirement)((TappedEventArgs)e).Parameter;
            await viewModel.TypeSelected(requirement);
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            this.lstPhotoTypes.SelectedItem = null;
        }
    }
}
