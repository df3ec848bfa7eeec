/*
 * A Button subclass that adds no members; only its type differs from Button.
 */
using Xamarin.Forms;

namespace TorleLin.UI.CustomUI
{
    public class NullSpacingButton : Button
    {
        public NullSpacingButton() : base()
        {

        }
    }
}
