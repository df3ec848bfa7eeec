/*
 * Code-behind for a compiled-XAML Xamarin.Forms page that builds its view model from an inspection
 * detail and photo type categories and makes it the page's binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorleLin.ViewModels;
using TorleLin.Data;

using TorleLin.Contracts.MyAccount.Inspections;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectionSubmittedPage : ContentPage
    {
        InspectionSubmittedViewModel viewModel;

        public InspectionSubmittedPage(DiyInspectionDetail detail, PhotoTypesCategories photoTypeCategories)
        {
            InitializeComponent();
            // The page's own Navigation is handed to the view model along with both constructor
            // arguments.
            viewModel = new InspectionSubmittedViewModel(Navigation, detail, photoTypeCategories);
            BindingContext = viewModel;
        }
    }
}
