/*
 * Code-behind for a claims page: the constructor builds the XAML-defined layout, binds a view
 * model that receives this page's navigation stack, and a tap handler pushes a repair-shop search
 * page onto that same stack.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClaimsLandingPage : ContentPage
    {

        ClaimsLandingViewModel claimsLandingViewModel;

        public IMyAccountProvider AccountProvider
        {
            // The application object is cast to App on every read, so this fails if the running
            // application is another type.
            get { return ((App)Application.Current).AccountProvider; }
        }

        public ClaimsLandingPage()
        {
            // Runs before the binding context is set, so the XAML elements exist when bindings
            // attach.
            InitializeComponent();

            claimsLandingViewModel = new ClaimsLandingViewModel(this.Navigation);
            this.BindingContext = claimsLandingViewModel;
        }

        void OnFindRepairShopTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new FindRepairShopViews.FindRepairShopPage());
        }

    }
}
