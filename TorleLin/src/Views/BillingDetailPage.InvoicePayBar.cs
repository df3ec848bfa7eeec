/*
 * Shows one invoice's billing details and a pay action that opens the payment page. The
 * constructor builds a payment view model keyed by the last loaded policy and the invoice's
 * billing period end, then flags the matching invoice entry in it. iOS gets the pay action as a
 * toolbar item. Android wraps the page content in an overlay button or action bar. Every pay
 * action passes the same view model, key and multiple-bill flag to a new MakePaymentPage. A row
 * template for policy lists reads its styles through a lookup that tries page resources before
 * application resources.
 */
using TorleLin.Contracts.MyAccount.Models;
using TorleLin.Data.Common;
using TorleLin.Common.Constants;
using TorleLin.FormHelpers;
using TorleLin.Navigation;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BillingDetailPage : ContentPage
    {
        /// <summary>
        /// The payment page receives this same view model, so its invoice state is shared. It stays
        /// null when the constructor is given a null invoice.
        /// </summary>
        MakePaymentViewModel viewModel;
        /// <summary>
        /// The key joins the policy and period with an underscore, so "A12" and "X" give "A12_X".
        /// </summary>
        string key;
        InvoicesMakePayment invoiceItem;
        bool showMultipleCheckbox;

        public BillingDetailPage(Invoice invoice)
        {
            if(invoice != null)
            {
                key = Settings.Current.LastPolicyLoaded + "_" + invoice.BillingPeriodEndDateString;
                // This is true only when OpenRequest exists and its Variant is
                // ViewAndPayMultipleBills.
                showMultipleCheckbox = OpenRequest != null && (OpenRequest != null && OpenRequest.Variant == WorkflowRequestVariant.ViewAndPayMultipleBills);

                viewModel = new ViewModels.MakePaymentViewModel(key, showMultipleCheckbox, true);
                viewModel.CurrentInvoice = invoice;
                // The entry is matched by NetDue, DueDate and BillingPeriodEndDate values, not by
                // reference. Find returns the first such entry, or null when none matches, in
                // which case no flags are set.
                invoiceItem = viewModel.Invoices.Find(i => i.Invoice.NetDue == invoice.NetDue && i.Invoice.DueDate == invoice.DueDate && i.Invoice.BillingPeriodEndDate == invoice.BillingPeriodEndDate);
                if (invoiceItem != null)
                {
                    // The entry is marked as not the sole scheduled one. Its multiple-scheduled
                    // state follows the checkbox flag.
                    invoiceItem.IsSoleScheduled = false;
                    invoiceItem.IsMultipleScheduled = showMultipleCheckbox;
                }
            }

            // InitializeComponent must run first, because the Android path wraps the Content that
            // the XAML creates.
            InitializeComponent();
            ToolbarItem payButton = new ToolbarItem
            {
                Text = LocalizedStrings.WorkflowMakePaymentButtonText,
                Priority = 1,
                Command = new Command(() => Navigator.Instance.NavigateRightAfter(new MakePaymentPage(viewModel, key, hasWorkflowValues: false, showHeader: true, showMultipleCheckbox: showMultipleCheckbox), this))
            };
            // Only one of these two calls acts on a given platform. iOS adds the toolbar item, and
            // Android builds the overlay instead.
            Device.OnPlatform(iOS: () => this.ToolbarItems.Add(payButton));
            Device.OnPlatform(Android: () => PayBarButton(payButton));
        }

        /// <summary>
        /// On Android, PayBar runs before the default back handling, and the base result decides
        /// whether the press is consumed.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.OnPlatform(Android: () => PayBar());
            return base.OnBackButtonPressed();
        }

        void PayBarButton(ToolbarItem payButton)
        {
            double y = this.Height;
            y = Device.OnPlatform(Android: y - 50, iOS: y, WinPhone: y);

            if (Xamarin.Essentials.DeviceInfo.VersionString != "8.1")
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // On tablets, a plain Button is layered over the existing content inside an
                    // AbsoluteLayout.
                    Content = new AbsoluteLayout
                    {
                        Children =
                        {
                            Content,
                            new Button {
                                Text = LocalizedStrings.WorkflowMakePaymentButtonText,
                                Command = new Command(() => Navigator.Instance.NavigateRightAfter(new MakePaymentPage(viewModel, key, hasWorkflowValues: false, showHeader: true, showMultipleCheckbox: showMultipleCheckbox), this))
                            }
                        }
                    };
                }
                else
                {
                    // On phones, the existing content is layered with an ActionBar placed in a
                    // StackLayout with zero padding.
                    this.Content = new AbsoluteLayout
                    {
                        Children =
                        {
                            Content,
                            new StackLayout{
                                Padding = new Thickness(0,0, 0, 0),
                                Children={
                                    new ActionBar(LocalizedStrings.WorkflowMakePaymentButtonText) {
                                        // Each tap creates a new MakePaymentPage from the current
                                        // view model, key and flag.
                                        Command = new Command(() => Navigator.Instance.NavigateRightAfter(new MakePaymentPage(viewModel, key, hasWorkflowValues: false, showHeader: true, showMultipleCheckbox: showMultipleCheckbox), this)),
                                    }
                                }
                            }
                        }
                    };
                };
            }
        }

        /// <summary>
        /// Each cell is a one-row grid of three labels bound to Name, PolicyNumber and Status,
        /// using the resolved styles.
        /// </summary>
        DataTemplate CreatePolicyItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Label lblName = new Label
                {
                    StyleId = "lblName",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblName, 0);
                Grid.SetColumn(lblName, 0);
                lblName.SetBinding(Label.TextProperty, "Name");

                Label lblTextNumber = new Label
                {
                    StyleId = "lblTextNumber",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblTextNumber, 0);
                Grid.SetColumn(lblTextNumber, 1);
                lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");

                Label lblStatus = new Label
                {
                    StyleId = "lblStatus",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblStatus, 0);
                Grid.SetColumn(lblStatus, 2);
                lblStatus.SetBinding(Label.TextProperty, "Status");

                // The column weights 0.80, 0.50 and 0.50 total 1.8. That gives the name column
                // about 44% of the width and the other two about 28% each.
                Grid grid = new Grid
                {
                    BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor"),
                    Style = (Style)FindResource("NormalLayoutOptions"),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) }
                    }
                };
                grid.Children.Add(lblName);
                grid.Children.Add(lblTextNumber);
                grid.Children.Add(lblStatus);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// A key found in the page's own resources wins over the application's. When neither
        /// dictionary has the key, null is returned, so a cast to Style yields a null style.
        /// </summary>
        object FindResource(string resourceKey)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(resourceKey, out value))
                return value;
            value = null;
            if (Application.Current != null && Application.Current.Resources != null)
                Application.Current.Resources.TryGetValue(resourceKey, out value);
            return value;
        }
    }
}
