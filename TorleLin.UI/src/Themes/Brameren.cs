/*
 * A brand theme that inherits CommonTheme's colours, fonts, messages and images unchanged. It adds
 * its own button background and two notification paragraph texts that name the brand.
 */
using Xamarin.Forms;


namespace TorleLin.UI.Themes
{
    public class Brameren : CommonTheme, ITheme
    {
	    /// <summary>
	    /// Declared virtual so a subclass can override it, unlike the same property in Integrity.
	    /// </summary>
	    public virtual Color Color_ButtonBackground { get { return Color.FromRgb(46, 125, 50); } }

		public string Text_Notifications_Paragraph { get { return "Select an option below to receive email notifications regarding your auto, home, and business policies. By making a selection you are agreeing to the Brameren Insurance Privacy & Terms."; } }
		public string Text_PolicyBillingStatus_Paragraph { get { return "Email notifications are currently available for Brameren auto, home, and business policies only."; } }
    }
}
