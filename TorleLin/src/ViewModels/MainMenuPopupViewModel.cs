/*
 * Holds the display settings for the main menu popup: the menu items, the backdrop colour, the
 * header images and a total list height worked out from the row count. The constructor sets
 * everything at once, then starts a background task that loads the account profile and fills in
 * the user name and email once it arrives.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using TorleLin.Models;
using Xamarin.Forms;
using MenuItem = TorleLin.Models.MenuItem;
namespace TorleLin.ViewModels
{
    public class MainMenuPopupViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public string PageBackGroundColor { get; set; }
        public bool CloseWhenBackIsClicked { get; set; }
        public List<MenuItem> MenuItems { get; set; }
        public double HeightRequest { get; set; }
        private const int separatorHeight = 1;
        public double RowHeight { get; set; }
        public string UserImage { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string CloseImage { get; set; }
        public MainMenuPopupViewModel(List<MenuItem> menuItems)
        {
            MenuItems = menuItems;
            PageBackGroundColor = "#CC000000";
            CloseWhenBackIsClicked = true;
            RowHeight = 55;
            // Every row gets one separator below it except the last, so 3 items give (55 + 1) * 3
            // - 1 = 167. An empty list gives -1, and a null list throws here.
            HeightRequest = ((RowHeight + separatorHeight) * MenuItems.Count) - separatorHeight;
            UserImage = "hamburger_header.png";
            CloseImage = "arrow_left.png";

            // The profile is fetched off the calling thread, so the constructor returns before
            // UserName and UserEmail are set.
            Task.Run(async () =>
            {
                // Application.Current is cast to App to reach its AccountProvider. If no profile
                // comes back, the name and email stay null.
                var userProfile = await (Application.Current as App).AccountProvider.GetProfile();
                if (userProfile != null)
                {
                    // The two assignments are marshalled back to the UI thread because the task
                    // may finish on a worker thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UserName = userProfile.Name;
                        UserEmail = userProfile.Email;
                    });
                }
            });
        }
    }
}
