/*
 * A Frame subclass that adds no members; only its type differs from Frame.
 */
using Xamarin.Forms;

namespace TorleLin.UI.CustomUI
{
    public class FrameBorder : Frame
    {
        public FrameBorder()
            : base()
        {
        }
    }
}
