/*
 * Code-behind for a Xamarin.Forms page that loads its compiled XAML and binds it to a view model
 * built with the page's navigation.
 */
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class RoadsideAccidentPage : ContentPage
  {
    RoadsideAccidentViewModel roadsideAccidentViewModel;
    public RoadsideAccidentPage()
    {
      InitializeComponent();
      roadsideAccidentViewModel = new RoadsideAccidentViewModel(Navigation);
      // This is set after InitializeComponent, so the bindings declared in the XAML resolve
      // against this view model.
      BindingContext = roadsideAccidentViewModel;
    }
  }
}
