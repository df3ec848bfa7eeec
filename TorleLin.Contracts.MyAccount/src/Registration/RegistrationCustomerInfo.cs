/*
 * A single input type shared by ValidateCustomer, ValidateLoginInfo and Register, so identity,
 * login and commercial fields sit together.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount.Registration
{   
    public class RegistrationCustomerInfo
    {
        public string PolicyNumber { get; set; }
        /// <summary>
        /// Each insured is a name string paired with a bool.
        /// </summary>
        public List<System.Tuple<string, bool>> Insureds { get; set; }
        public string InsuredName { get; set; }
        /// <summary>
        /// Dates are strings, so this type enforces no date format.
        /// </summary>
        public string DateOfBirth { get; set; }
        public string EffectiveDate { get; set; }
        public string Zip { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool IsCommercial { get; set; }
    }
}
