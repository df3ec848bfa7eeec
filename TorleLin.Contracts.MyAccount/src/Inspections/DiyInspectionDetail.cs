/*
 * Full state of one inspection as returned by GetInspection: identifiers, creation, submission and
 * end timestamps, progress flags and its photos.
 */
using System;
using System.Collections.Generic;

namespace TorleLin.Contracts.MyAccount.Inspections
{
    public class DiyInspectionDetail
    {
        public int InspectionId { get; set; }
        public string VendorInspectionId { get; set; }
        public string PolicyNumber { get; set; }
        public string PolicyMod { get; set; }
        public string PolicySymbol { get; set; }
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// Nullable flags and dates: null is a separate state from false, so test for true or
        /// HasValue instead of negating.
        /// </summary>
        public bool? HasUserStarted { get; set; }
        public DateTime? DateTimeUserSubmittedPhotos { get; set; }
        public bool? HasSubmittedVendorPhotos { get; set; }
        public bool? HasRemovedPolicyInspectionReminder { get; set; }
        public DateTime? EndDate { get; set; }
        public List<Photo> PhotoList { get; set; }
        public bool UserJustSubmitted { get; set; }
    }

    /// <summary>
    /// One photo of an inspection. GetFullImage returns this type with the image in PhotoBytes.
    /// </summary>
    public class Photo
    {
        public int PhotoId { get; set; }
        public int? PhotoTypeId { get; set; }
        public int PhotoApiPhotoId { get; set; }
        public string Label { get; set; }
        public byte[] PhotoBytes { get; set; }
    }
}
