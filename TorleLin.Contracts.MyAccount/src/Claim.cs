/*
 * Claim display model: a Claim holds policy, status, adjuster and other-party details plus a list
 * of ClaimProgressStep entries. Each step carries up to four description lines, a step number, a
 * completion flag and an optional date.
 */
using System;
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount
{
    public class Claim
    {
        /// <summary>
        /// Internal, so only code in this assembly can read or set the reported date; the public
        /// members carry the loss date only as DateOfLoss text.
        /// </summary>
        internal DateTime? DateReported { get; set; }

        public string PolicyName { get; set; }
        public string PolicyNumber { get; set; }
        public string Status { get; set; }
        public string DateOfLoss { get; set; }
        public string ClaimNumber { get; set; }
        public string AdjusterName { get; set; }
        public string AdjusterPhone { get; set; }
        public List<ClaimProgressStep> Steps { get; set; }
        public bool IsPending { get; set; }
        public bool IsClosed { get; set; }
        public bool IsFirstParty { get; set; }
        public bool ShowOtherParties { get; set; }
        public List<string> OtherParties { get; set; }
        public bool ShowAdjusterEmailLink { get; set; }
        public string ProductIcon { get; set; }
    }

    public class ClaimProgressStep
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string Description4 { get; set; }
        public int StepNumber { get; set; }
        public bool IsComplete { get; set; }
        public DateTime? StepDate { get; set; }
        /// <summary>
        /// Sort key that falls back to DateTime.MinValue when StepDate is null, so in an ascending
        /// sort undated steps come before every dated step.
        /// </summary>
        internal DateTime OrderDate => StepDate ?? DateTime.MinValue;
    }
}
