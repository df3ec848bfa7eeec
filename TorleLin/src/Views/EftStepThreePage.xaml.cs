/*
 * Builds the third EFT setup step screen entirely in code, showing read-only review rows, terms,
 * messages, an authorization checkbox and Cancel/Submit buttons over a busy overlay. Every
 * displayed value comes through bindings to the EftStepThreeViewModel that the constructor creates
 * from the four incoming EFT and account objects. The view model fills its fields only after the
 * visual tree is built. Both checkbox images route taps to the view model's ToggleChecked, and the
 * bound ShowChecked/ShowUnchecked flags pick which image shows. The nested PolicyItemTemplate
 * produces the policy list rows, and resources resolve from the page dictionary first, then the
 * application.
 */
namespace TorleLin.Views
{
    using System;
    using System.Linq;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using TorleLin.Contracts.MyAccount;
    using TorleLin.Models;
    using TorleLin.ViewModels;
    using TorleLin.UI.Views;
    using TorleLin.UI.CustomUI;
    using TorleLin.ValueConverters;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EftStepThreePage : ContentPage
    {
        #region Constructor
        /// <summary>
        /// The four arguments are handed unchanged to the view model; the page keeps no reference
        /// to them itself.
        /// </summary>
        public EftStepThreePage(PolicyAccountSummary policyAccountSummary, EftType eftType, EftSetupAccountInfo eftSetupAccountInfo, EftSetupAuthorizeInfo eftSetupAuthorizeInfo)
        {
            // The binding context is set before InitializeComponent so that every binding created
            // there resolves against this view model.
            var viewModel = new EftStepThreeViewModel(base.Navigation, policyAccountSummary, eftType, eftSetupAccountInfo, eftSetupAuthorizeInfo);
            this.BindingContext = viewModel;
            InitializeComponent();
            // Runs after the tree exists, so values set here flow into controls whose bindings are
            // already attached.
            viewModel.PopulateFields();
        }
        #endregion

        #region Layout

        /// <summary>
        /// These fields hold the named elements, assigned either while InitializeComponent builds
        /// them or by name lookup in __InitComponentRuntime; pageEftStepThree is the page itself.
        /// </summary>
        private EftStepThreePage pageEftStepThree;
        private StackLayout EftFormStack;
        private StackLayout ProductHeaderStack;
        private CustomListView lstpolicies;
        private Label lblPolicies;
        private StackLayout AuthorizeInfoStack;
        private Label lblText;
        private Label lblText2;
        private StackLayout messageStack;
        private Label lblMessage;
        private StackLayout stEftLine0;
        private StackLayout stEftLine1;
        private StackLayout stEftLine2;
        private StackLayout stEftLine3;
        private StackLayout stEftLine4;
        private StackLayout stEftLine5;
        private Image unChecked;
        private Image @checked;
        private StackLayout ButtonStack;
        private CustomButton btnCancel;
        private CustomButton btnContinue;

        /// <summary>
        /// Builds the visual tree of the page.
        /// </summary>
        private void InitializeComponent()
        {
            pageEftStepThree = this;

            // page resources
            Resources = new ResourceDictionary();
            Resources.Add("rowHeaderHeights", "15|20");
            Resources.Add("listHeightConverter", new ListViewHeightConverter());
            Resources.Add("StringtoBoolConverter", new StringtoBoolConverter());

            this.SetBinding(Page.TitleProperty, "PageDefaultTitle");
            BackgroundColor = GetResource<Color>("PageDefaultThemeBackgroundColor");
            NavigationPage.SetBackButtonTitle(this, "Back");

            var relativeLayout = new RelativeLayout();
            var scrollView = new ScrollView();
            scrollView.Style = GetResource<Style>("ConstraintsLayoutOptions");

            EftFormStack = new StackLayout
            {
                Padding = new Thickness(10, 15, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // step name
            var lblStepName = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
            lblStepName.SetBinding(VisualElement.IsVisibleProperty, new Binding("StepNameText", converter: GetResource<IValueConverter>("StringtoBoolConverter")));
            lblStepName.Style = GetResource<Style>("LabelSubHeadingLightTextStyle");
            lblStepName.SetBinding(Label.TextProperty, "StepNameText");
            EftFormStack.Children.Add(lblStepName);

            // product header
            ProductHeaderStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10 };
            var imgProduct = new Image
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30
            };
            imgProduct.SetBinding(Image.SourceProperty, "ProductIcon");
            ProductHeaderStack.Children.Add(imgProduct);

            var productNameStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var lblProductName = new Label { Style = GetResource<Style>("LabelPolicyIconNameStyle") };
            lblProductName.SetBinding(Label.TextProperty, "Name");
            productNameStack.Children.Add(lblProductName);
            var lblProductNumber = new Label { Style = GetResource<Style>("LabelPolicyIconNumberStyle") };
            lblProductNumber.SetBinding(Label.TextProperty, "Number");
            productNameStack.Children.Add(lblProductNumber);
            ProductHeaderStack.Children.Add(productNameStack);
            EftFormStack.Children.Add(ProductHeaderStack);

            // policies
            var policiesStack = new StackLayout();
            policiesStack.SetBinding(VisualElement.IsVisibleProperty, "ShowAccountPolicies");

            lstpolicies = new CustomListView();
            lstpolicies.BackgroundColor = GetResource<Color>("PageDefaultThemeBackgroundColor");
            lstpolicies.DisableScrolling = true;
            lstpolicies.HasUnevenRows = false;
            lstpolicies.SetBinding(VisualElement.HeightRequestProperty, new Binding("BillingAccountPolicies", converter: GetResource<IValueConverter>("listHeightConverter"), converterParameter: GetResource<object>("rowHeaderHeights")));
            lstpolicies.SetBinding(ListView.ItemsSourceProperty, "BillingAccountPolicies");
            lstpolicies.RowHeight = 15;
            lstpolicies.SeparatorColor = Color.Transparent;
            lstpolicies.SeparatorVisibility = SeparatorVisibility.None;
            lstpolicies.VerticalOptions = LayoutOptions.FillAndExpand;

            var policiesHeader = new Grid { Padding = new Thickness(0) };
            policiesHeader.BackgroundColor = GetResource<Color>("PageDefaultThemeBackgroundColor");
            policiesHeader.Style = GetResource<Style>("NormalLayoutOptions");
            policiesHeader.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            policiesHeader.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });
            lblPolicies = new Label();
            Grid.SetRow(lblPolicies, 0);
            Grid.SetColumn(lblPolicies, 0);
            lblPolicies.Style = GetResource<Style>("LabelSubHeadingStyle");
            lblPolicies.Text = "Policies";
            policiesHeader.Children.Add(lblPolicies);
            lstpolicies.Header = policiesHeader;

