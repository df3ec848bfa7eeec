/*
 * Model read by GetPreferredEmail and sent to SetPreferredEmail: the chosen address, the candidate
 * addresses with their uses, and navigation and sync flags.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{   
    public class PreferredEmail
    {
        public bool NavigateToYourPolicies { get; set; }
        public string SelectedEmail { get; set; }
        public List<PreferredEmailOption> Options { get; set; }
        public bool ForceSync { get; set; }
        public string AccountEmail { get; set; }
    }

    public class PreferredEmailOption
    {

        /// <summary>
        /// Each option has its own Selected flag next to the parent's SelectedEmail, and this type
        /// does not keep the two in step.
        /// </summary>
        public bool Selected { get; set; }
        public string Email { get; set; }
        public List<string> Uses { get; set; }
        public bool Disable { get; set; }
    }
}
