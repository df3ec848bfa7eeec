/*
 * A RoutingEffect that resolves to the platform effect registered as Brameren.LabelSizeFontToFit.
 */
using Xamarin.Forms;

namespace TorleLin.UI.Effects
{
    public class LabelSizeFontToFit : RoutingEffect
    {
        public LabelSizeFontToFit() : base("Brameren.LabelSizeFontToFit")
        {
        }
    }
}
