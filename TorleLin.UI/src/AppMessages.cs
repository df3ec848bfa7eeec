/*
 * Lists kinds of user-facing messages; every member except ComingSoon has a Message_ string
 * property of the same name on ITheme.
 */
namespace TorleLin.UI
{
    public enum AppMessages
    {
        Error_General,
        LocationServiceUnavailable,
        ShopLocationServiceUnavailable,
        NoAgencyFound,
        NoRepairShopFound,
        NoIdCardFound,
        ProfileUpdateSuccess,
        IneligibleForPayment,
        IneligibleForClaims,
        ComingSoon,
        ViewDocumentFailure,
        NoFilteredRecordsFound
    }
}
