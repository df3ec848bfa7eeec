/*
 * Shows a failed registration page, bound to a view model built from the failure reason and
 * optional email, which also picks the icon style.
 */
using TorleLin.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationFailed : ContentPage
    {
        public RegistrationFailed(RegistrationFailedViewModel.RegistrationFailReason reason, string email = null)
        {
            InitializeComponent();

            var vm = new RegistrationFailedViewModel(Navigation, reason, email);

            BindingContext = vm;

            // Runs after InitializeComponent, which creates ImageIcon, and replaces its style
            // classes with the view model's single class.
            ImageIcon.StyleClass = new List<string>() { vm.ImageClass }; 
        }
    }
}
