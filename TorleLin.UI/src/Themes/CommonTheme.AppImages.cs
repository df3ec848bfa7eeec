/*
 * Gives every theme a table from AppImage values to image file names, and a lookup over it. The
 * table is static, so all themes share one copy. GetImage is not virtual, so no subclass can swap
 * images by overriding it. A value missing from the table resolves to a fallback file name instead
 * of throwing, so callers always get a non-null string.
 */
using System.Collections.Generic;

namespace TorleLin.UI.Themes
{
    public partial class CommonTheme
    {
        /// <summary>
        /// Keys must be unique: a duplicate AppImage here would make the collection initializer
        /// throw ArgumentException when the type is first used, surfacing as a
        /// TypeInitializationException. The background entries use mixed-case names, unlike the
        /// lowercase icon names, and every string is returned exactly as written.
        /// </summary>
        private static Dictionary<AppImage, string> _Images = new Dictionary<AppImage, string>
        {
            {AppImage.Auto,                      "auto.png"},
            {AppImage.AccountBill,               "accountbill.png"},
            {AppImage.BillingDetails,            "billing.png" },
            {AppImage.CommercialProperty,	     "commercialproperty.png"},
            {AppImage.LocationSmall,             "g_location_sm.png"},
            {AppImage.MonitorSmall,              "g_monitor_sm.png"},
            {AppImage.PhoneSmall,                "phone_sm.png"},
            {AppImage.Home,                      "home.png"},
            {AppImage.Camera,                    "camera.png"},
            {AppImage.Life,                      "life.png"},
            {AppImage.Checked,                   "checkbox_checked.png"},
            {AppImage.Unchecked,                 "checkbox_unchecked.png"},
            {AppImage.BusinessOwners,            "businessowners.png"},
            {AppImage.CommercialPackage,         "commercialpackage.png"},
            {AppImage.ContractorsTradesmen,      "contractorstradesmen.png"},
            {AppImage.Crime,                     "crime.png"},
            {AppImage.DirectorsOfficers,         "directorsofficers.png"},
            {AppImage.DwellingFire,              "dwellingfire.png"},
            {AppImage.EmploymentPractices,       "employmentpractices.png"},
            {AppImage.FarmOwners,                "farmowners.png"},
            {AppImage.HomeAuto,                  "homeauto.png"},
            {AppImage.InlandMarine,              "inlandmarine.png"},
            {AppImage.Liability,                 "liability.png"},
            {AppImage.MiscAuto,                  "miscauto.png"},
            {AppImage.Motorcycle,                "motorcycle.png"},
            {AppImage.Umbrella,                  "umbrella.png"},
            {AppImage.WorkersCompensation,       "workerscompensation.png"},
            {AppImage.ClaimStepCompleted,        "checkmark_blue.png"},
            {AppImage.ClaimStepInProgress,       "clock_gray.png"},
            {AppImage.AutoBackground,            "Auto_background.png"},
            {AppImage.AutoHomeBackground,        "AutoHome_background.png"},
            {AppImage.BusinessOwnersBackground,            "BusinessOwners_background.png"},
            {AppImage.BusinessPropertyBackground,"BusinessProperty_background.png"},
            {AppImage.CommercialPackageBackground,            "CommercialPackage_background.png"},
            {AppImage.CommercialPropertyBackground,"CommercialProperty_background.png"},
            {AppImage.ContractorsTradesmenBackground,            "ContractorsTradesmen_background.png"},
            {AppImage.CrimeBackground,            "Crime_background.png"},
            {AppImage.DefaultBackground,            "Default_background.png"},
            {AppImage.DirectorsOfficersBackground,            "DirectorsOfficers_background.png"},
            {AppImage.DwellingFireBackground,            "DwellingFire_background.png"},
            {AppImage.EmploymentPracticesBackground,            "EmploymentPractices_background.png"},
            {AppImage.FarmOwnersBackground,            "FarmOwners_background.png"},
            {AppImage.FireBackground,            "Fire_background.png"},
            {AppImage.HomeBackground,            "Home_background.png"},
            {AppImage.InlandMarineBackground,            "InlandMarine_background.png"},
            {AppImage.LiabilityBackground,            "Liability_background.png"},
            {AppImage.LifeBackground,            "Life_background.png"},
            {AppImage.MiscAutoBackground,            "MiscAuto_background.png"},
            {AppImage.MotorcycleBackground,            "Motorcycle_background.png"},
            {AppImage.UmbrellaBackground,            "Umbrella_background.png"},
            {AppImage.WorkersCompensationBackground,            "WorkersCompensation_background.png"}
           
        };

        /// <summary>
        /// Does two dictionary lookups, ContainsKey and then the indexer. For example, an AppImage
        /// value added to the enum without an entry here resolves to g_logoicon.png with no error.
        /// </summary>
        public string GetImage(AppImage img)
        {
            if(_Images.ContainsKey(img))
            { return _Images[img]; }
            // The fallback name is not a key in the table, so nothing can map to it except through
            // this path.
            return "g_logoicon.png";
        }
    }
}
