/*
 * Builds the policy list page in code and routes card taps to the view model. InitializeComponent
 * creates four claims contact sections whose visibility and tap commands bind to view model paths.
 * It also creates a list whose item and footer cells come from the nested template loaders, and a
 * busy overlay drawn over everything. It then registers each field by name in the page's scope.
 * The constructor assigns the binding context only after this tree exists, so every path set
 * during construction resolves at that point. A tap on a card sends the policy number to the view
 * model, and list selections are cleared so no row stays highlighted.
 */
using System;
using System.Collections.Generic;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;
using TorleLin.UI.Views;
using TorleLin.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TorleLin.Views
{
    public partial class PolicyListPage : ContentPage
    {
        /// <summary>
        /// Kept as a field so the card tap handler can forward the tapped policy number to this
        /// same view model.
        /// </summary>
        private readonly PolicyListViewModel policyListViewModel;
        private PolicyListPage pagePolicyPage;
        private StackLayout ClaimsNumberStack;
        private Label lblRoadside, lblRoadsidePhoneText2, lblRoadsidePhone;
        private Label lblLoss, lblLossPhoneText2, lblLossPhone, lblLossPhoneText3, lblLossLinkLeadingText, lblLossLinkText;
        private Label lblGlass, lblGlassText2, lblGlassPhone, lblGlassText3, lblGlassClaimLeadingText, lblGlassClaimLinkText;
        private Label lblLife, lblLifeText, lblLifeText2, lblLifePhone, lblLifeText3;
        private CustomListView lsPolicies;

        public PolicyListPage(List<PolicyAccountSummary> policies, PolicyListPageDisplayType displayType)
        {
            // This runs before the binding context exists. The bindings it sets stay unresolved
            // until BindingContext is assigned on the next lines.
            InitializeComponent();
            policyListViewModel = new PolicyListViewModel(Navigation, policies, displayType);
            BindingContext = policyListViewModel;
            policyListViewModel.PopulateFields();
        }

        /// <summary>
        /// Every card's tap recognizer subscribes to this handler through the template's root. Its
        /// Parameter comes from the card's Number binding and must be non-null for ToString to
        /// succeed.
        /// </summary>
        private async void OnTapGestureRecognizerTapped(object sender, EventArgs eventArgs)
        {
            lsPolicies.SelectedItem = null;
            await policyListViewModel.ItemSelected(((TappedEventArgs)eventArgs).Parameter.ToString());
        }

        /// <summary>
        /// Selection is reset as soon as it happens, so taps are handled only through the card
        /// recognizers.
        /// </summary>
        private void listItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            lsPolicies.SelectedItem = null;
        }

        /// <summary>
        /// Overlay goes into rlFooter after mainStack so it draws on top. RegisterNames runs last
        /// because it reads every field assigned above.
        /// </summary>
        private void InitializeComponent()
        {
            pagePolicyPage = this;
            this.SetBinding(Page.TitleProperty, "PageDefaultTitle");
            BackgroundColor = (Color)FindStaticResource("PageDefaultThemeBackgroundColor");
            NavigationPage.SetBackButtonTitle(this, "Back");

            // Roadside assistance
            lblRoadside = CreateLabel("RoadsideVisible", "LabelLargeBoldStyle");
            lblRoadside.Text = "Roadside Assistance";

            lblRoadsidePhoneText2 = CreateLabel("RoadsideVisible", "LabelNormalLightTextMediumStyle", true);
            lblRoadsidePhoneText2.Text = "Call ";

            lblRoadsidePhone = CreateLabel("RoadsideVisible", "Label_BrandedLinkMediumStyle");
            lblRoadsidePhone.SetBinding(Label.TextProperty, "RoadsideNumber");

            var roadsidePhoneRow = CreateRow("RoadsideVisible", StackOrientation.Horizontal, "RoadsideTapped");
            roadsidePhoneRow.Children.Add(lblRoadsidePhoneText2);
            roadsidePhoneRow.Children.Add(lblRoadsidePhone);

            var roadsideSection = CreateSection("RoadsideVisible");
            roadsideSection.Children.Add(lblRoadside);
            roadsideSection.Children.Add(roadsidePhoneRow);

            // Loss reporting
            lblLoss = CreateLabel("ShowClaimsContactNumbers", "LabelLargeBoldStyle");
            lblLoss.Text = "24-Hour Loss Reporting Center";

            lblLossPhoneText2 = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblLossPhoneText2.Text = "Call ";

            lblLossPhone = CreateLabel("ShowClaimsContactNumbers", "Label_BrandedLinkMediumStyle");
            lblLossPhone.SetBinding(Label.TextProperty, "LossReportingNumber");

            lblLossPhoneText3 = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblLossPhoneText3.Text = ", or";

            var lossPhoneRow = CreateRow("ShowClaimsContactNumbers", StackOrientation.Horizontal, "LossReportingTapped");
            lossPhoneRow.Children.Add(lblLossPhoneText2);
            lossPhoneRow.Children.Add(lblLossPhone);
            lossPhoneRow.Children.Add(lblLossPhoneText3);

            lblLossLinkLeadingText = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblLossLinkLeadingText.SetBinding(Label.TextProperty, "WebsiteLinkLeadingText");

            lblLossLinkText = CreateLabel("ShowClaimsContactNumbers", "Label_BrandedLinkMediumStyle", true);
            lblLossLinkText.SetBinding(Label.TextProperty, "WebsiteLinkText");

            var lossLinkRow = CreateRow("ShowClaimsContactNumbers", StackOrientation.Vertical, "WebsiteCommand");
            lossLinkRow.Children.Add(lblLossLinkLeadingText);
            lossLinkRow.Children.Add(lblLossLinkText);

            var lossSection = CreateSection("ShowClaimsContactNumbers");
            lossSection.Children.Add(lblLoss);
            lossSection.Children.Add(lossPhoneRow);
            lossSection.Children.Add(lossLinkRow);

            // Auto glass claims
            lblGlass = CreateLabel("ShowClaimsContactNumbers", "LabelLargeBoldStyle");
            lblGlass.Text = "Auto Glass Claims";

            lblGlassText2 = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblGlassText2.Text = "Call ";

            lblGlassPhone = CreateLabel("ShowClaimsContactNumbers", "Label_BrandedLinkMediumStyle", true);
            lblGlassPhone.SetBinding(Label.TextProperty, "GlassClaimNumber");

            lblGlassText3 = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblGlassText3.Text = ", or";

            var glassPhoneRow = CreateRow("ShowClaimsContactNumbers", StackOrientation.Horizontal, "GlassClaimTapped");
            glassPhoneRow.Children.Add(lblGlassText2);
            glassPhoneRow.Children.Add(lblGlassPhone);
            glassPhoneRow.Children.Add(lblGlassText3);

            lblGlassClaimLeadingText = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblGlassClaimLeadingText.SetBinding(Label.TextProperty, "GlassClaimLeadingText");

            lblGlassClaimLinkText = CreateLabel("ShowClaimsContactNumbers", "Label_BrandedLinkMediumStyle", true);
            lblGlassClaimLinkText.SetBinding(Label.TextProperty, "GlassClaimLinkText");

            var glassLinkRow = CreateRow("ShowClaimsContactNumbers", StackOrientation.Horizontal, "GlassClaimCommand");
            glassLinkRow.Children.Add(lblGlassClaimLeadingText);
            glassLinkRow.Children.Add(lblGlassClaimLinkText);

            var glassSection = CreateSection("ShowClaimsContactNumbers");
            glassSection.Children.Add(lblGlass);
            glassSection.Children.Add(glassPhoneRow);
            glassSection.Children.Add(glassLinkRow);

            // Life claims
            lblLife = CreateLabel("ShowClaimsContactNumbers", "LabelLargeBoldStyle");
            lblLife.Text = "Life Claims";

            lblLifeText = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle");
            lblLifeText.Text = "Contact your agent, or";

            lblLifeText2 = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblLifeText2.Text = "Call Brameren Life at ";

            lblLifePhone = CreateLabel("ShowClaimsContactNumbers", "Label_BrandedLinkMediumStyle", true);
            lblLifePhone.SetBinding(Label.TextProperty, "LifeClaimNumber");

            lblLifeText3 = CreateLabel("ShowClaimsContactNumbers", "LabelNormalLightTextMediumStyle", true);
            lblLifeText3.SetBinding(Label.TextProperty, "LifeClaimsExtension");

            var lifePhoneRow = CreateRow("ShowClaimsContactNumbers", StackOrientation.Horizontal, "LifeClaimTapped");
            lifePhoneRow.Children.Add(lblLifeText2);
            lifePhoneRow.Children.Add(lblLifePhone);
            lifePhoneRow.Children.Add(lblLifeText3);

            var lifeSection = CreateSection("ShowClaimsContactNumbers");
            lifeSection.Children.Add(lblLife);
            lifeSection.Children.Add(lblLifeText);
            lifeSection.Children.Add(lifePhoneRow);

            // Claims contact numbers
            ClaimsNumberStack = new StackLayout
            {
                Padding = new Thickness(15, 10, 0, 5),
                BackgroundColor = (Color)FindStaticResource("PageDefaultThemeBackgroundColor"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 20
            };
            ClaimsNumberStack.SetBinding(VisualElement.IsVisibleProperty, "ShowClaimsContactNumbers");
            ClaimsNumberStack.Children.Add(roadsideSection);
            ClaimsNumberStack.Children.Add(lossSection);
            ClaimsNumberStack.Children.Add(glassSection);
            ClaimsNumberStack.Children.Add(lifeSection);

            var mainStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Style = (Style)FindStaticResource("ConstraintsLayoutOptions")
            };
            mainStack.Children.Add(ClaimsNumberStack);

            // Policy list
            var policyListStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Style = (Style)FindStaticResource("NormalLayoutOptions")
            };
            policyListStack.SetBinding(VisualElement.IsVisibleProperty, "ShowPolicyList");

            var rlFooter = new RelativeLayout();

            lsPolicies = new CustomListView
            {
                BackgroundColor = (Color)FindStaticResource("PageDefaultThemeBackgroundColor"),
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                Style = (Style)FindStaticResource("NormalLayoutOptions")
            };
            lsPolicies.SetBinding(ListView.FooterProperty, new Binding("."));
            lsPolicies.ItemSelected += listItemSelected;
            lsPolicies.SetBinding(ListView.ItemsSourceProperty, "PolicyList");

            var policyListDataTemplate = new DataTemplate();
            var itemTemplateLoader = new PolicyListPage.PolicyCardTemplate();
            itemTemplateLoader.parentValues = new object[] { policyListDataTemplate, lsPolicies, policyListStack, mainStack, rlFooter, this };
            itemTemplateLoader.root = this;
            ((IDataTemplate)policyListDataTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            lsPolicies.ItemTemplate = policyListDataTemplate;

            var footerDataTemplate = new DataTemplate();
            var footerTemplateLoader = new PolicyListPage.LifeDisclaimerTemplate();
            footerTemplateLoader.parentValues = new object[] { footerDataTemplate, lsPolicies, policyListStack, mainStack, rlFooter, this };
            footerTemplateLoader.root = this;
            ((IDataTemplate)footerDataTemplate).LoadTemplate = footerTemplateLoader.LoadDataTemplate;
            lsPolicies.FooterTemplate = footerDataTemplate;

            policyListStack.Children.Add(lsPolicies);
            mainStack.Children.Add(policyListStack);
            ((ICollection<View>)rlFooter.Children).Add(mainStack);

            // Busy overlay
            var busyOverlay = new ProcessingOverlayView
            {
                Style = (Style)FindStaticResource("ConstraintsLayoutOptions")
            };
            busyOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            ((ICollection<View>)rlFooter.Children).Add(busyOverlay);

            Content = rlFooter;

            RegisterNames();
        }

        private void RegisterNames()
        {
            // Reuse an existing scope so names already registered on this page stay resolvable.
            INameScope nameScope = NameScope.GetNameScope(this);
            if (nameScope == null)
            {
                nameScope = new NameScope();
            }
            // Set unconditionally so a newly created scope is attached to the page.
            NameScope.SetNameScope(this, nameScope);

            // Each name matches its field's name, so a lookup by name on the page returns the same
            // object the field holds.
            var namedElements = new (string Name, Element Element)[]
            {
                ("pagePolicyPage", this),
                ("ClaimsNumberStack", ClaimsNumberStack),
                ("lblRoadside", lblRoadside),
                ("lblRoadsidePhoneText2", lblRoadsidePhoneText2),
                ("lblRoadsidePhone", lblRoadsidePhone),
                ("lblLoss", lblLoss),
                ("lblLossPhoneText2", lblLossPhoneText2),
                ("lblLossPhone", lblLossPhone),
                ("lblLossPhoneText3", lblLossPhoneText3),
                ("lblLossLinkLeadingText", lblLossLinkLeadingText),
                ("lblLossLinkText", lblLossLinkText),
                ("lblGlass", lblGlass),
                ("lblGlassText2", lblGlassText2),
                ("lblGlassPhone", lblGlassPhone),
                ("lblGlassText3", lblGlassText3),
                ("lblGlassClaimLeadingText", lblGlassClaimLeadingText),
                ("lblGlassClaimLinkText", lblGlassClaimLinkText),
                ("lblLife", lblLife),
                ("lblLifeText", lblLifeText),
                ("lblLifeText2", lblLifeText2),
                ("lblLifePhone", lblLifePhone),
                ("lblLifeText3", lblLifeText3),
                ("lsPolicies", lsPolicies)
            };

            foreach (var named in namedElements)
            {
                // Names must be unique within the scope; registering one twice throws.
                nameScope.RegisterName(named.Name, named.Element);
                // Keep any StyleId already set and only fall back to the field name.
                if (named.Element.StyleId == null)
                {
                    named.Element.StyleId = named.Name;
                }
            }
        }

        /// <summary>
        /// Unlike the template loaders, this looks only at application resources. A key defined
        /// only on the page would not be found here.
        /// </summary>
        private static object FindStaticResource(string key)
        {
            // Application.Current must exist and the key must be present, or the indexer throws.
            // Callers cast, so the stored value must also have the expected type.
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// For example, CreateLabel("RoadsideVisible", "LabelLargeBoldStyle") returns a label that
        /// takes taps, uses the bold style, and shows only while RoadsideVisible is true.
        /// </summary>
        private static Label CreateLabel(string isVisiblePath, string styleKey, bool inputTransparent = false)
        {
            // Passing true lets taps fall through to the parent row's tap recognizer.
            var label = new Label
            {
                InputTransparent = inputTransparent,
                Style = (Style)FindStaticResource(styleKey)
            };
            // The path resolves against the inherited BindingContext, so the label stays unbound
            // until the page gets one.
            label.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            return label;
        }

        private static StackLayout CreateSection(string isVisiblePath)
        {
            // Spacing 1 keeps a section's heading and rows close together. The section's own
            // visibility binding hides the whole block at once.
            var section = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Spacing = 1
            };
            section.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);
            return section;
        }

        private static StackLayout CreateRow(string isVisiblePath, StackOrientation orientation, string tapCommandPath)
        {
            // Zero padding and spacing let the text pieces of a row, such as "Call " and the
            // number, run together as one line.
            var row = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = orientation,
                Spacing = 0
            };
            row.SetBinding(VisualElement.IsVisibleProperty, isVisiblePath);

            // The recognizer sits on the whole row, so tapping any of its labels fires the bound
            // command.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The path names a command on the view model, for example RoadsideTapped. If it
            // resolves to nothing, the recognizer has no command and the tap does nothing.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, tapCommandPath);
            row.GestureRecognizers.Add(tap);
            return row;
        }
    }
}
