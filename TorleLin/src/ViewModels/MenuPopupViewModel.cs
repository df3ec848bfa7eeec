/*
 * Gives a simpler menu popup a semi-transparent backdrop, the menu items, a row height and a total
 * height derived from the item count. All values are fixed in the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using TorleLin.Models;
namespace TorleLin.ViewModels
{
    public class MenuPopupViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string PageBackGroundColor { get; set; }
        public bool CloseWhenBackIsClicked { get; set; }
        public string TestingText { get; set; }
        public List<MenuItem> MenuItems { get; set; }
        public double HeightRequest { get; set; }
        private const int separatorHeight = 1;
        public double RowHeight { get; set; }
        public MenuPopupViewModel(List<MenuItem> menuItems)
        {
            MenuItems = menuItems;
            PageBackGroundColor = "#90000000";
            CloseWhenBackIsClicked = true;
            TestingText = "this is a test";
            RowHeight = 40;
            // With 40-pixel rows and 1-pixel separators only between rows, 4 items give (40 + 1) *
            // 4 - 1 = 163.
            HeightRequest = ((RowHeight + separatorHeight) * MenuItems.Count) - separatorHeight;
        }
    }
}
