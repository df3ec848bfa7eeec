/*
 * Code-behind for an inspection photo gallery page that builds an InspectionPhotoGalleryViewModel
 * from the inspection detail, photo categories and requirements, and binds the page to it. Image
 * taps are passed to the view model's ItemSelected unless it is in read-only photo mode. A Close
 * toolbar item that pops the modal is added only when read-only mode and UserJustSubmitted both
 * hold.
 */
using System;
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.Models;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionPhotoGalleryPage : ContentPage
    {
        /// <summary>
        /// Set in the constructor and read by the tap handlers.
        /// </summary>
        InspectionPhotoGalleryViewModel inspectionPhotoGalleryViewModel;

        public InspectionPhotoGalleryPage(DiyInspectionDetail detail, PhotoTypesCategories photoTypesCategories, PhotoRequirements requirements, int? selectedCategory = null)
        {
            InitializeComponent();

            inspectionPhotoGalleryViewModel = new InspectionPhotoGalleryViewModel(Navigation, detail, photoTypesCategories, requirements, selectedCategory);

            BindingContext = inspectionPhotoGalleryViewModel;
            // Both flags are read once here, so later changes to them do not add or remove the
            // Close button.
            if (inspectionPhotoGalleryViewModel.IsPhotoReadOnlyMode && inspectionPhotoGalleryViewModel.UserJustSubmitted)
            {
                this.ToolbarItems.Add(new ToolbarItem("Close", "close.png", async () =>
                {
                    await Navigation.PopModalAsync();
                }, ToolbarItemOrder.Default, 0));
            }
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clears the row highlight so the same row can be selected again.
            lstPhotoTypes.SelectedItem = null;
        }

        private async void FirstImageTapped(object sender, System.EventArgs e)
        {
            if (!inspectionPhotoGalleryViewModel.IsPhotoReadOnlyMode)
            {
                // The tap gesture's parameter must be a PhotoRequirement, or this cast throws.
                var item = (PhotoRequirement)((TappedEventArgs)e).Parameter;
                // The boolean passed to ItemSelected is true here and false in SecondImageTapped.
                await inspectionPhotoGalleryViewModel.ItemSelected(item, true);
            }
        }

        private async void SecondImageTapped(object sender, System.EventArgs e)
        {
            if (!inspectionPhotoGalleryViewModel.IsPhotoReadOnlyMode)
            {
                var item = (PhotoRequirement)((TappedEventArgs)e).Parameter;
                await inspectionPhotoGalleryViewModel.ItemSelected(item, false);
            }
        }
    }
}
