using TorleLin.UI.CustomUI;
using Xamarin.Forms;

namespace TorleLin.UI.Views
{
    /// <summary>
    /// An Entry with the theme's placeholder colour.
    /// </summary>
    public class DefaultEntry : Entry
    {
        public DefaultEntry()
        {
            PlaceholderColor = ViewConstants.CurrentTheme.Color_EntryPlaceholder;
        }
    }
}
