/*
 * Upload payload for UploadImage. The update form adds PhotoId so UpdateImage can target a photo
 * already stored.
 */
namespace TorleLin.Contracts.MyAccount.Inspections
{
    public class InspectionPhotoRequest
    {
        public string PolicyNumber { get; set; }
        public int InspectionId { get; set; }
        public string ImageLabel { get; set; }
        public float Latitude { get; set; }
        public float Longitude { get; set; }
        /// <summary>
        /// The image is a string here, unlike the byte arrays in Photo and InspectionPhoto.
        /// </summary>
        public string FullPhoto { get; set; }
        public int TypeId { get; set; }
    }

    public class InspectionPhotoUpdateRequest : InspectionPhotoRequest
    {
        public int PhotoId { get; set; }
    }
}
