namespace TorleLin.Contracts.MyAccount
{
    /// <summary>
    /// The types of phone numbers which can be retrieved from the service.
    /// </summary>
    public enum PhoneType
    {
        /// <summary>
        /// Life Claims phone.
        /// </summary>
        LifeClaims = 0,

        /// <summary>
        /// Claims phone.
        /// </summary>
        Claims = 1,

        /// <summary>
        /// Glass claims phone.
        /// </summary>
        GlassClaims = 2,

        /// <summary>
        /// General info phone.
        /// </summary>
        GeneralInfo = 3,

        /// <summary>
        /// Auto and Home billing phone.
        /// </summary>
        AutoHomeBilling = 4,

        /// <summary>
        /// Life billing phone.
        /// </summary>
        LifeBilling = 5,

        /// <summary>
        /// Life billing phone, if different than Brameren AutoHome and Life phones.
        /// </summary>
        LifeBillingExtension = 6,

        /// <summary>
        /// Life phone.
        /// </summary>
        LifePolicyInfo = 7,

        /// <summary>
        /// Customer care phone.
        /// </summary>
        CustomerCare = 8,

        /// <summary>
        /// Tech support phone.
        /// </summary>
        TechSupport = 9,

        /// <summary>
        /// Integrity phone.
        /// </summary>
        IntegrityOzarkInsurance = 10,

        /// <summary>
        /// Roadside phone.
        /// </summary>
        RoadsideAssistance = 11,

        /// <summary>
        /// Policy info phone, if different than Brameren policy info phone.
        /// </summary>
        LifePolicyInfoExtension = 12,

        /// <summary>
        /// Life Claims phone, if different than Brameren life AutoHome phone.
        /// </summary>
        LifeClaimsExtension = 13,

        /// <summary>
        /// Claims status phone.
        /// </summary>
        ClaimStatus = 14
    }

    /// <summary>
    /// The types of supporting systems.
    /// </summary>
    public enum SupportingSystem
    {
        /// <summary>
        /// Mobile App Billing.
        /// </summary>
        MobileAppBilling = 0,

        /// <summary>
        /// Mobile App Claims.
        /// </summary>
        MobileAppClaims = 1,

        /// <summary>
        /// Mobile App General.
        /// </summary>
        MobileAppGeneral = 2,
    }

    /// <summary>
    /// The types of URLs.
    /// </summary>
    public enum UrlType
    {
        /// <summary>
        /// The paperless terms and conditions URL.
        /// </summary>
        PaperlessTermsConditions = 0,

        /// <summary>
        /// The URL to the main website.
        /// </summary>
        MainWebsite = 1,

        /// <summary>
        /// The URL to the main website login page.
        /// </summary>
        MainWebsiteLogin = 2,

        /// <summary>
        /// The URL to the glass claim site.
        /// </summary>
        GlassClaim = 3,

        /// <summary>
        /// The URL to the agency locator.
        /// </summary>
        AgencyLocator = 4,

        /// <summary>
        /// The URL to the repair shop locator.
        /// </summary>
        RepairShopLocator = 5,

        /// <summary>
        /// The URL to the Brameren agent page.
        /// </summary>
        BramerenAgent = 6,

        /// <summary>
        /// The URL to the Integrity agent page.
        /// </summary>
        IntegrityAgent = 7,

        /// <summary>
        /// The URL to the Brameren main site.
        /// </summary>
        BramerenMain = 8,

        /// <summary>
        /// The URL to the Integrity main site.
        /// </summary>
        IntegrityMain = 9,

        /// <summary>
        /// The URL to the Privacy page.
        /// </summary>
        Privacy = 10,

        /// <summary>
        /// The URL to the Terms page.
        /// </summary>
        Terms = 11,

        /// <summary>
        /// The Brameren contact us email address.
        /// </summary>
        ContactUsEmail = 12,
    }
}
