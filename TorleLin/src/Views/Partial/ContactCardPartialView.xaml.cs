/*
 * Reusable Xamarin.Forms content view whose layout is compiled from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views.Partial
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactCardPartialView : ContentView
    {
        public ContactCardPartialView()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
