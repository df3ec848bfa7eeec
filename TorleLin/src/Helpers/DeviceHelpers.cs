/*
 * Static helpers for device features: opening a maps app, describing and identifying the device,
 * location permission and position, biometric authentication, and camera or gallery photos. The
 * methods work independently of each other. Their only shared state is _forceBiometricsLives,
 * which, once set, makes both fingerprint methods skip the sensor. Every method here that catches
 * exceptions turns them into a fallback value such as false or "unknown", and the location check
 * also shows an alert. CurrentPosition and the photo methods let exceptions propagate.
 */
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;
using TorleLin.UI;
using System.Diagnostics;
using Plugin.Media;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Xamarin.Forms.Maps;
using System;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Net;
using Xamarin.Forms.Xaml;

namespace TorleLin.Helpers
{
    using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

    public static class DeviceHelper
    {
        #region Device
        /// <summary>
        /// SecureStorage key under which GetDeviceId keeps its generated identifier; changing it
        /// makes every device generate a new id.
        /// </summary>
        const string DeviceIdKey = "brameren_device_id";

        public static void OpenMapAppForAddress(string address)
        {
            // The iOS and Android branches encode with WebUtility.UrlEncode, which turns a space
            // into '+'. The Bing Maps branch uses Uri.EscapeDataString, which gives '%20', so "a
            // b" becomes "a+b" or "a%20b".
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    Device.OpenUri(new System.Uri(string.Format("http://maps.apple.com/?q={0}", WebUtility.UrlEncode(address))));
                    break;
                case Device.Android:
                    Device.OpenUri(new System.Uri(string.Format("geo:0,0?q={0}", WebUtility.UrlEncode(address))));
                    break;
                // default shares the UWP branch, so any other platform also gets a bingmaps URI.
                default:
                case Device.UWP:
                    Device.OpenUri(new System.Uri(string.Format("bingmaps:?where={0}", Uri.EscapeDataString(address))));
                    break;
            }
        }

        public static string GetDeviceInfo()
        {
            // Platform, model and OS version, in that order, joined by single spaces.
            return Xamarin.Essentials.DeviceInfo.Platform + " " +
                   Xamarin.Essentials.DeviceInfo.Model + " " +
                   Xamarin.Essentials.DeviceInfo.Version;
        }

        public static async Task<string> GetDeviceId()
        {
            try
            {
                // A stored id is returned as is, so the same id comes back on every later call.
                var id = await SecureStorage.GetAsync(DeviceIdKey);
                if (id != null)
                    return id;

                id = Guid.NewGuid().ToString();

                await SecureStorage.SetAsync(DeviceIdKey, id);

                return id;
            }
            catch
            {
                // Any SecureStorage failure, on read or write, yields the literal "unknown", and
                // that value is not stored.
                return "unknown";
            }
        }

