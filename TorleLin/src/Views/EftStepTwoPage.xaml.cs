/*
 * Sets up the second EFT setup page. The constructor passes the policy summary, EFT type and the
 * account and verify info to a new view model, makes it the binding context, and then has it fill
 * its fields. A private helper builds a list-row template whose styles are looked up in the page's
 * resources first and then in the application's.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.ViewModels;
using TorleLin.Data;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EftStepTwoPage : ContentPage
    {
        public EftStepTwoPage(PolicyAccountSummary policyAccountSummary, EftType eftType, EftSetupAccountInfo eftSetupAccountInfo, EftSetupVerifyInfo eftSetupVerifyInfo)
        {
            InitializeComponent();

            // Every XAML binding on this page, including the commands, resolves against
            // the view model.
            var viewModel = new EftStepTwoViewModel(Navigation, policyAccountSummary, eftType, eftSetupAccountInfo, eftSetupVerifyInfo);
            this.BindingContext = viewModel;
            // This runs after the binding context is set, so the fields it fills belong to the
            // same instance the XAML reads.
            viewModel.PopulateFields();
        }

        private DataTemplate CreatePolicyItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = (Color)GetStaticResource("PageDefaultThemeBackgroundColor"),
                    Style = (Style)GetStaticResource("NormalLayoutOptions")
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
                // Star widths are relative: 0.80 and 0.50 sum to 1.30, so the name column takes
                // about 62% of the width and the number column about 38%.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });

                var lblName = new Label
                {
                    StyleId = "lblName",
                    Style = (Style)GetStaticResource("LabelDetailsLeftStyle")
                };
                // The path resolves against each row's item, so items need Name and PolicyNumber
                // properties.
                lblName.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(lblName, 0, 0);

                var lblTextNumber = new Label
                {
                    StyleId = "lblTextNumber",
                    Style = (Style)GetStaticResource("LabelDetailsLeftStyle")
                };
                lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");
                grid.Children.Add(lblTextNumber, 1, 0);

                // The factory runs once per cell, so each row gets its own grid and labels.
                return new ViewCell { View = grid };
            });
        }

        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The fallback uses the indexer, so a key missing from both dictionaries throws
            // instead of returning null.
            return Application.Current.Resources[key];
        }
    }
}
