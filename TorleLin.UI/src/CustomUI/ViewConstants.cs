/*
 * Static layout, font and colour defaults shared by views. Spacing, padding, layout options and a
 * few button values are hard-coded, while colours and font sizes are read from CurrentTheme on
 * every access without caching. CurrentTheme must therefore be assigned before any theme-backed
 * member is read, or that read throws a NullReferenceException. Reassigning CurrentTheme changes
 * what those members return from then on, and each Thickness getter builds a new instance per
 * call.
 */
using TorleLin.UI.Themes;
using Xamarin.Forms;

namespace TorleLin.UI.CustomUI
{
	/// <summary>
	/// Acts as a facade to provide default UI values to the <see cref="CurrentTheme"/>
	/// </summary>
	public static class ViewConstants
    {
        /// <summary>
        /// Nothing here sets it. Every colour and font-size member below dereferences it with no
        /// null check.
        /// </summary>
        public static ITheme CurrentTheme { get; set; }

        /// <summary>
        /// No member of this class reads this flag.
        /// </summary>
        public static bool IsBrameren { get; set; }

        public static Color PageDefaultThemeBackgroundColor { get { return CurrentTheme.Color_BackgroundDefault; } }

        /// <summary>
        /// Page stacks use spacing 20 and padding 20, and form stacks use spacing 15, matching the
        /// 15-unit StackLayoutPadding.
        /// </summary>
        public static double PageStackChildSpacing { get { return 20; } }

        public static Thickness PageStackPadding { get { return new Thickness(20); } }

        public static double FormStackChildSpacing { get { return 15; } }

        public static Thickness StackLayoutPadding { get { return new Thickness(15); } }

        /// <summary>
        /// The VO and HO variants return identical LayoutOptions. Only the name tells a caller
        /// which axis it is meant for.
        /// </summary>
        public static LayoutOptions StackLayoutVOFillExpand { get { return LayoutOptions.FillAndExpand; } }

        public static LayoutOptions StackLayoutVOStartExpand { get { return LayoutOptions.StartAndExpand; } }

        public static LayoutOptions StackLayoutVOStart { get { return LayoutOptions.Start; } }

        public static LayoutOptions StackLayoutHOFillExpand { get { return LayoutOptions.FillAndExpand; } }

        public static LayoutOptions StackLayoutHOStartExpand { get { return LayoutOptions.StartAndExpand; } }

        public static LayoutOptions StackLayoutHOStart { get { return LayoutOptions.Start; } }

        public static double DefaultLabelFontSize { get { return CurrentTheme.Label_FontSize_Default; } }

        public static double DefaultLabelFontSizeSmaller { get { return CurrentTheme.Label_FontSize_Default_Smaller; } }

        public static double DefaultLabelFontSizeLarge { get { return CurrentTheme.Label_FontSize_Large; } }

        public static Color DefaultLabelTextColor { get { return CurrentTheme.Color_Text; } }

        public static LayoutOptions LabelVerticalOptions { get { return LayoutOptions.FillAndExpand; } }

        public static LayoutOptions LabelHorizontalOptions { get { return LayoutOptions.FillAndExpand; } }

        public static LayoutOptions LabelStartAndExpand { get { return LayoutOptions.StartAndExpand; } }

        /// <summary>
        /// The Lbl-prefixed options center and expand, unlike the Label-prefixed ones, which fill
        /// and expand.
        /// </summary>
        public static LayoutOptions LblVerticalOptions { get { return LayoutOptions.CenterAndExpand; } }

        public static LayoutOptions LabelVOCenter { get { return LayoutOptions.Center; } }

        public static LayoutOptions LblHorizontalOptions { get { return LayoutOptions.CenterAndExpand; } }

        //Message Label custom properties
        public static Color MessageLabelTextColor { get { return CurrentTheme.Color_MessagingFont; } }

        //Drop Down Menu custom properties
        public static Color DefaultMasterMenuSeperatorColor { get { return CurrentTheme.Color_DropMenuSeparator; } }

        public static Color DefaultMasterMenuBackgroundColor { get { return CurrentTheme.Color_DropMenuBackground; } }

        /// <summary>
        /// The menu font reuses the theme's title-bar font colour; the theme has no separate menu
        /// font colour.
        /// </summary>
        public static Color DefaultMasterMenuFont { get { return CurrentTheme.Color_TitleBarFont; } }

        //CustomButton properties
        public static int ButtonBorderRadiusSize { get { return 4; } }

        /// <summary>
        /// Border width and the white background are fixed and not themed, while the text size and
        /// colours come from the theme.
        /// </summary>
        public static double ButtonBorderWidth { get { return 1.0; } }

        /// <summary>
        /// Uses the theme's FontSize_Default (20 in CommonTheme), not one of the label sizes (14 by
        /// default).
        /// </summary>
        public static double ButtonTextFontSize { get { return CurrentTheme.FontSize_Default; } }

        public static Color ButtonBorderColor { get { return CurrentTheme.Color_ButtonBorder; } }

        public static Color ButtonTextColor { get { return CurrentTheme.Color_Text; } }

        public static Color ButtonBackGroundColor { get { return Color.White; } }

        //Label text

        public static double LabelTextFontSize { get { return CurrentTheme.Label_FontSize_Default; } }

        /// <summary>
        /// Image buttons invert the normal button colours: their text takes the theme's button
        /// background colour, which normal buttons use as their background.
        /// </summary>
        public static Color ImageButtonTextColor { get { return CurrentTheme.Color_ButtonBackground; } }

        public static Color ImageButtonBgColor { get { return CurrentTheme.Color_BackgroundDefault; } }

        public static Color NormalButtonTextColor { get { return CurrentTheme.Color_ButtonFont; } }

        public static Color NormalButtonBgColor { get { return CurrentTheme.Color_ButtonBackground; } }        
    }
}
