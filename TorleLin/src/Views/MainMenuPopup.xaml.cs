/*
 * Shows a left-sliding popup listing menu items held by MainMenuPopupViewModel and reports the
 * chosen item to subscribers through OnNewMenuClicked. Selecting or tapping an item pops the popup
 * and then raises the event. The close button pops only when the view model's
 * CloseWhenBackIsClicked is set.
 */
using TorleLin.Models;
using TorleLin.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using MenuItem = TorleLin.Models.MenuItem;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPopup : PopupPage
    {
        MainMenuPopupViewModel _mainMenuPopupViewModel;
        public event EventHandler<MenuItem> OnNewMenuClicked;

        public MainMenuPopup(List<MenuItem> menuItems)
        {
            _mainMenuPopupViewModel = new MainMenuPopupViewModel(menuItems);

            InitializeComponent();

            Animation = new MoveAnimation(MoveAnimationOptions.Left, MoveAnimationOptions.Left);

            BindingContext = _mainMenuPopupViewModel;
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = sender as ListView;
            var item = listView?.SelectedItem as MenuItem;
            // Not awaited, so subscribers run before the popup finishes closing; item is null if
            // the sender is not a ListView or nothing is selected.
            PopupNavigation.PopAsync();
            OnNewMenuClicked?.Invoke(this, item);
        }

        async void OnMenuItemTapped(object sender, EventArgs e)
        {
            // A direct cast, so any other argument type throws InvalidCastException.
            var tappedEventArgs = (TappedEventArgs) e;
            var menuItem = tappedEventArgs.Parameter as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            // Awaited, so subscribers run only after the popup has been removed.
            await PopupNavigation.PopAsync();
            OnNewMenuClicked?.Invoke(this, menuItem);
        }

        void BtnClose_OnClicked(object sender, EventArgs e)
        {
            if (_mainMenuPopupViewModel.CloseWhenBackIsClicked)
                PopupNavigation.PopAsync();
        }
    }
}
