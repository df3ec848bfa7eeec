/*
 * Sets up the help page: a title, a header line and a menu list from MenuOptionsService chosen by
 * AppSelectOptions. Each row has a fixed height, and the list height is worked out from the item
 * count. Each bound property raises a change notice only when its value really changes. LogError
 * gives the page a way to report exceptions through the base class's error handling.
 */
using TorleLin.UI;
using TorleLin.Helpers;
using TorleLin.Models;
using MenuItem = TorleLin.Models.MenuItem;
using TorleLin.Views;
using Plugin.Media;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace TorleLin.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        #region Binding Properties

        private string pageHeaderText;
        public string PageHeaderText
        {
            get => pageHeaderText;
            set
            {
                if (string.Equals(pageHeaderText, value))
                {
                    return;
                }
                pageHeaderText = value;
                OnPropertyChanged();
            }
        }

        private List<MenuItem> menuItems;
        public List<MenuItem> MenuItems
        {
            get => menuItems;
            set
            {
                // List<T> does not override Equals, so this is a reference check. Refilling the
                // same list instance raises no notice; only assigning a different list updates the
                // binding.
                if (Equals(menuItems, value))
                {
                    return;
                }
                menuItems = value;
                OnPropertyChanged();
            }
        }

        private double heightRequest;
        public double HeightRequest
        {
            get => heightRequest;
            set
            {
                // Exact double comparison; assigning the same height again raises no notice.
                if (heightRequest == value)
                {
                    return;
                }
                heightRequest = value;
                OnPropertyChanged();
            }
        }

        private double rowHeight;
        public double RowHeight
        {
            get => rowHeight;
            set
            {
                if (rowHeight == value)
                {
                    return;
                }
                rowHeight = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Local Fields

        private const int separatorHeight = 1;

        #endregion

        #region Constructors


        public HelpViewModel(INavigation navigation) : base(navigation)
        {
            IsBusy = false;
            //Set Page Title
            PageDefaultTitle = "Help".ToUpper();

            PageHeaderText = "What can we help with?";

            // The menu entries depend on AppSelectOptions, which must already be set by the base
            // class at this point.
            MenuOptionsService service = new MenuOptionsService();

            MenuItems = service.GetHelpMenuOptions(AppSelectOptions);
            // RowHeight must be set before HeightRequest, because the height formula below reads
            // it. In the other order the formula would use zero.
            RowHeight = 45;
            // The list height is sized to fit every row exactly, with a separator between rows but
            // none after the last. For example, 5 items give (45 + 1) * 5 - 1 = 229. With no items
            // the result is -1.
            HeightRequest = (RowHeight + separatorHeight) * MenuItems.Count - separatorHeight;

        }

        #endregion

        #region Helper Methods

        public void LogError(Exception ex)
        {
            // The view can pass its own exceptions here, so they take the same error path as the
            // view model's.
            HandlePageError(ex);
        }
        #endregion


    }
}
