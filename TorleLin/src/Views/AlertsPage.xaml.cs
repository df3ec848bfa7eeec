/*
 * Builds the alert preferences page in code. The page holds an e-mail section, an SMS section with
 * a verification warning, two information links, an update button and a busy overlay, all placed
 * in a RelativeLayout. Every label text, checked state, visibility and command is a binding by
 * property name, so nothing resolves until a view model is the BindingContext. The constructor
 * that takes a UserProfile supplies an AlertsViewModel, while the parameterless one only builds
 * the layout. FindResource supplies styles, colors and the converter.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorleLin.UI.CustomUI;
using TorleLin.UI.Views;
using Rg.Plugins.Popup.Services;
using TorleLin.ValueConverters;


using TorleLin.Contracts.MyAccount;

using TorleLin.Helpers;
using TorleLin.ViewModels;
using TorleLin.Views.Partial;

namespace TorleLin.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsPage : ContentPage
    {
        /// <summary>
        /// Holds the view model the page is bound to; only the profile constructor assigns it.
        /// </summary>
        AlertsViewModel alertsViewModel;

        /// <summary>
        /// The page needs the signed-in customer's profile; the view model receives it along with
        /// this page's Navigation.
        /// </summary>
        public AlertsPage(UserProfile userProfile)
        {
            InitializeComponent();
            // The view model receives this page's Navigation, so it pushes and pops on this page's
            // stack.
            alertsViewModel = new AlertsViewModel(Navigation, userProfile);
            // BindingContext is set after the view model exists so XAML bindings resolve against
            // it, not against a null context.
            this.BindingContext = alertsViewModel;
        }

        /// <summary>
        /// InitializeComponent points this at the page itself; the other fields keep the controls
        /// it builds so they can be reached after layout.
        /// </summary>
        private AlertsPage pageAlerts;
        private Label lblSelectAllEmails;
        private StackLayout stkEmailAlerts;
        private CustomCheckbox chkMyBillEmail;
        private CustomCheckbox chkPaymentReminderEmail;
        private CustomCheckbox chkPaymentReceivedEmail;
        private CustomCheckbox chkMarketingBenefitsEmail;
        private CustomCheckbox chkMarketingNewsEmail;
        private CustomCheckbox chkMarketingTipsEmail;
        private Label lblSelectAllTexts;
        private StackLayout stkTextWarning;
        private StackLayout stkTextAlert;
        private Image imgTextAlerts;
        private Label lblTextVerifyInstructions;
        private StackLayout stkTextAlerts;
        private CustomCheckbox chkMyBillText;
        private CustomCheckbox chkPaymentReminderText;
        private CustomCheckbox chkPaymentReceivedText;
        private CustomCheckbox chkPolicyCancelText;
        private CustomCheckbox chkClaimsStatusText;
        private Label notificationsInfoLink;
        private Label privacyAndTermsLink;
        private CustomButton btnSubmit;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertsPage" /> class.
        /// </summary>
        public AlertsPage()
        {
            // No BindingContext is set here, so every binding stays unresolved until a caller
            // assigns one.
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the page layout and its bindings.
        /// </summary>
        private void InitializeComponent()
        {
            this.pageAlerts = this;
            this.Resources = new ResourceDictionary
            {
                { "InverseBoolConverter", new InverseBoolConverter() }
            };

            this.SetBinding(Page.TitleProperty, "PageDefaultTitle");
            this.BackgroundColor = this.FindResource<Color>("PageDefaultThemeBackgroundColor");
            NavigationPage.SetBackButtonTitle(this, "Back");

            // Emails header
            var emailsHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = this.FindResource<Style>("LabelLargeBoldStyle"),
                Text = "Emails"
            };

            this.lblSelectAllEmails = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Style = this.FindResource<Style>("Label_BrandedLinkStyle"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            this.lblSelectAllEmails.SetBinding(VisualElement.IsVisibleProperty, "ShowSelectAllEmails");
            this.lblSelectAllEmails.SetBinding(Label.TextProperty, "SelectAllEmailsText");
            this.AddTapCommand(this.lblSelectAllEmails, "SelectAllEmailsCommand");

            var emailsHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            emailsHeader.Children.Add(emailsHeaderLabel);
            emailsHeader.Children.Add(this.lblSelectAllEmails);

            // Email alerts
            var paymentHeaderLabel = new Label
            {
                Style = this.FindResource<Style>("LabelLargeBoldStyle"),
                Text = "Regarding my payment"
            };

            this.chkMyBillEmail = this.CreateCheckbox("BillingAlertsLabelText", "MyBillEmailCommand", "ShowCheckedBillingAlertEmail");
            this.chkPaymentReminderEmail = this.CreateCheckbox("PaymentReminderLabelText", "PaymentReminderEmailCommand", "ShowCheckedPaymentReminderEmail");
            this.chkPaymentReceivedEmail = this.CreateCheckbox("PaymentReceivedLabelText", "PaymentReceivedEmailCommand", "ShowCheckedPaymentReceivedEmail");

            var marketingHeaderLabel = new Label { Style = this.FindResource<Style>("LabelLargeBoldStyle") };
            marketingHeaderLabel.SetBinding(Label.TextProperty, "MarketingHeaderLabel", BindingMode.OneTime);

            this.chkMarketingBenefitsEmail = this.CreateCheckbox("MarketingBenefitsLabelText", "MarketingBenefitsEmailCommand", "ShowCheckedBenefitsEmail");
            this.chkMarketingNewsEmail = this.CreateCheckbox("MarketingNewsLabelText", "MarketingNewsEmailCommand", "ShowCheckedNewsEmail");
            this.chkMarketingTipsEmail = this.CreateCheckbox("MarketingTipsLabelText", "MarketingTipsEmailCommand", "ShowCheckedTipsEmail");

            this.stkEmailAlerts = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = this.FindResource<Color>("Color_EntryBackground"),
                Spacing = 10
            };
            this.stkEmailAlerts.Children.Add(paymentHeaderLabel);
            this.stkEmailAlerts.Children.Add(this.chkMyBillEmail);
            this.stkEmailAlerts.Children.Add(this.chkPaymentReminderEmail);
            this.stkEmailAlerts.Children.Add(this.chkPaymentReceivedEmail);
            this.stkEmailAlerts.Children.Add(marketingHeaderLabel);
            this.stkEmailAlerts.Children.Add(this.chkMarketingBenefitsEmail);
            this.stkEmailAlerts.Children.Add(this.chkMarketingNewsEmail);
            this.stkEmailAlerts.Children.Add(this.chkMarketingTipsEmail);

            // Texts header
            var textsHeaderLabel = new Label
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = this.FindResource<Style>("LabelLargeBoldStyle"),
                Text = "SMS Texts"
            };

            this.lblSelectAllTexts = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                Style = this.FindResource<Style>("Label_BrandedLinkStyle"),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            this.lblSelectAllTexts.SetBinding(VisualElement.IsVisibleProperty, "ShowSelectAllTexts");
            this.lblSelectAllTexts.SetBinding(Label.TextProperty, "SelectAllTextsText");
            this.AddTapCommand(this.lblSelectAllTexts, "SelectAllTextsCommand");

            var textsHeader = new StackLayout { Orientation = StackOrientation.Horizontal };
            textsHeader.Children.Add(textsHeaderLabel);
            textsHeader.Children.Add(this.lblSelectAllTexts);

            // Text verification warning
            this.imgTextAlerts = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                Style = this.FindResource<Style>("SmallWarning"),
                VerticalOptions = LayoutOptions.Start
            };

            this.lblTextVerifyInstructions = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = this.FindResource<Style>("LabelNormalStyle"),
                Text = "Please verify your mobile number on the Profile tab before enrolling in text alerts."
            };

            this.stkTextAlert = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            this.stkTextAlert.Children.Add(this.imgTextAlerts);
            this.stkTextAlert.Children.Add(this.lblTextVerifyInstructions);

            this.stkTextWarning = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 10,
                VerticalOptions = LayoutOptions.Start
            };
            this.stkTextWarning.SetBinding(VisualElement.IsVisibleProperty, "ShowTextVerifyInstructions");
            this.stkTextWarning.Children.Add(this.stkTextAlert);

            // Text alerts
            this.chkMyBillText = this.CreateCheckbox("BillingAlertsLabelText", "BillingAlertsTextCommand", "ShowCheckedBillingAlertText");
            this.chkPaymentReminderText = this.CreateCheckbox("PaymentReminderLabelText", "PaymentReminderTextCommand", "ShowCheckedPaymentReminderText");
            this.chkPaymentReceivedText = this.CreateCheckbox("PaymentReceivedLabelText", "PaymentReceivedTextCommand", "ShowCheckedPaymentReceivedText");
            this.chkPolicyCancelText = this.CreateCheckbox("PolicyCancelLabelText", "PolicyCancelTextCommand", "ShowCheckedPolicyCancelText");
            this.chkClaimsStatusText = this.CreateCheckbox("ClaimsStatusLabelText", "ClaimsStatusTextCommand", "ShowCheckedClaimsStatusText");
            this.chkClaimsStatusText.SetBinding(VisualElement.IsVisibleProperty, "ClaimsTextPreferenceEnabled");

            this.stkTextAlerts = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = this.FindResource<Color>("Color_EntryBackground"),
                Spacing = 10
            };
            this.stkTextAlerts.SetBinding(VisualElement.IsEnabledProperty, "EnableTextAlerts");
            this.stkTextAlerts.SetBinding(VisualElement.OpacityProperty, "TextStackOpacity");
            this.stkTextAlerts.Children.Add(this.chkMyBillText);
            this.stkTextAlerts.Children.Add(this.chkPaymentReminderText);
            this.stkTextAlerts.Children.Add(this.chkPaymentReceivedText);
            this.stkTextAlerts.Children.Add(this.chkPolicyCancelText);
            this.stkTextAlerts.Children.Add(this.chkClaimsStatusText);

            // Information links
            this.notificationsInfoLink = this.CreateInfoLabel("NotificationsInfoText");
            this.privacyAndTermsLink = this.CreateInfoLabel("PrivacyAndTermsText");

            var linksStack = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            linksStack.Children.Add(this.notificationsInfoLink);
            linksStack.Children.Add(this.privacyAndTermsLink);

            var contentStack = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentStack.Children.Add(emailsHeader);
            contentStack.Children.Add(this.stkEmailAlerts);
            contentStack.Children.Add(textsHeader);
            contentStack.Children.Add(this.stkTextWarning);
            contentStack.Children.Add(this.stkTextAlerts);
            contentStack.Children.Add(linksStack);

            var scrollView = new ScrollView { Content = contentStack };

            // Submit button
            this.btnSubmit = new CustomButton
            {
                Style = this.FindResource<Style>("Button_BrandedNormalStyle"),
                Text = "Update settings"
            };
            this.btnSubmit.SetBinding(Button.CommandProperty, "SubmitCommand");

            var submitStack = new StackLayout
            {
                Padding = new Thickness(30, 5, 30, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            submitStack.SetBinding(VisualElement.IsVisibleProperty, "SubmitButtonEnabled");
            submitStack.Children.Add(this.btnSubmit);

            var mainStack = new StackLayout { Style = this.FindResource<Style>("ConstraintsLayoutOptions") };
            mainStack.Children.Add(scrollView);
            mainStack.Children.Add(submitStack);

            var processingOverlay = new ProcessingOverlayView { Style = this.FindResource<Style>("ConstraintsLayoutOptions") };
            processingOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var relativeLayout = new RelativeLayout();
            ((ICollection<View>)relativeLayout.Children).Add(mainStack);
            ((ICollection<View>)relativeLayout.Children).Add(processingOverlay);

            this.Content = relativeLayout;
        }

        /// <summary>
        /// All three paths are bindings against the page's BindingContext, so they resolve only
        /// once that context is set.
        /// </summary>
        private CustomCheckbox CreateCheckbox(string labelTextPath, string commandPath, string checkedPath)
        {
            var checkbox = new CustomCheckbox();
            // Resolves from the page dictionary, so the Resources assignment at the start of
            // InitializeComponent must run before any checkbox is built.
            var inverseBoolConverter = this.FindResource<IValueConverter>("InverseBoolConverter");

            checkbox.SetBinding(CustomCheckbox.CheckBoxLabelTextProperty, labelTextPath);
            checkbox.SetBinding(CustomCheckbox.CheckedChangedCommandProperty, commandPath);
            checkbox.SetBinding(CustomCheckbox.ShowCheckedBoxProperty, checkedPath);
            // Bound to the inverse of the same path, so exactly one of the checked and unchecked
            // boxes shows for any bool value.
            checkbox.SetBinding(CustomCheckbox.ShowUnCheckedBoxProperty, new Binding(checkedPath, converter: inverseBoolConverter));

            return checkbox;
        }

        /// <summary>
        /// Builds one small, light-colored information line.
        /// </summary>
        private Label CreateInfoLabel(string formattedTextPath)
        {
            var label = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                Style = this.FindResource<Style>("LabelSmallTextStyle"),
                TextColor = this.FindResource<Color>("Color_TextLight"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Binds FormattedText rather than Text, so the source property must supply a
            // FormattedString.
            label.SetBinding(Label.FormattedTextProperty, formattedTextPath);

            return label;
        }

        /// <summary>
        /// Used for the two select-all labels, which have no command of their own.
        /// </summary>
        private void AddTapCommand(View view, string commandPath)
        {
            // Fires on a single tap; the command comes from the BindingContext path.
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tapGesture);
        }

        /// <summary>
        /// Looks up the page's own resources first, then the application's. If neither has the key,
        /// value stays null: a reference type T comes back as null, but unboxing null to a value
        /// type such as Color throws.
        /// </summary>
        private T FindResource<T>(string key)
        {
            object value;
            // Resources may be null if this runs before the page dictionary is assigned.
            if (this.Resources != null && this.Resources.TryGetValue(key, out value))
            {
                // A stored value of another type makes this cast throw InvalidCastException; no
                // conversion is tried.
                return (T)value;
            }

            // Most style and color keys on this page come from here, since the page dictionary
            // holds only the converter.
            Application.Current.Resources.TryGetValue(key, out value);
            return (T)value;
        }
    }
}
