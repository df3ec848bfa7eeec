/*
 * Builds the change-email screen from its compiled XAML and binds it to a view model that receives
 * this page's navigation.
 */
using TorleLin.Behaviors;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeEmailPage : ContentPage
    {
        private ChangeEmailViewModel changeEmailViewModel;

        public ChangeEmailPage()
        {
            InitializeComponent();

            changeEmailViewModel = new ChangeEmailViewModel(Navigation);
            // The controls created by InitializeComponent inherit this context, so their XAML
            // bindings resolve against the view model.
            BindingContext = changeEmailViewModel;
        }
    }
}
