using TorleLin.UI.CustomUI;
using Xamarin.Forms;

namespace TorleLin.UI.Views
{
    /// <summary>
    /// One row of an account's policy list: the policy name on the left and its number on the
    /// right, bound to the row item's Name and PolicyNumber.
    /// </summary>
    public class PolicyListView : ContentView
    {
        public PolicyListView()
        {
            var grid = new Grid { BackgroundColor = ViewConstants.PageDefaultThemeBackgroundColor };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });
            grid.Children.Add(RowLabel("Name"), 0, 0);
            grid.Children.Add(RowLabel("PolicyNumber"), 1, 0);
            Content = grid;
        }

        static Label RowLabel(string path)
        {
            var label = new Label
            {
                FontSize = ViewConstants.DefaultLabelFontSizeSmaller,
                TextColor = ViewConstants.DefaultLabelTextColor
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
