/*
 * Builds the page from compiled XAML and binds it to a view model that receives the page's
 * navigation object.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorleLin.ViewModels;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileLandingPage : ContentPage
    {
        ProfileLandingViewModel _profileLandingViewModel;

        public ProfileLandingPage()
        {
            InitializeComponent();

            _profileLandingViewModel = new ProfileLandingViewModel(Navigation);
            // XAML bindings without their own source resolve against this view model.
            BindingContext = _profileLandingViewModel;
        }
    }
}
