using TorleLin.UI.ViewModels;
using TorleLin.Data;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EftStepTwoPage : ContentPage
    {
        public EftStepTwoPage(MyAccountCoreTransientData transientData)
        {
            InitializeComponent();

            // Every XAML binding on this page, including the commands, resolves against
            // transientData.
            this.BindingContext = transientData;
        }
    }
}
