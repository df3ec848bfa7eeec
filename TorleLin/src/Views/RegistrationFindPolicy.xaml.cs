/*
 * Builds a compiled-XAML page whose bindings resolve against a view model that receives this
 * page's navigation.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationFindPolicyPage : ContentPage
    {
        public RegistrationFindPolicyPage()
        {
            InitializeComponent();

            // Passing Navigation gives the view model access to this page's navigation stack.
            var viewModel = new RegistrationFindPolicyViewModel(Navigation);
            BindingContext = viewModel;
        }
    }
}
