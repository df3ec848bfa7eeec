using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using TorleLin.Contracts.MyAccount;

using TorleLin.Helpers;
using TorleLin.ViewModels;
using TorleLin.Views.Partial;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsPage : ContentPage
    {
        AlertsViewModel alertsViewModel;

        /// <summary>
        /// The page needs the signed-in customer's profile; the view model receives it along with
        /// this page's Navigation.
        /// </summary>
        public AlertsPage(UserProfile userProfile)
        {
            InitializeComponent();
            alertsViewModel = new AlertsViewModel(Navigation, userProfile);
            // BindingContext is set after the view model exists so XAML bindings resolve against
            // it, not against a null context.
            this.BindingContext = alertsViewModel;
        }
    }
}
