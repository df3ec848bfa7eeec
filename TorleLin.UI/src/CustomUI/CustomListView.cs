using Xamarin.Forms;

namespace TorleLin.UI.Views
{
    public class CustomListView : ListView
    {

        /// <summary>
        /// Plain property, not bindable: set it directly, because a binding cannot target it.
        /// </summary>
        public bool ShouldRowClickable
        {
            get;
            set;
        }

        /// <summary>
        /// Plain property, read by the platform renderer: when set, the list does not scroll, for
        /// lists sized to show every row.
        /// </summary>
        public bool DisableScrolling
        {
            get;
            set;
        }
    }
}
