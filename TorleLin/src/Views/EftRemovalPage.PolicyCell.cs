/*
 * Builds a list cell showing each bound item's Name and PolicyNumber side by side in a two-column
 * grid, with colors and styles taken from resources. FindResource checks the page's resources
 * first, then the application's.
 */
using Xamarin.Forms;

namespace TorleLin.Views
{
    public partial class EftRemovalPage
    {
        private ViewCell CreatePolicyCell()
        {
            var grid = new Grid();
            // Color is a value type, so if neither resource dictionary has this key, the null from
            // FindResource makes this cast throw.
            grid.BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor");
            grid.Style = (Style)FindResource("NormalLayoutOptions");
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Star widths are proportional: 0.80 and 0.50 give the name column 0.8/1.3, about 62%
            // of the row, and the number column about 38%.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });

            var lblName = new Label { StyleId = "lblName" };
            Grid.SetRow(lblName, 0);
            Grid.SetColumn(lblName, 0);
            lblName.Style = (Style)FindResource("LabelDetailsLeftStyle");
            // The path resolves against the cell's BindingContext, which is the list item the cell
            // displays.
            lblName.SetBinding(Label.TextProperty, "Name");
            grid.Children.Add(lblName);

            var lblTextNumber = new Label { StyleId = "lblTextNumber" };
            Grid.SetRow(lblTextNumber, 0);
            Grid.SetColumn(lblTextNumber, 1);
            lblTextNumber.Style = (Style)FindResource("LabelDetailsLeftStyle");
            lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");
            grid.Children.Add(lblTextNumber);

            return new ViewCell { View = grid };
        }

        private object FindResource(string key)
        {
            // A page-level key shadows an application-level key of the same name. A key absent
            // from both yields null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
