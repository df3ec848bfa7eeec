/*
 * Reference lists returned by GetPhotoTypesAndCatgories: photo types with mandatory flags, count
 * limits and help text, and the categories used to group them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorleLin.Contracts.MyAccount.Inspections
{
    [DataContract]
    public class PhotoTypesCategories
    {
        [DataMember]
        public List<PhotoType> PhotoTypes { get; set; }

        /// <summary>
        /// Lists are not initialized, so they are null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public List<PhotoCategory> PhotoCategories { get; set; }
    }

    public class PhotoType
    {
        public int PhotoTypeId { get; set; }
        public string Name { get; set; }
        public bool? IsMandatory { get; set; }
        public int? MinimumNumberPhotos { get; set; }
        public int? MaximumNumberPhotos { get; set; }
        public int? SortOrder { get; set; }
        public string HelpText { get; set; }
        /// <summary>
        /// Nullable, so a photo type may carry no category id.
        /// </summary>
        public int? PhotoCategoryId { get; set; }
        public string SubText { get; set; }
    }

    public class PhotoCategory
    {
        public int PhotoCategoryId { get; set; }
        public string Name { get; set; }
        public int? SortOrder { get; set; }
    }
}
