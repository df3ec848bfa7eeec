/*
 * Account profile read by GetProfile and sent back by the profile update calls. It holds name,
 * email with any pending change, phones and their verification, alert delivery choices, marketing
 * opt-outs, password entry fields and paperless settings.
 */
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{   
    public class UserProfile
    {
        public string Name { get; set; }
        
        public string Email { get; set; }
        
        public string EmailVerify { get; set; }
        /// <summary>
        /// The pending address is separate from Email; ResendEmailChange and CancelEmailChange act
        /// on it.
        /// </summary>
        public bool HasPendingEmailChange { get; set; }
        public string PendingEmailAddress { get; set; }
        
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        public string MobilePhone { get; set; }
        
        /// <summary>
        /// The verify and code fields hold a second entry or a confirmation code; this type does
        /// not compare them with MobilePhone.
        /// </summary>
        public string MobileNumberVerify { get; set; }
        public string MobileNumberConfirmationCode { get; set; }
        public bool HasVerifiedMobileNumber { get; set; }
        public string PreferredContactMethod { get; set; }        
        
        /// <summary>
        /// Each alert has its own delivery choice. An unset field is NotSet (0), which differs from
        /// an explicit None.
        /// </summary>
        public MessageDeliveryType AlertBillIsReady { get; set; }
        public MessageDeliveryType AlertPolicyCancel { get; set; }
        public MessageDeliveryType AlertPaymentReceived { get; set; }
        public MessageDeliveryType AlertPaymentReminder { get; set; }
        public MessageDeliveryType AlertClaimsStatus { get; set; }
        public bool BenefitsOptOut { get; set; }
        public bool NewsOptOut { get; set; }
        public bool TipsOptOut { get; set; }
         
        /// <summary>
        /// Current, new and repeat password entries used by UpdatePassword.
        /// </summary>
        public string PasswordCurrent { get; set; }
        public string PasswordNew { get; set; }
        public string PasswordVerify { get; set; }
        public bool AllowPaperless { get; set; } 
        public List<ItemPaperlessSettings> PaperlessSettings { get; set; } 
        public string GreetingNameLabelText { get; set; }
    }
}
