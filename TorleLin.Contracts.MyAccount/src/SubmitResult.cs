/*
 * Base result for write calls, made of a status and a message. Subclasses add per-operation data:
 * a claim number, account and lock flags, registration check flags with insureds, or an uploaded
 * photo id.
 */
namespace TorleLin.Contracts.MyAccount
{   public class SubmitResult
    {
        public SubmitResultStatus Status { get; set; }
        /// <summary>
        /// Computed on each read from Status through enum ToString, so it gives the member name, or
        /// the number for an undefined value. It cannot be set.
        /// </summary>
        public string StatusDescription => Status.ToString();
        public string Message { get; set; }
    }

    public class FirstNoticeOfLossSubmitResult : SubmitResult
    {
        public string ClaimNumber { get; set; }
    }

    public class ForgotEmailSubmitResult : SubmitResult
    {
        public bool IsCommercialAccount { get; set; }
        public bool IsPolicyLocked { get; set; }
    }

    
    public class FindPolicyRegistrationResult : SubmitResult
    {
        public string PolicyNumber { get; set; }
        public bool IsCommercialAccount { get; set; }
        public bool IsPolicyLocked { get; set; }
    }

    
    public class ValidateRegistrationResult : SubmitResult
    {
        /// <summary>
        /// Per-insured row, so a caller can see which names on the policy are already registered,
        /// apart from the result-level flag.
        /// </summary>
        public class Insured
        {
            public string Name { get; set; }
            public int CustomerId { get; set; }
            public bool IsAlreadyRegistered { get; set; }
        }

        public string VerifiedPolicyNumber { get; set; }
        /// <summary>
        /// Starts as an empty list, so a result with no insureds has Count 0 rather than null
        /// unless null is assigned.
        /// </summary>
        public System.Collections.Generic.List <Insured> Insureds { get; set; } = new System.Collections.Generic.List <Insured>();
        public bool IsAlreadyRegistered { get; set; }
        public bool IsPolicyInvalid { get; set; }
        public bool IsPolicyMissingPIN { get; set; }
        public bool IsCustomerNotFound { get; set; }
        public bool IsPolicyLocked { get; set; }
    }

    /// <summary>
    /// PhotoId is the id that later image calls use to address the stored photo.
    /// </summary>
    public class UploadImageResult : SubmitResult
    {
        public int PhotoId { get; set; }
    }
}
