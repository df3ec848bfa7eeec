/*
 * Gives the Xamarin.Forms shared code Android file handling through IFileOperations, registered
 * with DependencyService by the assembly attribute below. SaveBytes and GetPath both resolve names
 * against the current activity's internal FilesDir, and OpenFile reads from that same folder, so a
 * file saved by name can then be opened as a PDF by that name. GetPathWithSubdirectory and
 * OpenPassFile build their paths under external storage by plain string concatenation instead.
 * Every Context use goes through CurrentContext, which looks up the foreground activity again on
 * each access.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using TorleLin.Droid.DeviceServices;
using TorleLin.UI;
using Java.IO;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Path = System.IO.Path;

[assembly: Dependency(typeof(FileOperations))]
namespace TorleLin.Droid.DeviceServices
{
    public class FileOperations : IFileOperations
    {
        /// <summary>
        /// Evaluated on every access, so each call uses whichever activity CrossCurrentActivity
        /// reports at that moment.
        /// </summary>
        private Context CurrentContext => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

        /// <summary>
        /// Always false here, regardless of which apps are installed.
        /// </summary>
        public bool HasWalletCapabilities() => false;

        public void SaveBytes(string filename, byte[] content)
        {
            var folder = CurrentContext.FilesDir.Path;
            System.IO.File.WriteAllBytes(Path.Combine(folder, filename), content);
        }
        public string GetPath(string filename)
        {
            var folder = CurrentContext.FilesDir.Path;
            string path = Path.Combine(folder, filename);
            return path;
        }

        public string GetPathWithSubdirectory(string filename, string subDirectory)
        {
            var folder = Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
            // Only "/Pictures" carries its own slash, so callers supply separators: subDirectory
            // "/a/" and filename "b.png" give folder + "/Pictures/a/b.png".
            string path = folder + "/Pictures" + subDirectory +  filename;
            return path;
        }


        public async Task OpenFile(string filename)
        {
            try
            {
                // Status is checked first and requested only when not granted; an already granted
                // status skips both the rationale and the request.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(
                        Permission.Storage))
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Need storage",
                            "To view files this application needs permissions to access storage.", "OK");
                    }

                    //Best practice to always check that the key exists
                    var results =
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    // If the result lacks the key, status keeps its earlier non-granted value and
                    // no viewer is started.
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                if (status == PermissionStatus.Granted)
                {
                    // Same folder and combination as SaveBytes and GetPath.
                    var filePath = Path.Combine(CurrentContext.FilesDir.Path, filename);
                    var file = new Java.IO.File(filePath);
                    // The authority must match a FileProvider the app declares, otherwise
                    // GetUriForFile throws and the general catch shows its message as a toast.
                    var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(CurrentContext,
                        CurrentContext.PackageName + ".fileprovider", file);
                    Intent intent = new Intent(Intent.ActionView);
                    intent.SetDataAndType(uri, "application/pdf");
                    intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                    intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewTask);

                    // The URI is granted to every package that can handle this view intent, since
                    // the receiving viewer is not known in advance.
                    var resInfoList = CurrentContext.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
                    foreach (var resolveInfo in resInfoList)
                    {
                        var packageName = resolveInfo.ActivityInfo.PackageName;
                        CurrentContext.GrantUriPermission(packageName, uri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission | ActivityFlags.GrantPrefixUriPermission);
                    }

                    CurrentContext.StartActivity(intent);
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Storage Denied",
                        "Can not access storage on this device, try again.", "OK");
                }
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(CurrentContext, "No Application Available to View PDF", ToastLength.Short).Show();
            }
            catch (Exception ex)
            {
                // Message can be null, so the exception type name is shown instead.
                Toast.MakeText(CurrentContext, ex.Message ?? ex.GetType().Name, ToastLength.Short).Show();
            }
        }

        public int GetOsVersion()
        {
            // SdkInt is an int-backed enum whose hash code equals its numeric value, so this
            // returns the API level as a number.
            return Android.OS.Build.VERSION.SdkInt.GetHashCode();
        }

        public void OpenPassFile(string fileName, byte[] content)
        {
            var mimeType = "application/pkpass";

            //Get the root path in android device.
            string root = Android.OS.Environment.ExternalStorageDirectory.Path;
            // Also concatenated without a separator, so fileName must start with "/".
            string newFilePath = root + "/Brameren" + fileName;
            //Create a new pass file on device.
            System.IO.File.WriteAllBytes(newFilePath, content );
            var file = new Java.IO.File(newFilePath);
            file.SetReadable(true);
            var photoURI = Android.Net.Uri.FromFile(file);
            var newIntent = new Intent(Intent.ActionView);
            newIntent.SetDataAndType(photoURI, mimeType);
            // SetFlags replaces any flags already on the intent rather than adding to them.
            newIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearWhenTaskReset);
            //Start wallet app to handle the file.
            try
            {
                CurrentContext.StartActivity(newIntent);
            }
            catch (System.Exception)
            {
                Toast.MakeText(CurrentContext, "No Application Available to View File", ToastLength.Short).Show();
            }
        }
    }
}
