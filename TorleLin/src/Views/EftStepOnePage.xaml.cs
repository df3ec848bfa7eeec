/*
 * Builds the first form of the Easy Pay (EFT) setup entirely in code and binds each control to an
 * EftStepOneViewModel by property name. The constructor first builds the layout, then attaches the
 * view model and asks it to populate, so the bindings pick up its first values. Resources are
 * looked up in a small page dictionary first and otherwise in the application's. On the layout
 * path a missing key throws, while the list-template path tolerates one. Choosing a withdrawal day
 * makes the view model recompute its values and forces the form to lay out again. A second
 * initializer loads the XAML instead and fills the control fields by name lookup.
 */
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.ViewModels;
using TorleLin.UI.CustomUI;
using TorleLin.UI.Views;
using TorleLin.ValueConverters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EftStepOnePage : ContentPage
    {
        /// <summary>
        /// Either InitializeComponent, while it builds the layout, or __InitComponentRuntime,
        /// through name lookup, assigns these control fields, so they stay null until one of those
        /// runs.
        /// </summary>
        private EftStepOnePage pageEftStepOne;
        private StackLayout EftFormStack;
        private StackLayout ProductHeaderStack;
        private CustomListView lstpolicies;
        private Label lblPolicies;
        private StackLayout AccountInfoStack;
        private Label lblBillingMethod;
        private Label lblActualBillingMethod;
        private Label btnRemoveEft;
        private Label lblRoutingNumber;
        private Image helpImage;
        private Entry txtRoutingNumber;
        private Label lblVerifyRoutingNumber;
        private Entry txtVerifyRoutingNumber;
        private Label lblAccountNumber;
        private Entry txtAccountNumber;
        private Label lblVerifyAccountNumber;
        private Entry txtVerifyAccountNumber;
        private Label lblAccountType;
        private Picker ddlAccountType;
        private Label lblWithdrawalDay;
        private Picker ddlWithdrawalDay;
        private Label lblWithdrawalDayWarning;
        private Label lblWithdrawalDayText;
        private StackLayout messageStack;
        private Label lblMessage;
        private StackLayout ButtonStack;
        private CustomButton btnCancel;
        private CustomButton btnContinue;

        /// <summary>
        /// The page needs the policy summary, the EFT type and any existing account info only to
        /// hand them to the view model.
        /// </summary>
        public EftStepOnePage(PolicyAccountSummary policyAccountSummary, EftType eftType, EftSetupAccountInfo eftSetupAccountInfo)
        {
            // This is the code-built layout below, and it must run first so the bound controls
            // exist when the context is attached.
            InitializeComponent();
            // The view model gets this page's Navigation, which is available once the page object
            // exists.
            var viewModel = new EftStepOneViewModel(Navigation, policyAccountSummary, eftType, eftSetupAccountInfo);
            BindingContext = viewModel;
            // Population happens after the context is attached, so property-changed notifications
            // reach controls that are already bound.
            viewModel.PopulateFields();
        }

        /// <summary>
        /// Keys are looked up in the page's own resources first, then in the application resources;
        /// a key found in neither throws.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Theme styles and colors are found here.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Resources is replaced first because later lookups of the converters and
        /// "rowHeaderHeights" read it. The value "15|20" travels as the converter parameter beside
        /// a RowHeight of 15 and a header row of 20. Each (Color) or (Style) cast throws if the
        /// resource has another type. The processing overlay is added to the RelativeLayout after
        /// the scroll view, so it is drawn on top of the form while IsBusy is true. The
        /// ICollection&lt;View&gt; cast allows a plain Add without constraints.
        /// </summary>
        private void InitializeComponent()
        {
            pageEftStepOne = this;

            Resources = new ResourceDictionary
            {
                { "rowHeaderHeights", "15|20" },
                { "listHeightConverter", new ListViewHeightConverter() },
                { "StringtoBoolConverter", new StringtoBoolConverter() }
            };

            this.SetBinding(TitleProperty, "PageDefaultTitle");
            BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor");
            NavigationPage.SetBackButtonTitle(this, "Back");

            // Step name header
            var stepNameLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindResource("LabelSubHeadingLightTextStyle")
            };
            stepNameLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("StepNameText", converter: (IValueConverter)FindResource("StringtoBoolConverter")));
            stepNameLabel.SetBinding(Label.TextProperty, "StepNameText");

            // Product header
            var productIcon = new Image
            {
                HeightRequest = 30d,
                WidthRequest = 30d,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true
            };
            productIcon.SetBinding(Image.SourceProperty, "ProductIcon");

            var productNameLabel = new Label { Style = (Style)FindResource("LabelPolicyIconNameStyle") };
            productNameLabel.SetBinding(Label.TextProperty, "Name");

            var productNumberLabel = new Label { Style = (Style)FindResource("LabelPolicyIconNumberStyle") };
            productNumberLabel.SetBinding(Label.TextProperty, "Number");

            var productTextStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0d
            };
            productTextStack.Children.Add(productNameLabel);
            productTextStack.Children.Add(productNumberLabel);

            ProductHeaderStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10d
            };
            ProductHeaderStack.Children.Add(productIcon);
            ProductHeaderStack.Children.Add(productTextStack);

            // Policies list
            lblPolicies = new Label
            {
                Style = (Style)FindResource("LabelSubHeadingStyle"),
                Text = "Policies"
            };
            Grid.SetRow(lblPolicies, 0);
            Grid.SetColumn(lblPolicies, 0);

            var policiesHeader = new Grid
            {
                Padding = new Thickness(0d),
                BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor"),
                Style = (Style)FindResource("NormalLayoutOptions")
            };
            policiesHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            policiesHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });
            policiesHeader.Children.Add(lblPolicies);

            lstpolicies = new CustomListView
            {
                BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor"),
                DisableScrolling = true,
                HasUnevenRows = false,
                RowHeight = 15,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Header = policiesHeader,
                ItemTemplate = CreatePolicyItemTemplate()
            };
            lstpolicies.SetBinding(VisualElement.HeightRequestProperty,
                new Binding("BillingAccountPolicies",
                    converter: (IValueConverter)FindResource("listHeightConverter"),
                    converterParameter: FindResource("rowHeaderHeights")));
            lstpolicies.SetBinding(ListView.ItemsSourceProperty, "BillingAccountPolicies");

            var policiesStack = new StackLayout();
            policiesStack.SetBinding(VisualElement.IsVisibleProperty, "ShowAccountPolicies");
            policiesStack.Children.Add(lstpolicies);

            // Account information
            var accountInfoLabel = new Label
            {
                Style = (Style)FindResource("LabelLargeBoldStyle"),
                Text = "Account Information"
            };

            lblBillingMethod = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Billing method"
            };
            lblBillingMethod.SetBinding(VisualElement.IsVisibleProperty, "ShowBillingMethod");

            lblActualBillingMethod = new Label
            {
                Style = (Style)FindResource("LabelNormalStyle"),
                Text = "Easy Pay (EFT)"
            };
            lblActualBillingMethod.SetBinding(VisualElement.IsVisibleProperty, "ShowBillingMethod");

            var billingMethodStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            billingMethodStack.SetBinding(VisualElement.IsVisibleProperty, "ShowBillingMethod");
            billingMethodStack.Children.Add(lblActualBillingMethod);

            btnRemoveEft = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = (Style)FindResource("Label_BrandedLinkStyle"),
                Text = "Remove Easy Pay (EFT)"
            };
            btnRemoveEft.SetBinding(VisualElement.IsVisibleProperty, "ShowRemoveEft");
            var removeEftTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            removeEftTap.SetBinding(TapGestureRecognizer.CommandProperty, "RemoveEftCommand");
            btnRemoveEft.GestureRecognizers.Add(removeEftTap);

            lblRoutingNumber = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Routing number"
            };

            helpImage = new Image
            {
                HeightRequest = 30d,
                WidthRequest = 30d,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("Help")
            };
            var helpTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            helpTap.SetBinding(TapGestureRecognizer.CommandProperty, "HelpCommand");
            helpImage.GestureRecognizers.Add(helpTap);

            var routingNumberStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            routingNumberStack.Children.Add(lblRoutingNumber);
            routingNumberStack.Children.Add(helpImage);

            txtRoutingNumber = new Entry
            {
                IsPassword = true,
                Keyboard = Keyboard.Numeric,
                Style = (Style)FindResource("EntryNormalStyle")
            };
            txtRoutingNumber.SetBinding(Entry.PlaceholderProperty, "RoutingNumberPlaceholder");
            txtRoutingNumber.SetBinding(Entry.TextProperty, "RoutingNumber", BindingMode.TwoWay);

            lblVerifyRoutingNumber = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Verify routing number"
            };

            txtVerifyRoutingNumber = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = (Style)FindResource("EntryNormalStyle")
            };
            txtVerifyRoutingNumber.SetBinding(Entry.TextProperty, "VerifyRoutingNumber", BindingMode.TwoWay);

            lblAccountNumber = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Account number"
            };

            txtAccountNumber = new Entry
            {
                IsPassword = true,
                Keyboard = Keyboard.Numeric,
                Style = (Style)FindResource("EntryNormalStyle")
            };
            txtAccountNumber.SetBinding(Entry.PlaceholderProperty, "AccountNumberPlaceholder");
            txtAccountNumber.SetBinding(Entry.TextProperty, "AccountNumber", BindingMode.TwoWay);

            lblVerifyAccountNumber = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Verify account number"
            };

            txtVerifyAccountNumber = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Style = (Style)FindResource("EntryNormalStyle")
            };
            txtVerifyAccountNumber.SetBinding(Entry.TextProperty, "VerifyAccountNumber", BindingMode.TwoWay);

            lblAccountType = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Account type"
            };

            ddlAccountType = new Picker
            {
                BackgroundColor = (Color)FindResource("Color_EntryBackground"),
                TextColor = (Color)FindResource("Color_Text")
            };
            ddlAccountType.SetBinding(Picker.ItemsSourceProperty, "AccountTypes", BindingMode.TwoWay);
            ddlAccountType.SetBinding(Picker.SelectedItemProperty, "SelectedAccountType", BindingMode.TwoWay);

            lblWithdrawalDay = new Label
            {
                Style = (Style)FindResource("LabelNormalLightTextStyle"),
                Text = "Withdrawal day"
            };

            ddlWithdrawalDay = new Picker
            {
                Title = "Withdrawal day",
                BackgroundColor = (Color)FindResource("Color_EntryBackground"),
                TextColor = (Color)FindResource("Color_Text")
            };
            ddlWithdrawalDay.SetBinding(VisualElement.IsEnabledProperty, "WithdrawalDayEnabled");
            ddlWithdrawalDay.SetBinding(Picker.ItemsSourceProperty, "WithdrawlDays", BindingMode.TwoWay);
            ddlWithdrawalDay.SetBinding(Picker.SelectedItemProperty, "SelectedWithdrawalDay", BindingMode.TwoWay);
            ddlWithdrawalDay.Unfocused += OnSelectedWithdrawlDayChanged;

            lblWithdrawalDayWarning = new Label { Style = (Style)FindResource("LabelPolicyCardStatusStyleSmall") };
            lblWithdrawalDayWarning.SetBinding(VisualElement.IsVisibleProperty, "ShowWithdrawalDayWarning");
            lblWithdrawalDayWarning.SetBinding(Label.TextProperty, "WithdrawalDayWarningText");

            lblWithdrawalDayText = new Label { Style = (Style)FindResource("LabelNormalStyle") };
            lblWithdrawalDayText.SetBinding(Label.TextProperty, "WithdrawalDayNote");

            AccountInfoStack = new StackLayout
            {
                Padding = new Thickness(0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            AccountInfoStack.Children.Add(accountInfoLabel);
            AccountInfoStack.Children.Add(lblBillingMethod);
            AccountInfoStack.Children.Add(billingMethodStack);
            AccountInfoStack.Children.Add(btnRemoveEft);
            AccountInfoStack.Children.Add(routingNumberStack);
            AccountInfoStack.Children.Add(txtRoutingNumber);
            AccountInfoStack.Children.Add(lblVerifyRoutingNumber);
            AccountInfoStack.Children.Add(txtVerifyRoutingNumber);
            AccountInfoStack.Children.Add(lblAccountNumber);
            AccountInfoStack.Children.Add(txtAccountNumber);
            AccountInfoStack.Children.Add(lblVerifyAccountNumber);
            AccountInfoStack.Children.Add(txtVerifyAccountNumber);
            AccountInfoStack.Children.Add(lblAccountType);
            AccountInfoStack.Children.Add(ddlAccountType);
            AccountInfoStack.Children.Add(lblWithdrawalDay);
            AccountInfoStack.Children.Add(ddlWithdrawalDay);
            AccountInfoStack.Children.Add(lblWithdrawalDayWarning);
            AccountInfoStack.Children.Add(lblWithdrawalDayText);

            // Messages
            lblMessage = new Label { Style = (Style)FindResource("LabelNormalStyle") };
            lblMessage.SetBinding(Label.TextProperty, "Messages");

            messageStack = new StackLayout
            {
                Padding = new Thickness(0d, 10d, 0d, 5d),
                BackgroundColor = (Color)FindResource("Color_MessageBox"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5d
            };
            messageStack.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Messages", converter: (IValueConverter)FindResource("StringtoBoolConverter")));
            messageStack.Children.Add(lblMessage);

            // Buttons
            btnCancel = new CustomButton
            {
                BackgroundColor = Color.Transparent,
                FontSize = 16d,
                Text = "Cancel",
                TextColor = (Color)FindResource("Color_BrandPrimary")
            };
            btnCancel.SetBinding(Button.CommandProperty, "CancelCommand");
            btnCancel.SetBinding(VisualElement.WidthRequestProperty, "CancelButtonWidth");

            btnContinue = new CustomButton { Style = (Style)FindResource("Button_BrandedNormalStyle") };
            btnContinue.SetBinding(Button.CommandProperty, "ContinueCommand");
            btnContinue.SetBinding(Button.TextProperty, "SubmitButtonText");
            btnContinue.SetBinding(VisualElement.WidthRequestProperty, "CancelButtonWidth");

            ButtonStack = new StackLayout
            {
                Padding = new Thickness(0d, 5d, 0d, 5d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10d
            };
            ButtonStack.Children.Add(btnCancel);
            ButtonStack.Children.Add(btnContinue);

            // Form
            EftFormStack = new StackLayout
            {
                Padding = new Thickness(10d, 15d, 10d, 0d),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 10d
            };
            EftFormStack.Children.Add(stepNameLabel);
            EftFormStack.Children.Add(ProductHeaderStack);
            EftFormStack.Children.Add(policiesStack);
            EftFormStack.Children.Add(AccountInfoStack);
            EftFormStack.Children.Add(messageStack);
            EftFormStack.Children.Add(ButtonStack);

            var scrollView = new ScrollView
            {
                Style = (Style)FindResource("ConstraintsLayoutOptions"),
                Content = EftFormStack
            };

            var processingOverlay = new ProcessingOverlayView
            {
                Style = (Style)FindResource("ConstraintsLayoutOptions")
            };
            processingOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var rootLayout = new RelativeLayout();
            ((System.Collections.Generic.ICollection<View>)rootLayout.Children).Add(scrollView);
            ((System.Collections.Generic.ICollection<View>)rootLayout.Children).Add(processingOverlay);

            Content = rootLayout;
        }


        /// <summary>
        /// Listen for the when the unfocused event triggers on the withdrawl day.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">event args</param>
        public void OnSelectedWithdrawlDayChanged(object sender, FocusEventArgs e)
        {
            // Casts and reassigns the same context; an InvalidCastException is thrown if the page
            // is bound to any other view model.
            BindingContext = (EftStepOneViewModel)BindingContext;
            // This is the same context instance, read back after the reassignment above.
            var viewModel = ((EftStepOneViewModel)BindingContext);

            // The next draft date is worked out again on every withdrawal day change.
            viewModel.SelectedWithdrawalDayChanged();

            // Hiding and showing the form again makes it lay out anew, so controls whose text or
            // visibility changed during the draft date calculation are measured again.
            EftFormStack.IsVisible = false;
            // Setting the value back to true straight after false is what triggers the re-layout.
            // Dropping either line loses it.
            EftFormStack.IsVisible = true;
        }

		/// <summary>
		/// Each named element is fetched by the x:Name used in the XAML, so renaming an element
		/// there requires the matching string here; an unmatched name leaves its field null.
		/// </summary>
		private void __InitComponentRuntime() {
			// The XAML must be loaded before any FindByName call, because the name scope only
			// exists after loading.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TorleLin.Views.EftStepOnePage));
			// The page can be named in its own XAML, so this lookup can return the page itself.
			this.pageEftStepOne = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::TorleLin.Views.EftStepOnePage>(this, "pageEftStepOne");
			// The type argument of each FindByName must match the type the XAML gives that
			// element.
			this.EftFormStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "EftFormStack");
			this.ProductHeaderStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "ProductHeaderStack");
			// The list is the app's CustomListView, not a plain ListView, so the XAML must declare
			// that type under this name.
			this.lstpolicies = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::TorleLin.UI.Views.CustomListView>(this, "lstpolicies");
			this.lblPolicies = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblPolicies");
			this.AccountInfoStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "AccountInfoStack");
			this.lblBillingMethod = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblBillingMethod");
			this.lblActualBillingMethod = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblActualBillingMethod");
			this.btnRemoveEft = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "btnRemoveEft");
			this.lblRoutingNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblRoutingNumber");
			this.helpImage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "helpImage");
			this.txtRoutingNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "txtRoutingNumber");
			this.lblVerifyRoutingNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblVerifyRoutingNumber");
			this.txtVerifyRoutingNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "txtVerifyRoutingNumber");
			this.lblAccountNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblAccountNumber");
			this.txtAccountNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "txtAccountNumber");
			this.lblVerifyAccountNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblVerifyAccountNumber");
			this.txtVerifyAccountNumber = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Entry>(this, "txtVerifyAccountNumber");
			this.lblAccountType = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblAccountType");
			this.ddlAccountType = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "ddlAccountType");
			this.lblWithdrawalDay = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblWithdrawalDay");
			this.ddlWithdrawalDay = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Picker>(this, "ddlWithdrawalDay");
			this.lblWithdrawalDayWarning = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblWithdrawalDayWarning");
			this.lblWithdrawalDayText = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblWithdrawalDayText");
			this.messageStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "messageStack");
			this.lblMessage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblMessage");
			this.ButtonStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "ButtonStack");
			// Both buttons are looked up as CustomButton, so the XAML must declare both under that
			// type.
			this.btnCancel = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::TorleLin.UI.CustomUI.CustomButton>(this, "btnCancel");
			this.btnContinue = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::TorleLin.UI.CustomUI.CustomButton>(this, "btnContinue");
		}

		/// <summary>
		/// Looks a resource key up on this page first, then in the application's resources, so a
		/// page-level entry overrides an app-wide one with the same key. Returns null when neither
		/// dictionary has the key or either dictionary is null, so callers must tolerate null.
		/// </summary>
		private object FindStaticResource(string key) {
			object value;
			if (this.Resources != null && this.Resources.TryGetValue(key, out value)) {
				return value;
			}
			// Unlike FindResource, a key missing at application level yields null here instead of
			// throwing. The row template depends on this and checks each result's type.
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
				return value;
			}
			return null;
		}

		/// <summary>
		/// Builds the row template for the policy list, with the policy name in the left column and
		/// the policy number in the right. Each row binds to "Name" and "PolicyNumber" on its item,
		/// so the list's items must expose those properties.
		/// </summary>
		private DataTemplate CreatePolicyItemTemplate() {
			// The factory runs once for each cell the list creates, so the resource lookups inside
			// it repeat for every row.
			return new DataTemplate(() => {
				// A new grid is built for every cell, so no view is shared between rows.
				var grid = new Grid();
				var background = FindStaticResource("PageDefaultThemeBackgroundColor");
				// The background is applied only when the resource resolves to a Color; a missing
				// key or a value of another type leaves the grid's default background.
				if (background is Color) {
					grid.BackgroundColor = (Color)background;
				}
				// The "as" cast yields null for a missing or non-Style resource, and the grid then
				// stays unstyled.
				grid.Style = FindStaticResource("NormalLayoutOptions") as Style;
				// The single star row fills whatever height the cell gets, which the list fixes at
				// a RowHeight of 15.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
				// Star weights are relative, so 0.80 against 0.50 gives the name column 0.80/1.30,
				// about 62% of the row width, and the number column about 38%.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });

				var lblName = new Label {
					StyleId = "lblName",
					Style = FindStaticResource("LabelDetailsLeftStyle") as Style
				};
				lblName.SetBinding(Label.TextProperty, "Name");
				// Add takes the column before the row, so the name lands in column 0, row 0.
				grid.Children.Add(lblName, 0, 0);

				var lblTextNumber = new Label {
					StyleId = "lblTextNumber",
					Style = FindStaticResource("LabelDetailsLeftStyle") as Style
				};
				// Each row binds PolicyNumber on its list item, while the page header binds Number
				// on the view model.
				lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");
				// The number lands in column 1, the narrower 0.50 star column.
				grid.Children.Add(lblTextNumber, 1, 0);

				// A ViewCell is required to host an arbitrary view as a ListView row.
				return new ViewCell { View = grid };
			});
		}
    }
}