            var policyTemplateLoader = new PolicyItemTemplate();
            var policyTemplate = new DataTemplate(policyTemplateLoader.LoadDataTemplate);
            policyTemplateLoader.parentValues = new object[] { policyTemplate, lstpolicies, policiesStack, EftFormStack, scrollView, relativeLayout, this };
            policyTemplateLoader.root = this;
            lstpolicies.ItemTemplate = policyTemplate;

            policiesStack.Children.Add(lstpolicies);
            EftFormStack.Children.Add(policiesStack);

            // terms and conditions
            AuthorizeInfoStack = new StackLayout { Spacing = 10 };
            var lblTermsTitle = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Style = GetResource<Style>("LabelSubHeadingLightTextStyle"),
                Text = "Terms and Conditions"
            };
            AuthorizeInfoStack.Children.Add(lblTermsTitle);
            lblText = new Label { Style = GetResource<Style>("LabelNormalLightTextMediumStyle") };
            lblText.SetBinding(Label.TextProperty, "TermsConditionsText");
            AuthorizeInfoStack.Children.Add(lblText);
            lblText2 = new Label { Style = GetResource<Style>("LabelNormalLightTextMediumStyle") };
            lblText2.SetBinding(Label.TextProperty, "TermsConditionsText2");
            AuthorizeInfoStack.Children.Add(lblText2);
            EftFormStack.Children.Add(AuthorizeInfoStack);

            // messages
            messageStack = new StackLayout { Padding = new Thickness(0, 10, 0, 5) };
            messageStack.BackgroundColor = GetResource<Color>("Color_MessageBox");
            messageStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            messageStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Messages", converter: GetResource<IValueConverter>("StringtoBoolConverter")));
            messageStack.Orientation = StackOrientation.Vertical;
            messageStack.Spacing = 5;
            messageStack.VerticalOptions = LayoutOptions.StartAndExpand;
            lblMessage = new Label { Style = GetResource<Style>("LabelNormalStyle") };
            lblMessage.SetBinding(Label.TextProperty, "Messages");
            messageStack.Children.Add(lblMessage);
            EftFormStack.Children.Add(messageStack);

            // insured name
            stEftLine0 = NewEftLine();
            var lblNameCaption = NewEftCaption("Insured name");
            stEftLine0.Children.Add(lblNameCaption);
            var lblNameValue = NewEftValue("UserName");
            lblNameValue.HorizontalTextAlignment = TextAlignment.End;
            stEftLine0.Children.Add(lblNameValue);
            EftFormStack.Children.Add(stEftLine0);

            // insured address
            stEftLine1 = NewEftLine();
            stEftLine1.SetBinding(VisualElement.IsVisibleProperty, new Binding("Address", converter: GetResource<IValueConverter>("StringtoBoolConverter")));
            var lblAddressCaption = NewEftCaption("Insured address");
            stEftLine1.Children.Add(lblAddressCaption);
            var lblAddressValue = NewEftValue("Address");
            lblAddressValue.HorizontalTextAlignment = TextAlignment.End;
            stEftLine1.Children.Add(lblAddressValue);
            EftFormStack.Children.Add(stEftLine1);

            // routing number
            stEftLine2 = NewEftLine();
            stEftLine2.Children.Add(NewEftCaption("Routing number"));
            stEftLine2.Children.Add(NewEftValue("RoutingNumber"));
            EftFormStack.Children.Add(stEftLine2);

            // account number
            stEftLine3 = NewEftLine();
            stEftLine3.Children.Add(NewEftCaption("Account number"));
            stEftLine3.Children.Add(NewEftValue("AccountNumber"));
            EftFormStack.Children.Add(stEftLine3);

            // account type
            stEftLine4 = NewEftLine();
            stEftLine4.Children.Add(NewEftCaption("Account type"));
            stEftLine4.Children.Add(NewEftValue("AccountType"));
            EftFormStack.Children.Add(stEftLine4);

            // withdrawal day
            stEftLine5 = NewEftLine();
            var lblWithdrawalCaption = NewEftCaption(null);
            lblWithdrawalCaption.SetBinding(Label.TextProperty, "WithdrawalDayLabel");
            stEftLine5.Children.Add(lblWithdrawalCaption);
            stEftLine5.Children.Add(NewEftValue("WithdrawalDay"));
            EftFormStack.Children.Add(stEftLine5);

            // authorization checkbox
            var authorizeStack = new StackLayout
            {
                Padding = new Thickness(0, 10, 0, 0),
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            var checkboxStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal
            };

            unChecked = new Image { HeightRequest = 25, HorizontalOptions = LayoutOptions.End };
            unChecked.SetBinding(VisualElement.IsVisibleProperty, "ShowUnchecked");
            unChecked.Style = GetResource<Style>("Unchecked");
            unChecked.VerticalOptions = LayoutOptions.Start;
            unChecked.WidthRequest = 25;
            var uncheckedTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            uncheckedTap.Tapped += Checked_OnTapped;
            unChecked.GestureRecognizers.Add(uncheckedTap);
            checkboxStack.Children.Add(unChecked);

            @checked = new Image { HeightRequest = 25, HorizontalOptions = LayoutOptions.End };
            @checked.SetBinding(VisualElement.IsVisibleProperty, "ShowChecked");
            @checked.Style = GetResource<Style>("Checked");
            @checked.VerticalOptions = LayoutOptions.Start;
            @checked.WidthRequest = 25;
            var checkedTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            checkedTap.Tapped += Unchecked_OnTapped;
            @checked.GestureRecognizers.Add(checkedTap);
            checkboxStack.Children.Add(@checked);

            var lblAuthorize = new Label { Style = GetResource<Style>("LabelMediumStyle") };
            lblAuthorize.SetBinding(Label.TextProperty, "AuthorizeText");
            lblAuthorize.VerticalTextAlignment = TextAlignment.Center;
            checkboxStack.Children.Add(lblAuthorize);

            authorizeStack.Children.Add(checkboxStack);
            EftFormStack.Children.Add(authorizeStack);

            // buttons
            ButtonStack = new StackLayout
            {
                Padding = new Thickness(0, 5, 0, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };

            btnCancel = new CustomButton();
            btnCancel.BackgroundColor = Color.Transparent;
            btnCancel.SetBinding(Button.CommandProperty, "CancelCommand");
            btnCancel.FontSize = 16;
            btnCancel.Text = "Cancel";
            btnCancel.TextColor = GetResource<Color>("Color_BrandPrimary");
            btnCancel.SetBinding(VisualElement.WidthRequestProperty, "CancelButtonWidth");
            ButtonStack.Children.Add(btnCancel);

            btnContinue = new CustomButton();
            btnContinue.SetBinding(Button.CommandProperty, "ContinueCommand");
            btnContinue.DisabledStyle = GetResource<Style>("Button_BrandedNormalDisabledStyle");
            btnContinue.SetBinding(VisualElement.IsEnabledProperty, "SubmitButtonEnabled");
            btnContinue.ReEnabledStyle = GetResource<Style>("Button_BrandedNormalStyle");
            btnContinue.Style = GetResource<Style>("Button_BrandedNormalStyle");
            btnContinue.Text = "Submit";
            btnContinue.SetBinding(VisualElement.WidthRequestProperty, "CancelButtonWidth");
            ButtonStack.Children.Add(btnContinue);

            EftFormStack.Children.Add(ButtonStack);

            scrollView.Content = EftFormStack;
            ((System.Collections.Generic.ICollection<View>)relativeLayout.Children).Add(scrollView);

            // processing overlay
            var processingOverlay = new ProcessingOverlayView();
            processingOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            processingOverlay.Style = GetResource<Style>("ConstraintsLayoutOptions");
            ((System.Collections.Generic.ICollection<View>)relativeLayout.Children).Add(processingOverlay);

            Content = relativeLayout;
        }

        /// <summary>
        /// Creates a horizontal line of the EFT details.
        /// </summary>
        private StackLayout NewEftLine()
        {
            // Each detail line fills the width; the caption's StartAndExpand and the value's
            // EndAndExpand push the two labels to opposite edges.
            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
        }

        /// <summary>
        /// Creates the caption label of an EFT detail line.
        /// </summary>
        private Label NewEftCaption(string text)
        {
            var caption = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
            caption.Style = GetResource<Style>("LabelNormalStyle");
            // A null caption leaves Text unset so a binding applied afterwards can supply it, as
            // the withdrawal-day line does with WithdrawalDayLabel.
            if (text != null)
            {
                caption.Text = text;
            }
            // The light text color is set after the style, so it overrides any text color the
            // style assigns.
            caption.TextColor = GetResource<Color>("Color_TextLight");
            caption.VerticalOptions = LayoutOptions.StartAndExpand;
            return caption;
        }

        /// <summary>
        /// Creates the value label of an EFT detail line bound to the given path.
        /// </summary>
        private Label NewEftValue(string path)
        {
            var value = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
            value.Style = GetResource<Style>("LabelMediumStyle");
            // The path names a view model property, for example "RoutingNumber" or "AccountType".
            value.SetBinding(Label.TextProperty, path);
            value.VerticalOptions = LayoutOptions.StartAndExpand;
            return value;
        }

        /// <summary>
        /// Looks a resource up in the page resources, then in the application resources.
        /// </summary>
        private T GetResource<T>(string key)
        {
            // Only the three entries added in InitializeComponent live in the page dictionary;
            // styles and colors such as "LabelNormalStyle" fall through to the application
            // resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (T)value;
            }
            return (T)Application.Current.Resources[key];
        }

        #endregion

        #region Normal Page Life Cycle Events

        /// <summary>
        /// The on appearing.
        /// </summary>
        protected override void OnAppearing()
        {
            // The handler is attached on every appearance and removed in OnDisappearing, so
            // repeated navigation back to the page keeps a single subscription.
            try
            {
                // Add the IsBusy event to the ViewModel
                var viewModel = (EftStepThreeViewModel)this.BindingContext;

                // add the handler for the IsBusy Event
                viewModel.PropertyChanged += PageIsBusy;

                // Call the base
                base.OnAppearing();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// The on disappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Remove the IsBusy event from the ViewModel
            var viewModel = (EftStepThreeViewModel)this.BindingContext;
            // Mirrors the subscription in OnAppearing; the binding context is assumed to still be
            // the same view model instance.
            viewModel.PropertyChanged -= PageIsBusy;

            // Call the base
            base.OnDisappearing();
        }

        #endregion

        #region Visual Presentation Specific Events

        #region Checked

        /// <summary>
        /// Checked The on tapped.
        /// </summary>
        void Checked_OnTapped(object sender, EventArgs e)
        {
            // Exceptions are logged through the application's Log instead of escaping the gesture
            // callback.
            try
            {
                // The tap on the unchecked image lands here; the view model flips its state and
                // the ShowChecked/ShowUnchecked bindings swap which image is visible.
                var viewModel = (EftStepThreeViewModel)this.BindingContext;

                // Checkbox state is UnChecked, so change to Checked
                viewModel.ToggleChecked();

            }
            catch (Exception ex)
            {
                (Application.Current as App).Log.Log(ex);
            }

        }


        #endregion

        #region UnChecked

        /// <summary>
        /// Unchecked The on tapped.
        /// </summary>
        void Unchecked_OnTapped(object sender, EventArgs e)
        {
            // Same path as Checked_OnTapped from the other image, since the view model toggles
            // rather than setting an explicit value.
            try
            {
                var viewModel = (EftStepThreeViewModel)this.BindingContext;

                // Checkbox state is Checked, so change to UnChecked
                viewModel.ToggleChecked();
            
            }
            catch (Exception ex)
            {
                (Application.Current as App).Log.Log(ex);
            }

        }


        #endregion


        #region Overlay is busy event
        #endregion

        #endregion

        #region Binding Events

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reacts only to IsBusy notifications; the overlay's own visibility is already bound to
        /// IsBusy directly.
        /// </summary>
        void PageIsBusy(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EftStepThreeViewModel.IsBusy))
            {
                var viewModel = (EftStepThreeViewModel)this.BindingContext;
            }

        }


        #endregion

        /// <summary>
        /// Loads the page's XAML and then binds each field to the element with the matching x:Name,
        /// so every name string here must match the markup exactly.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TorleLin.Views.EftStepThreePage));
            this.pageEftStepThree = this.FindByName<global::TorleLin.Views.EftStepThreePage> ("pageEftStepThree");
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
            // The field needs the @ prefix because checked is a C# keyword, while the lookup name
            // is plain "checked".
            this.@checked = this.FindByName<global::Xamarin.Forms.Image> ("checked");
            this.ButtonStack = this.FindByName<global::Xamarin.Forms.StackLayout> ("ButtonStack");
            this.btnCancel = this.FindByName<global::TorleLin.UI.CustomUI.CustomButton> ("btnCancel");
            this.btnContinue = this.FindByName<global::TorleLin.UI.CustomUI.CustomButton> ("btnContinue");
        }

        /// <summary>
        /// Supplies the list's DataTemplate factory; InitializeComponent sets root and parentValues
        /// before assigning the template to lstpolicies.
        /// </summary>
        internal sealed class PolicyItemTemplate
        {
            /// <summary>
            /// Holds, in order, the template, list, policies stack, form stack, scroll view,
            /// relative layout and page.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// The first dictionary FindResource consults.
            /// </summary>
            internal ContentPage root;

            /// <summary>
            /// Invoked by the DataTemplate each time a cell is created, so every row gets its own
            /// grid and labels.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    BackgroundColor = (Color)FindResource("PageDefaultThemeBackgroundColor"),
                    Style = (Style)FindResource("NormalLayoutOptions")
                };
                // A single star row fills the fixed 15-unit RowHeight that the list sets.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                // Star widths 0.80 and 0.50 split the row about 62% to 38%, since 0.80/1.30 is
                // roughly 0.62.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.80, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });

                var lblName = new Label
                {
                    StyleId = "lblName",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblName, 0);
                Grid.SetColumn(lblName, 0);
                // The binding source is each item of BillingAccountPolicies, not the page's view
                // model.
                lblName.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(lblName);

                var lblTextNumber = new Label
                {
                    StyleId = "lblTextNumber",
                    Style = (Style)FindResource("LabelDetailsLeftStyle")
                };
                Grid.SetRow(lblTextNumber, 0);
                Grid.SetColumn(lblTextNumber, 1);
                // Shows each policy item's PolicyNumber in the right-hand column.
                lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");
                grid.Children.Add(lblTextNumber);

                // Wrapping the grid in a ViewCell is what ListView expects from its item template.
                return new ViewCell { View = grid };
            }

            /// <summary>
            /// Unlike GetResource, a key found in neither dictionary returns null instead of
            /// throwing, so callers that cast to a value type such as Color would fail there.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                // The return value of TryGetValue is ignored; on a miss the out value is left
                // null.
                Application.Current.Resources.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
