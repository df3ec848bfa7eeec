using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    public partial class EftStepThreePage : ContentPage
    {
        private void __InitComponentRuntime()
        {
            // XAML must be loaded before any FindByName lookup, otherwise every named element
            // below comes back null.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TorleLin.Views.EftStepThreePage));
            this.pageEftStepThree = this.FindByName<global::Xamarin.Forms.ContentPage> ("pageEftStepThree");
            this.EftFormStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("EftFormStack");
            this.ProductHeaderStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("ProductHeaderStack");
            this.lstpolicies = this.FindByName<global::TorleLin.UI.Views.CustomListView> ("lstpolicies");
            this.lblPolicies = this.FindByName<global::Xamarin.Forms.Label> ("lblPolicies");
            this.AuthorizeInfoStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("AuthorizeInfoStack");
            this.lblText = this.FindByName<global::Xamarin.Forms.Label> ("lblText");
            this.lblText2 = this.FindByName<global::Xamarin.Forms.Label> ("lblText2");
            this.messageStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("messageStack");
            this.lblMessage = this.FindByName<global::Xamarin.Forms.Label> ("lblMessage");
            this.stEftLine0 = this.FindByName<global::Xamarin.Forms.StackLayout> ("stEftLine0");
            this.stEftLine1 = this.FindByName<global::Xamarin.Forms.StackLayout> ("stEftLine1");
            this.stEftLine2 = this.FindByName<global::Xamarin.Forms.StackLayout> ("stEftLine2");
            this.stEftLine3 = this.FindByName<global::Xamarin.Forms.StackLayout> ("stEftLine3");
            this.stEftLine4 = this.FindByName<global::Xamarin.Forms.StackLayout> ("stEftLine4");
            this.stEftLine5 = this.FindByName<global::Xamarin.Forms.StackLayout> ("stEftLine5");
            this.unChecked = this.FindByName<global::Xamarin.Forms.Image> ("unChecked");
            // The @ prefix is needed because "checked" is a C# keyword; the XAML name itself has
            // no @.
            this.@checked = this.FindByName<global::Xamarin.Forms.Image> ("checked");
            this.ButtonStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("ButtonStack");
            this.btnCancel = this.FindByName<global::TorleLin.UI.CustomUI.CustomButton> ("btnCancel");
            this.btnContinue = this.FindByName<global::TorleLin.UI.CustomUI.CustomButton> ("btnContinue");
        }

        /// <summary>
        /// Builds each policy row in code: one Grid with the bound Name on the left and
        /// PolicyNumber on the right, wrapped in a ViewCell for the list.
        /// </summary>
        private sealed class PolicyItemTemplate
        {
            internal object[] parentValues;
            internal EftStepThreePage root;

            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor"),
                    Style = (Style)FindResource("NormalLayoutOptions")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Star widths are relative, so 0.80 and 0.50 split the row 8:5, giving the name
                // about 62% and the policy number about 38% of the width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });

                var lblName = new Label
                {
                    StyleId = "lblName",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblName, 0);
                Grid.SetColumn(lblName, 0);
                // Bindings resolve against each row's BindingContext, so the item type must expose
                // Name and PolicyNumber properties; a missing one leaves the label empty without
                // an error.
                lblName.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(lblName);

                var lblTextNumber = new Label
                {
                    StyleId = "lblTextNumber",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblTextNumber, 0);
                Grid.SetColumn(lblTextNumber, 1);
                lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");
                grid.Children.Add(lblTextNumber);

                return new ViewCell { View = grid };
            }

            /// <summary>
            /// Page-level resources win over application resources when both define the same key.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                // Fallback to app-wide resources when the page has no root, no resource
                // dictionary, or no entry for the key; if neither has it, value stays null and the
                // caller's cast yields null for Style or throws for the Color unbox.
                Application.Current.Resources.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
