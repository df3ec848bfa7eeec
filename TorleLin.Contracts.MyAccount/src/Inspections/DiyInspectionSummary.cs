/*
 * Inspection status without photos: the same identity and progress fields as DiyInspectionDetail,
 * plus display text and two mode flags.
 */
using System;

namespace TorleLin.Contracts.MyAccount.Inspections
{
    public class DiyInspectionSummary
    {
        public int InspectionId { get; set; }
        public string VendorInspectionId { get; set; }
        public string PolicyNumber { get; set; }
        public string PolicyMod { get; set; }
        public string PolicySymbol { get; set; }
        public DateTime CreateDate { get; set; }
        public bool? HasUserStarted { get; set; }
        public DateTime? DateTimeUserSubmittedPhotos { get; set; }
        public bool? HasSubmittedVendorPhotos { get; set; }
        public bool? HasRemovedPolicyInspectionReminder { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Ready-made display strings; nothing in this type computes them from the dates.
        /// </summary>
        public string DaysRemainingMessage { get; set; }
        public string DiyActionButtonText { get; set; }
        public string DiyActionButtonMessage { get; set; }
        public bool IsActive { get; set; }
        public bool IsViewPhotosOnly { get; set; }
    }
}
