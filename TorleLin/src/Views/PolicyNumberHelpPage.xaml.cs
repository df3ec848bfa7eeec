/*
 * Builds a Xamarin.Forms page from its compiled XAML and binds it to a view model that receives
 * the page's Navigation.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PolicyNumberHelpPage : ContentPage
    {
        public PolicyNumberHelpPage()
        {
            InitializeComponent();
            BindingContext = new PolicyNumberHelpViewModel(Navigation);
        }
    }
}
