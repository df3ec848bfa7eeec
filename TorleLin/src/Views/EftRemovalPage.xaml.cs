/*
 * Builds an EFT removal form in code rather than in XAML: the constructor lays out the controls,
 * then creates the view model, makes it the binding context and asks it to populate its fields.
 * Every control reads its text, visibility, width or command by property name from that view
 * model, and styles come from page or application resources.
 */
using Xamarin.Forms;
using TorleLin.ViewModels;
using Xamarin.Forms.Xaml;

using TorleLin.Helpers;
using TorleLin.Contracts.MyAccount;
using System.Collections.Generic;
using TorleLin.UI.CustomUI;
using TorleLin.UI.Views;
using TorleLin.ValueConverters;
using PolicyTemplateLoader = TorleLin.Views.EftStepThreePage.PolicyItemTemplate;
namespace TorleLin.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EftRemovalPage : ContentPage
	{

		#region decl
		bool HasViewAppeared = false;
		EftRemovalViewModel mViewModel = null;
		#endregion

		#region controls
		EftRemovalPage pageEFTRemoval;
		StackLayout EftFormStack;
		StackLayout ProductHeaderStack;
		/// <summary>
		/// Its height is bound through listHeightConverter with "15|20", which matches the row
		/// height of 15 and the 20-high header row set in InitializeComponent.
		/// </summary>
		CustomListView lstpolicies;
		Label lblPolicies;
		StackLayout AccountInfoStack;
		Label lblText1;
		Label lblText2;
		Label lblText3;
		Label lblText4;
		StackLayout insuredStack;
		StackLayout addressStack;
		StackLayout messageStack;
		Label lblMessage;
		StackLayout ButtonStack;
		CustomButton btnCancel;
		CustomButton btnSubmit;
		#endregion

		public EftRemovalPage(PolicyAccountSummary policyAccountSummary, RemoveEftInfo removeEftInfo)
		{
			// Resources are resolved while the layout is built, so a missing key throws here
			// before any view model exists.
			InitializeComponent();
			// Built after the layout.
			mViewModel = new EftRemovalViewModel(Navigation, policyAccountSummary, removeEftInfo);
			BindingContext = mViewModel;
			mViewModel.PopulateFields();
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();

		}

		/// <summary>
		/// Looks up the page's own resources first, then the application's, so a page key overrides
		/// an app-wide one with the same name.
		/// </summary>
		object GetStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
				return value;
			// Keys not added to the page's own dictionary, such as "Color_BrandPrimary", resolve
			// here.
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// A missing key fails here while the page is being built, not later at render time.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		/// <summary>
		/// The busy overlay is added to the root layout after the scroll view so it draws on top of
		/// the form and covers it.
		/// </summary>
		private void InitializeComponent()
		{
			pageEFTRemoval = this;

			Resources = new ResourceDictionary();
			Resources.Add("rowHeaderHeights", "15|20");
			Resources.Add("listHeightConverter", new ListViewHeightConverter());
			Resources.Add("StringtoBoolConverter", new StringtoBoolConverter());

			this.SetBinding(Page.TitleProperty, "PageDefaultTitle");
			BackgroundColor = (Color)GetStaticResource("PageDefaultThemeBackgroundColor");
			NavigationPage.SetBackButtonTitle(this, "Back");

			var rootLayout = new RelativeLayout();

			var scrollView = new ScrollView();
			scrollView.Style = (Style)GetStaticResource("ConstraintsLayoutOptions");

			EftFormStack = new StackLayout
			{
				Padding = new Thickness(10, 0, 10, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 10,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// Step name
			var lblStepName = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand };
			lblStepName.SetBinding(VisualElement.IsVisibleProperty, new Binding("StepNameText", converter: (IValueConverter)GetStaticResource("StringtoBoolConverter")));
			lblStepName.Style = (Style)GetStaticResource("LabelSubHeadingLightTextStyle");
			lblStepName.SetBinding(Label.TextProperty, "StepNameText");
			EftFormStack.Children.Add(lblStepName);

			// Product header
			ProductHeaderStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 10
			};
			var imgProduct = new Image
			{
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.Start,
				InputTransparent = true
			};
			imgProduct.SetBinding(Image.SourceProperty, "ProductIcon");
			imgProduct.VerticalOptions = LayoutOptions.Center;
			imgProduct.WidthRequest = 30;
			ProductHeaderStack.Children.Add(imgProduct);

			var productTextStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			var lblProductName = new Label();
			lblProductName.Style = (Style)GetStaticResource("LabelPolicyIconNameStyle");
			lblProductName.SetBinding(Label.TextProperty, "Name");
			productTextStack.Children.Add(lblProductName);
			var lblProductNumber = new Label();
			lblProductNumber.Style = (Style)GetStaticResource("LabelPolicyIconNumberStyle");
			lblProductNumber.SetBinding(Label.TextProperty, "Number");
			productTextStack.Children.Add(lblProductNumber);
			ProductHeaderStack.Children.Add(productTextStack);
			EftFormStack.Children.Add(ProductHeaderStack);

			// Policies
			var policiesStack = new StackLayout();
			policiesStack.SetBinding(VisualElement.IsVisibleProperty, "ShowAccountPolicies");

			lstpolicies = new CustomListView();
			lstpolicies.BackgroundColor = (Color)GetStaticResource("PageDefaultThemeBackgroundColor");
			lstpolicies.DisableScrolling = true;
			lstpolicies.HasUnevenRows = false;
			lstpolicies.SetBinding(VisualElement.HeightRequestProperty, new Binding("BillingAccountPolicies",
				converter: (IValueConverter)GetStaticResource("listHeightConverter"),
				converterParameter: GetStaticResource("rowHeaderHeights")));
			lstpolicies.SetBinding(ListView.ItemsSourceProperty, "BillingAccountPolicies");
			lstpolicies.RowHeight = 15;
			lstpolicies.SeparatorColor = Color.Transparent;
			lstpolicies.SeparatorVisibility = SeparatorVisibility.None;
			lstpolicies.VerticalOptions = LayoutOptions.FillAndExpand;

			var headerGrid = new Grid { Padding = new Thickness(0) };
			headerGrid.BackgroundColor = (Color)GetStaticResource("PageDefaultThemeBackgroundColor");
			headerGrid.Style = (Style)GetStaticResource("NormalLayoutOptions");
			headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.50, GridUnitType.Star) });
			lblPolicies = new Label();
			Grid.SetRow(lblPolicies, 0);
			Grid.SetColumn(lblPolicies, 0);
			lblPolicies.Style = (Style)GetStaticResource("LabelSubHeadingStyle");
			lblPolicies.Text = "Policies";
			headerGrid.Children.Add(lblPolicies);
			lstpolicies.Header = headerGrid;

			var policyTemplateLoader = new PolicyTemplateLoader();
			var policyTemplate = new DataTemplate(policyTemplateLoader.LoadDataTemplate);
			policyTemplateLoader.parentValues = new object[] { policyTemplate, lstpolicies, policiesStack, EftFormStack, scrollView, rootLayout, this };
			policyTemplateLoader.root = this;
			lstpolicies.ItemTemplate = policyTemplate;

			policiesStack.Children.Add(lstpolicies);
			EftFormStack.Children.Add(policiesStack);

			// Account info and terms
			AccountInfoStack = new StackLayout
			{
				Padding = new Thickness(5, 10, 5, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical,
				Spacing = 5,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			var lblTermsHeader = new Label();
			lblTermsHeader.Style = (Style)GetStaticResource("LabelLargeBoldStyle");
			lblTermsHeader.Text = "Terms and Conditions";
			AccountInfoStack.Children.Add(lblTermsHeader);

			lblText1 = new Label();
			lblText1.Style = (Style)GetStaticResource("LabelNormalLightTextMediumStyle");
			lblText1.SetBinding(Label.TextProperty, "Text1");
			AccountInfoStack.Children.Add(lblText1);

			lblText2 = new Label();
			lblText2.Style = (Style)GetStaticResource("LabelNormalLightTextMediumStyle");
			lblText2.SetBinding(Label.TextProperty, "Text2");
			AccountInfoStack.Children.Add(lblText2);

			lblText3 = new Label();
			lblText3.Style = (Style)GetStaticResource("LabelNormalLightTextMediumStyle");
			lblText3.SetBinding(Label.TextProperty, "Text3");
			AccountInfoStack.Children.Add(lblText3);

			lblText4 = new Label();
			lblText4.Style = (Style)GetStaticResource("LabelNormalLightTextMediumStyle");
			lblText4.SetBinding(Label.TextProperty, "Text4");
			AccountInfoStack.Children.Add(lblText4);

			insuredStack = new StackLayout
			{
				Padding = new Thickness(0, 5, 0, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			var lblInsuredNameCaption = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
			lblInsuredNameCaption.Style = (Style)GetStaticResource("LabelMediumStyle");
			lblInsuredNameCaption.SetBinding(Label.TextProperty, "InsuredNameLabel");
			lblInsuredNameCaption.TextColor = (Color)GetStaticResource("Color_TextLight");
			lblInsuredNameCaption.VerticalOptions = LayoutOptions.StartAndExpand;
			insuredStack.Children.Add(lblInsuredNameCaption);
			var lblInsuredName = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End
			};
			lblInsuredName.Style = (Style)GetStaticResource("LabelMediumStyle");
			lblInsuredName.SetBinding(Label.TextProperty, "InsuredName");
			lblInsuredName.VerticalOptions = LayoutOptions.StartAndExpand;
			insuredStack.Children.Add(lblInsuredName);
			AccountInfoStack.Children.Add(insuredStack);

			addressStack = new StackLayout
			{
				Padding = new Thickness(0, 0, 0, 5),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			var lblAddressCaption = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
			lblAddressCaption.Style = (Style)GetStaticResource("LabelMediumStyle");
			lblAddressCaption.Text = "Insured Address";
			lblAddressCaption.TextColor = (Color)GetStaticResource("Color_TextLight");
			lblAddressCaption.VerticalOptions = LayoutOptions.StartAndExpand;
			addressStack.Children.Add(lblAddressCaption);
			var lblInsuredAddress = new Label
			{
				HorizontalOptions = LayoutOptions.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End
			};
			lblInsuredAddress.Style = (Style)GetStaticResource("LabelMediumStyle");
			lblInsuredAddress.SetBinding(Label.TextProperty, "InsuredAddress");
			lblInsuredAddress.VerticalOptions = LayoutOptions.StartAndExpand;
			addressStack.Children.Add(lblInsuredAddress);
			AccountInfoStack.Children.Add(addressStack);
			EftFormStack.Children.Add(AccountInfoStack);

			// Messages
			messageStack = new StackLayout { Padding = new Thickness(5, 5, 5, 5) };
			messageStack.BackgroundColor = (Color)GetStaticResource("Color_MessageBox");
			messageStack.HorizontalOptions = LayoutOptions.FillAndExpand;
			messageStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Messages", converter: (IValueConverter)GetStaticResource("StringtoBoolConverter")));
			messageStack.Orientation = StackOrientation.Vertical;
			messageStack.Spacing = 5;
			messageStack.VerticalOptions = LayoutOptions.StartAndExpand;
			lblMessage = new Label();
			lblMessage.Style = (Style)GetStaticResource("LabelMediumStyle");
			lblMessage.SetBinding(Label.TextProperty, "Messages");
			messageStack.Children.Add(lblMessage);
			EftFormStack.Children.Add(messageStack);

			// Authorization
			var authorizeStack = new StackLayout
			{
				Padding = new Thickness(0),
				Orientation = StackOrientation.Horizontal,
				Spacing = 10
			};
			var lblAuthorize = new Label { HorizontalOptions = LayoutOptions.StartAndExpand };
			lblAuthorize.Style = (Style)GetStaticResource("LabelMediumStyle");
			lblAuthorize.SetBinding(Label.TextProperty, "AuthorizeText");
			lblAuthorize.VerticalOptions = LayoutOptions.StartAndExpand;
			authorizeStack.Children.Add(lblAuthorize);
			EftFormStack.Children.Add(authorizeStack);

			// Buttons
			ButtonStack = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Horizontal,
				Spacing = 10
			};
			btnCancel = new CustomButton { BackgroundColor = Color.Transparent };
			btnCancel.SetBinding(Button.CommandProperty, "CancelCommand");
			btnCancel.FontSize = 16;
			btnCancel.Text = "Cancel";
			btnCancel.TextColor = (Color)GetStaticResource("Color_BrandPrimary");
			btnCancel.SetBinding(VisualElement.WidthRequestProperty, "CancelButtonWidth");
			ButtonStack.Children.Add(btnCancel);

			btnSubmit = new CustomButton();
			btnSubmit.SetBinding(Button.CommandProperty, "SubmitCommand");
			btnSubmit.Style = (Style)GetStaticResource("Button_BrandedNormalStyle");
			btnSubmit.Text = "I Agree";
			btnSubmit.SetBinding(VisualElement.WidthRequestProperty, "CancelButtonWidth");
			ButtonStack.Children.Add(btnSubmit);
			EftFormStack.Children.Add(ButtonStack);

			scrollView.Content = EftFormStack;
			((System.Collections.Generic.ICollection<View>)rootLayout.Children).Add(scrollView);

			var processingOverlay = new ProcessingOverlayView();
			processingOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
			processingOverlay.Style = (Style)GetStaticResource("ConstraintsLayoutOptions");
			((System.Collections.Generic.ICollection<View>)rootLayout.Children).Add(processingOverlay);

			Content = rootLayout;
		}
	}
}
