// Stand-in for Mono.Android's Android.Views and Android.Widget view members that the fingerprint dialog fragments call.
using System.Collections.Generic;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public class LayoutInflater { }

    public class View
    {
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }

        public T FindViewById<T>(int id) where T : View => (T)Find(id);
        internal virtual View Find(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        public IList<View> Children { get; } = new List<View>();

        internal override View Find(int id)
        {
            if (Id == id) return this;
            foreach (var child in Children)
                if (child.Find(id) is View found) return found;
            return null;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View { public string Text { get; set; } }
    public class Button : TextView { }

    /// <summary>
    /// SetColorFilter below does nothing with its colour, unlike Android, where the filter tints
    /// the image the view draws.
    /// </summary>
    public class ImageView : Views.View
    {
        // The host shows no colours.
        public void SetColorFilter(Graphics.Color color) { }
    }
}
