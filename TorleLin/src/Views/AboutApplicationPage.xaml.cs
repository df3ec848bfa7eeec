/*
 * Shows the about screen: once the XAML tree is built, an AboutApplicationViewModel created with
 * this page's Navigation becomes its binding context.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutApplicationPage : ContentPage
    {
        public AboutApplicationPage()
        {
            InitializeComponent();
            BindingContext = new AboutApplicationViewModel(Navigation);
        }
    }
}
