/*
 * Serializable photo and photo-category records. With DataContractSerializer only DataMember
 * properties are written, and every property here is marked.
 */
using System;
using System.Runtime.Serialization;

namespace TorleLin.Contracts.MyAccount.Inspections
{
    [DataContract]
    public class InspectionPhoto
    {
        [DataMember]
        public int ImageId { get; set; }
        [DataMember]
        public string PolicyNumber { get; set; }
        /// <summary>
        /// InspectionId is a string here, while the inspection models and requests use int.
        /// </summary>
        [DataMember]
        public string InspectionId { get; set; }
        [DataMember]
        public string ImageLabel { get; set; }
        /// <summary>
        /// Coordinates are nullable here, but InspectionPhotoRequest uses plain float, which
        /// defaults to 0.
        /// </summary>
        [DataMember]
        public float? Latitude { get; set; }
        [DataMember]
        public float? Longitude { get; set; }
        /// <summary>
        /// Thumbnail and full image are kept as separate byte arrays.
        /// </summary>
        [DataMember]
        public byte[] ThumbnailPhoto { get; set; }
        [DataMember]
        public byte[] FullPhoto { get; set; }
        [DataMember]
        public DateTime CreateDate { get; set; }
        [DataMember]
        public int? CategoryId { get; set; }
    }

    [DataContract]
    public class InspectionPhotoCategory
    {
        [DataMember]
        public int CategoryId { get; set; }
        [DataMember]
        public string CategoryName { get; set; }
        [DataMember]
        public bool IsMandatory { get; set; }
        /// <summary>
        /// Photo count limits are nullable, so a missing limit is null rather than 0.
        /// </summary>
        [DataMember]
        public int? MinimumNumberPhotos { get; set; }
        [DataMember]
        public int? MaximumNumberPhotos { get; set; }
        [DataMember]
        public int? SortOrder { get; set; }
        [DataMember]
        public int? ProgramType { get; set; }
    }
}
