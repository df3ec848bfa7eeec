/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EffectiveDateHelpPage : ContentPage
	{
		public EffectiveDateHelpPage ()
		{
			// Builds the layout from XAML; named elements are set only after this.
			InitializeComponent ();
		}
	}
}
