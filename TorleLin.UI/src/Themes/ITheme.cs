/*
 * Describes a visual and text theme: colors, one hex color string, font sizes, user-facing
 * messages and paragraphs, and an image lookup keyed by AppImage. Every member is get-only or a
 * method, so nothing on a theme can be changed through this interface.
 */
using Xamarin.Forms;

namespace TorleLin.UI.Themes
{
    public interface ITheme
    {
        /* Colors */
        Color Color_MessagingFont { get; }
        Color Color_Text { get; }
        Color Color_BackgroundDefault { get; }
        Color Color_EntryPlaceholder { get; }
        Color Color_ButtonFont { get; }
        Color Color_ButtonBackground { get; }
        Color Color_ButtonBorder { get; }
        Color Color_TitleBarBackground { get; }
        Color Color_TitleBarFont { get; }
        Color Color_DropMenuBackground { get; }
        Color Color_DropMenuSeparator { get; }
        Color Color_AgentViewFont { get; }
        Color Color_RepairShopViewFont { get; }

        // Hex Colors
        string Color_BackgroundDefaultHex { get; }

        /* Fonts */
        double FontSize_Default { get; }
        double Label_FontSize_Default { get; }
        double Label_FontSize_Default_Smaller { get; }
        double Label_FontSize_Large { get; }

        // Messages
        string Message_Error_General { get; }
        string Message_LocationServiceUnavailable { get; }
        string Message_ShopLocationServiceUnavailable { get; }
        string Message_NoAgencyFound { get; }
        string Message_NoRepairShopFound { get; }
        string Message_NoIdCardFound { get; }
        string Message_ViewDocumentFailure { get; }
        string Message_NoFilteredRecordsFound { get; }


        // Text
        string Text_Notifications_Paragraph { get; }
        string Text_PolicyBillingStatus_Paragraph { get; }

        // Profile
        string Message_ProfileUpdateSuccess { get;  }
        string Message_AlertsUpdateSuccess { get;  }
        string Message_PaperlessUpdateSuccess { get;  }
        string Message_EmailUpdateSuccess { get;  }
        string Message_MobileNumberUpdateSuccess { get; }

        string Message_IneligibleForPayment { get; }

        string Message_IneligibleForClaims { get; }

        /* Images */
        string GetImage(AppImage img);

    }
}
