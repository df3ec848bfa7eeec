/*
 * Lists the menu entries a caller can select, from logging out through forgotten password and
 * username recovery.
 */
namespace TorleLin.Helpers
{
    public enum MenuItemType
    {
        LogOut,
        AboutApplication,
        Privacy,
        TermsConditions,
        Legal,
        ContactUs,
        FindAgent,
        FindShop,
        RoadsideAssistance,
        ForgotPassword,
        ForgotUsername,
    }
}
