/*
 * Default colours, font sizes and message strings for all themes. Each is a virtual read-only
 * property, so a brand theme can override a single value and inherit the rest. The class is
 * abstract and partial, and its other part holds the image table. Brameren and Integrity implement
 * ITheme largely through these inherited members, which ViewConstants and TextFactory then read.
 */
using Xamarin.Forms;

namespace TorleLin.UI.Themes
{
	public abstract partial class CommonTheme
	{
		public virtual Color Color_MessagingFont { get { return Color.FromRgb(237, 237, 237); } }
		public virtual Color Color_Text { get { return Color.FromRgb(0, 0, 0); } }
		public virtual Color Color_BackgroundDefault { get { return Color.FromRgb(242, 247, 250); } }
		/// <summary>
		/// Must be kept in step with Color_BackgroundDefault by hand: 242, 247, 250 in hex is f2,
		/// f7, fa.
		/// </summary>
		public virtual string Color_BackgroundDefaultHex { get { return "#f2f7fa"; } }
		public virtual Color Color_EntryPlaceholder { get { return Color.FromRgb(199, 199, 199); } }
		public virtual Color Color_ButtonFont { get { return Color.White; } }
		/// <summary>
		/// The button border and drop menu background share one grey (179, 179, 179). The title bar
		/// background, drop menu separator and repair shop font share another (97, 98, 101).
		/// Overriding one of these leaves the others unchanged.
		/// </summary>
		public virtual Color Color_ButtonBorder { get { return Color.FromRgb(179, 179, 179); } }
		public virtual Color Color_DropMenuBackground { get { return Color.FromRgb(179, 179, 179); } }
		public virtual Color Color_AgentViewFont { get { return Color.FromRgb(54,54,54); } }
		public virtual Color Color_RepairShopViewFont { get { return Color.FromRgb(97,98,101); } }
		public virtual Color Color_TitleBarBackground { get { return Color.FromRgb(97, 98, 101); } }
		public virtual Color Color_DropMenuSeparator { get { return Color.FromRgb(97, 98, 101); } }
		public virtual Color Color_TitleBarFont { get { return Color.White; } }

		/// <summary>
		/// FontSize_Default (20) drives button text and equals Label_FontSize_Large. Labels default
		/// to 14, and to 12 for the smaller size.
		/// </summary>
		public virtual double FontSize_Default { get { return 20.0; } }
		public virtual double Label_FontSize_Default { get { return 14.0; } }
		public virtual double Label_FontSize_Default_Smaller { get { return 12.0; } }
		public virtual double Label_FontSize_Large { get { return 20.0; } }

		/// <summary>
		/// TextFactory maps only some of these strings, so the alerts, email, mobile number and
		/// paperless success texts cannot be reached through TextFactory.GetMessage.
		/// </summary>
		public virtual string Message_Error_General { get {return "Oops! Something went wrong. Please try again or contact Customer Support at (555) 010-0199." ; } }
        public virtual string Message_LocationServiceUnavailable { get { return "Sorry, we could not detect your current location. Please try to enter your zip code or agency name."; } }
        public virtual string Message_ShopLocationServiceUnavailable { get { return "Sorry, we could not detect your current location. Please try to enter your zip code."; } }
        public virtual string Message_NoAgencyFound { get { return "No agents found based on your search criteria."; } }
        public virtual string Message_NoRepairShopFound { get { return "No shops found based on your search criteria."; } }
        public virtual string Message_NoIdCardFound { get { return "Sorry, we could not find an ID card associated with your account. Please, contact your agent."; } }
        public virtual string Message_ViewDocumentFailure { get { return "Sorry, we could not open this document. Please try again later."; } }
        public virtual string Message_NoFilteredRecordsFound { get { return "No records found for this policy."; } }
        public virtual string Message_ProfileUpdateSuccess { get { return "Your profile has been updated."; } }
        public virtual string Message_AlertsUpdateSuccess { get { return "Your alerts have been updated."; } }
        public virtual string Message_EmailUpdateSuccess { get { return "Your email address change has been successfully submitted, verification email sent."; } }
        public virtual string Message_MobileNumberUpdateSuccess { get { return "Your mobile phone number change has been successfully submitted, verification text message sent."; } }
        public virtual string Message_PaperlessUpdateSuccess { get { return "Your Paperless settings have been successfully updated."; } }
        public virtual string Message_IneligibleForPayment { get { return "This policy is ineligible for mobile payments. Please, contact your agent."; } }
        public virtual string Message_IneligibleForClaims { get { return "This policy is ineligible for filing claims. Please, contact your agent."; } }

      
    }
}
