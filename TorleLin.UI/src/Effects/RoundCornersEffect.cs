using System.Linq;
using Xamarin.Forms;

namespace TorleLin.UI.Effects
{
    /// <summary>
    /// Rounds a view's corners. Setting the attached CornerRadius adds the effect to the view; the
    /// platform effect reads the radius from it.
    /// </summary>
    public class RoundCornersEffect : RoutingEffect
    {
        /// <summary>
        /// Must match the platform effect's registered group and name exactly.
        /// </summary>
        public RoundCornersEffect() : base("Brameren.RoundCornersEffect")
        {
        }

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(double), typeof(RoundCornersEffect), 0.0, propertyChanged: OnCornerRadiusChanged);

        public static double GetCornerRadius(BindableObject view) => (double)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, double value) => view.SetValue(CornerRadiusProperty, value);

        static void OnCornerRadiusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view && !view.Effects.OfType<RoundCornersEffect>().Any())
                view.Effects.Add(new RoundCornersEffect());
        }
    }
}
