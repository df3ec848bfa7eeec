namespace TorleLin.Views {
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	public partial class EftStepOnePage : global::Xamarin.Forms.ContentPage {

		/// <summary>
		/// Each named element is fetched by the x:Name used in the XAML, so renaming an element
		/// there requires the matching string here; an unmatched name leaves its field null.
		/// </summary>
		private void __InitComponentRuntime() {
			// The XAML must be loaded before any FindByName call, because the name scope only
			// exists after loading.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::TorleLin.Views.EftStepOnePage));
			this.pageEftStepOne = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentPage>(this, "pageEftStepOne");
			this.EftFormStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "EftFormStack");
			this.ProductHeaderStack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>(this, "ProductHeaderStack");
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
				grid.Children.Add(lblName, 0, 0);

				var lblTextNumber = new Label {
					StyleId = "lblTextNumber",
					Style = FindStaticResource("LabelDetailsLeftStyle") as Style
				};
				lblTextNumber.SetBinding(Label.TextProperty, "PolicyNumber");
				grid.Children.Add(lblTextNumber, 1, 0);

				return new ViewCell { View = grid };
			});
		}
	}
}
