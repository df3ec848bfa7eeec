// Stand-in for the Plugin.Media package: the device camera and photo picker, answered by the device stand-in.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        // Hook set by the device stand-in: takes a photo with the options given and returns it, or null
        // when the user dismisses the camera. Left null, the device has no camera.
        public static Func<StoreCameraMediaOptions, Task<MediaFile>> TakePhoto { get; set; }

        // Hook set by the device stand-in: lets the user pick a photo, or returns null when cancelled.
        // Left null, the device has no photo gallery.
        public static Func<Task<MediaFile>> PickPhoto { get; set; }

        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public bool IsCameraAvailable => CrossMedia.TakePhoto != null;
        public bool IsTakePhotoSupported => CrossMedia.TakePhoto != null;
        public bool IsPickPhotoSupported => CrossMedia.PickPhoto != null;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return CrossMedia.TakePhoto == null ? Task.FromResult<MediaFile>(null) : CrossMedia.TakePhoto(options);
        }

        public Task<MediaFile> PickPhotoAsync()
        {
            return CrossMedia.PickPhoto == null ? Task.FromResult<MediaFile>(null) : CrossMedia.PickPhoto();
        }
    }
}
