using TorleLin.Helpers;

namespace TorleLin.Models
{
    /// <summary>
    /// One entry of the side menu or the help menu.
    /// </summary>
    public class MenuItem
    {
        public MenuItem(string displayText, MenuItemType menuItemType, string icon)
        {
            DisplayText = displayText;
            MenuItemType = menuItemType;
            Icon = icon;
        }

        public string DisplayText { get; }
        public MenuItemType MenuItemType { get; }
        public string Icon { get; }
    }
}