        public static async Task<bool> CheckSetLocationPermissionStatus()
        {
            try
            {
                // The prompt runs only when permission is not already granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Location);
                if (status != PermissionStatus.Granted)
                {
                    // The rationale alert is awaited, so the system request appears only after the
                    // user dismisses it.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Location))
                    {
                        await Application.Current.MainPage.DisplayAlert("Need location", "This application needs permissions to access location.", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Location);

                    // If the result has no Location entry, status keeps its earlier value, which
                    // was not Granted, so the method returns false.
                    if (results.ContainsKey(Permission.Location))
                    {
                        status = results[Permission.Location];
                    }
                }


                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                // location access probably isn't on
                await Application.Current.MainPage.DisplayAlert("Location Access", "Location services may not be enabled on this device, " +
                    "please verify settings and try again, using default location.", "OK");

            }


            // Reached for any status other than Granted and after any exception.
            return false;


        }

        /// <summary>
        /// The device's position, waiting up to timeoutMs for a fix; null when the device has none.
        /// </summary>
        public static async Task<Position?> CurrentPosition(int timeoutMs)
        {
            // Medium accuracy; timeoutMs becomes a TimeSpan, so 5000 allows five seconds for a
            // fix.
            var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromMilliseconds(timeoutMs)));
            if (location == null)
                return null;
            // Only latitude and longitude are kept, as a Xamarin.Forms.Maps Position.
            return new Position(location.Latitude, location.Longitude);
        }
        #endregion

        #region Fingerprint
        /// <summary>
        /// Set only by ForceBiometricsLive. When true, AuthenticateFingerprint asks the user
        /// through an alert instead of the sensor, and HasFingerprintSensor reports true.
        /// </summary>
        static bool _forceBiometricsLives = false;

        public static async Task<bool> AuthenticateFingerprint()
        {
            if (_forceBiometricsLives)
            {


                // With two buttons, DisplayAlert returns true for the first ("Success") and false
                // for the second ("Fail").
                var success = await Application.Current.MainPage.DisplayAlert(
                "Biometrics", "Fake biometrics", "Success", "Fail");
                return success;
            }

            try
            {


                // AllowAlternativeAuthentication lets the platform offer a non-biometric fallback
                // within this prompt.
                var request = new AuthenticationRequestConfiguration("Confirm fingerprint to continue")
                {
                    AllowAlternativeAuthentication = true,
                    FallbackTitle = "Cancel",
                    UseDialog = true,
                    CancelTitle = "Cancel"
                };
                var result = await CrossFingerprint.Current.AuthenticateAsync(request);

                // A cancelled or failed check gives Authenticated false; an exception also yields
                // false below.
                return result.Authenticated;
            }

            catch
            {
                return false;
            }

        }

        /// <summary>
        /// [Conditional("DEBUG")] keeps calls to this method only in builds that define DEBUG, so
        /// in other builds the flag stays false.
        /// </summary>
        [Conditional("DEBUG")]
        static void ForceBiometricsLive()
        {
            _forceBiometricsLives = true;
        }

        public static async Task<bool> HasFingerprintSensor()
        {
            if (_forceBiometricsLives)
                return true;


            try
            {

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        {
                            // The false argument checks availability for biometrics alone, without
                            // counting alternative authentication.
                            var available = await CrossFingerprint.Current.IsAvailableAsync(false);

                            return available;
                        }

                    case Device.Android:
                        {
                            var available = await CrossFingerprint.Current.IsAvailableAsync(false);

                            // Android also requires the OS version reported by IFileOperations to
                            // be at least 23, so version 22 returns false even when a sensor is
                            // present.
                            return available &&
                                   DependencyService.Get<IFileOperations>().GetOsVersion() >= 23;
                        }

                    default:
                        break;
                }

                // Platforms other than iOS and Android report no sensor.
                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Media Photo/Picture

        public static bool CanTakePicture()
        {
            // Both a camera and support for taking photos are required.
            return CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported;
        }

        public static bool CanChoosePicture()
        {
            return CrossMedia.Current.IsPickPhotoSupported;
        }

        public static async Task<MediaFile> ChoosePicture()
        {
            var file = await CrossMedia.Current.PickPhotoAsync();

            if (file == null)
            {
                return null;
            }

            return file;
        }

        public static async Task<byte[]> TakePictureGetBytes()
        {
            // A small size, quality 30 and rotation keep the capture light before the resize
            // below; the photo is not saved to the album.
            var file = await CrossMedia.Current.TakePhotoAsync(new
                StoreCameraMediaOptions
            {
                Directory = "Test",
                SaveToAlbum = false,
                CompressionQuality = 30,
                PhotoSize = PhotoSize.Small,
                DefaultCamera = CameraDevice.Rear,
                RotateImage = true
            });

            // null means no photo came back, for example when the capture was cancelled.
            if (file == null)
            {
                return null;
            }

            // ImageToByteArray disposes the MediaFile, so only the copied bytes are used from here
            // on.
            var x = ImageToByteArray(file);

            using (var img = SixLabors.ImageSharp.Image.Load(x))
            {
                // The output is 800 by 600 pixels whatever the shape of the capture, so a portrait
                // photo is stretched into landscape.
                img.Mutate(h => h.Resize(800, 600));

                using (var outStream = new MemoryStream())
                {
                    // Re-encoded as JPEG with the library's default encoder settings.
                    img.Save(outStream, SixLabors.ImageSharp.Formats.Jpeg.JpegFormat.Instance);

                    return outStream.ToArray();
                }
            }

        }

        private static byte[] ImageToByteArray(MediaFile file)
        {
            using (var output = new MemoryStream())
            {
                // Reads through the rotation-adjusting stream, so the bytes carry the corrected
                // orientation.
                using (var stream = file.GetStreamWithImageRotatedForExternalStorage())
                {
                    stream.CopyTo(output);
                }
                // The MediaFile is disposed here, so callers must not use the file after passing
                // it in.
                file.Dispose();
                return output.ToArray();
            }
        }

        public static async Task<CameraSnapshot> TakePicture(
           string directory,
           string fileName,
           bool saveToAlbum = true)
        {
            var snapshot = new CameraSnapshot();
            // Awaited before taking the photo so the media plugin is ready.
            await CrossMedia.Current.Initialize();


            var file = await CrossMedia.Current.TakePhotoAsync(new
                StoreCameraMediaOptions
            {
                Directory = directory,
                Name = fileName,
                SaveToAlbum = saveToAlbum
            });

            if (file == null)
            {
                return null;
            }

            snapshot.MediaFile = file;

            // The factory opens the stream and then disposes the MediaFile. Once the image first
            // loads, snapshot.MediaFile must not be read again.
            snapshot.ImageSource = ImageSource.FromStream(() =>
            {
                var temp = file.GetStream();
                file.Dispose();
                return temp;
            });

            return snapshot;
        }

        #endregion
    }

    /// <summary>
    /// Returned by TakePicture: the captured file together with an ImageSource whose loading
    /// disposes that file.
    /// </summary>
    public class CameraSnapshot
    {
        public MediaFile MediaFile { get; set; }

        public ImageSource ImageSource { get; set; }
    }
}
