/*
 * Enumerations for cache entry keys, server environments and run modes. Values are implicit
 * integers counted from zero in declaration order, so reordering members changes any stored or
 * compared number.
 */
namespace TorleLin.Data.MyAccount
{
    public enum CacheKeyType
    {
        GetClaims,
        GetRepairShops,
        GetPolicyAccount,
        GetPolicyAccountSummary,
        GetProfile,
        GetSelectOptions,
        UserCredentials,
        FingerprintPreference,
        PolicyDocuments,
        IDCardData,
        EncryptionType,
        SaveUsername,
        PushToken,
        DevicePushToken,
        GetPrivacySecurity,
        GetPhotoTypesAndCatgories,
        EncryptionKey
    }

    /// <summary>
    /// Default is 0, the value an unset field of this type holds.
    /// </summary>
    public enum EnvironmentApi
    {
        Default,
        Development,
        UAT,
        UATTA,
        SIT,
        SITTA,
        Mock,
        Localhost,
        Production,
        Brameren
    }

    public enum EnvironmentMode
    {
        Mdl,
        Mock,
        Prod,
        Development
    }
}
