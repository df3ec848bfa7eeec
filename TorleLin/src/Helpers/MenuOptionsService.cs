/*
 * Builds the ordered item lists for the app's two menus, the main menu and the help menu, from
 * fixed text, menu type and icon values. Roadside assistance is the only item that depends on
 * AppSelectOptions.
 */
using System.Collections.Generic;
using TorleLin.Contracts.MyAccount;
using TorleLin.Models;

namespace TorleLin.Helpers
{
    public class MenuOptionsService
    {
        /// <summary>
        /// Main menu: six items normally, seven when roadside is enabled. A null appSelectOptions
        /// is tolerated and counts as roadside disabled.
        /// </summary>
        public List<MenuItem> GetMenuOptions(AppSelectOptions appSelectOptions)
        {
            var result = new List<MenuItem>();

            // The null-conditional result is a bool?, so comparing it to true treats both null
            // options and a false flag as disabled. Roadside is then left out and the list starts
            // with CONTACT US.
            if (appSelectOptions?.RoadsideEnabled == true)
            {
                result.Add(new MenuItem("ROADSIDE ASSISTANCE", MenuItemType.RoadsideAssistance, "hamburger_roadside.png"));
            }

            result.Add(new MenuItem("CONTACT US", MenuItemType.ContactUs, "hamburger_mail.png"));
            result.Add(new MenuItem("FIND A REPAIR SHOP", MenuItemType.FindShop, "hamburger_repair.png"));
            result.Add(new MenuItem("PRIVACY POLICY", MenuItemType.Privacy, "hamburger_security.png"));
            result.Add(new MenuItem("TERMS OF USE", MenuItemType.TermsConditions, "hamburger_terms.png"));
            result.Add(new MenuItem("ABOUT APP", MenuItemType.AboutApplication, "hamburger_info.png"));
            result.Add(new MenuItem("LOGOUT", MenuItemType.LogOut, "hamburger_logout.png"));
            return result;
        }

        /// <summary>
        /// Help menu items carry an empty icon string. The list has eight entries, or nine when
        /// roadside is enabled.
        /// </summary>
        public List<MenuItem> GetHelpMenuOptions(AppSelectOptions appSelectOptions)
        {
            var result = new List<MenuItem>();

            result.Add(new MenuItem("I forgot my password", MenuItemType.ForgotPassword, ""));
            result.Add(new MenuItem("I forgot my email", MenuItemType.ForgotUsername, ""));
            // Roadside is inserted third here, after the two forgot entries, not first as in the
            // main menu.
            if (appSelectOptions?.RoadsideEnabled == true)
            {
                result.Add(new MenuItem("Roadside Assistance", MenuItemType.RoadsideAssistance, ""));
            }
            result.Add(new MenuItem("Find an agent", MenuItemType.FindAgent, ""));
            result.Add(new MenuItem("Find a repair shop", MenuItemType.FindShop, ""));
            result.Add(new MenuItem("Contact us", MenuItemType.ContactUs, ""));
            result.Add(new MenuItem("Privacy policy", MenuItemType.Privacy, ""));
            result.Add(new MenuItem("Terms of use", MenuItemType.TermsConditions, ""));
            result.Add(new MenuItem("Legal", MenuItemType.Legal, ""));
            return result;
        }
    }
}
