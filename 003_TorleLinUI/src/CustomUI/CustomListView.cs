using Xamarin.Forms;

namespace TorleLin.UI.CustomUI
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
    }
}
