/*
 * Builds a Xamarin.Forms page for retaking an inspection photo, passing the constructor's
 * inspection data to a view model that serves as the binding source.
 */
using TorleLin.Contracts.MyAccount.Inspections;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionPhotoRetakePage : ContentPage
    {
        InspectionPhotoRetakeViewModel viewModel;

        public InspectionPhotoRetakePage(DiyInspectionDetail detail, 
            PhotoTypesCategories photoTypesCategories, 
            Photo existingPhoto, 
            Models.PhotoRequirement requirement, bool isReadonlyMode)
        {
            InitializeComponent();
            
            // The view model receives this page's Navigation along with the constructor arguments,
            // passed on unchanged.
            viewModel = new InspectionPhotoRetakeViewModel(Navigation, detail , 
                photoTypesCategories,                                
                existingPhoto,
                requirement, isReadonlyMode);
            // XAML bindings declared in the page resolve against this view model once it becomes
            // the binding context.
            BindingContext = viewModel;
        }
        
    }
}
