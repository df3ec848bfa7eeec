/*
 * A RoutingEffect that resolves to the platform effect registered as Brameren.NoShiftEffect.
 */
using Xamarin.Forms;

namespace TorleLin.UI.Effects
{
    public class NoShiftEffect : RoutingEffect
    {
        public NoShiftEffect() : base("Brameren.NoShiftEffect")
        {
        }
    }
}
