// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Net and Android.App members that 004 calls.
// The host plays the phone: the context's folders are real folders under the device folder it names,
// and starting a view activity prints what would open.
using System;
using System.Collections.Generic;
using System.IO;

namespace Android.Content
{
    public class Context
    {
        readonly HashSet<string> _granted = new HashSet<string>();

        public Context(string packageName, string deviceFolder) { PackageName = packageName; Root = deviceFolder; }

        public string PackageName { get; }
        internal string Root { get; }
        public PM.PackageManager PackageManager { get; } = new PM.PackageManager();
        public Java.IO.File FilesDir => Folder("data", "data", PackageName, "files");
        public Java.IO.File GetExternalFilesDir(string type) => Folder("sdcard", "Android", "data", PackageName, "files", type ?? "");
        internal Java.IO.File ExternalStorageDirectory => Folder("sdcard");

        Java.IO.File Folder(params string[] parts)
        {
            var path = Path.Combine(Root, Path.Combine(parts));
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public void GrantUriPermission(string toPackage, Net.Uri uri, ActivityFlags modeFlags)
        {
            // Only read grants are recorded; Android also records a write grant when
            // GrantWriteUriPermission is set.
            if ((modeFlags & ActivityFlags.GrantReadUriPermission) != 0) _granted.Add(toPackage + " " + uri);
        }

        public void StartActivity(Intent intent)
        {
            var viewer = PackageManager.QueryIntentActivities(intent, PM.PackageInfoFlags.MatchDefaultOnly);
            if (viewer.Count == 0) throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
            var uri = intent.Data;
            // A content uri sent without a read grant fails here, in the caller; on Android the
            // start goes ahead and the viewer app is refused when it reads the uri. File uris pass
            // here, while Android throws FileUriExposedException for them in apps targeting API 24
            // or higher.
            if (uri.Scheme == "content" && (intent.Flags & ActivityFlags.GrantReadUriPermission) == 0
                && !_granted.Contains(viewer[0].ActivityInfo.PackageName + " " + uri))
                throw new UnauthorizedAccessException("Permission Denial: " + uri);
            Console.WriteLine($"view {uri.File} as {intent.Type}");
        }
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, GrantPrefixUriPermission = 0x80,
        ClearWhenTaskReset = 0x80000, NewTask = 0x10000000, NoHistory = 0x40000000
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action) { Action = action; }

        public string Action { get; }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetDataAndType(Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags { MatchDefaultOnly = 0x10000 }

    public class ActivityInfo { public string PackageName { get; set; } }
    public class ResolveInfo { public ActivityInfo ActivityInfo { get; set; } }

    /// <summary>The phone's one viewer is the host's console: it takes every view intent.</summary>
    public class PackageManager
    {
        public const string ConsoleViewer = "console.viewer";

        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            intent.Action == Intent.ActionView && intent.Data != null
                ? new List<ResolveInfo> { new ResolveInfo { ActivityInfo = new ActivityInfo { PackageName = ConsoleViewer } } }
                : new List<ResolveInfo>();
    }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string _text;

        internal Uri(string text, string file) { _text = text; File = file; }

        public string Scheme => _text.Substring(0, _text.IndexOf(':'));
        /// <summary>The device file behind this uri (what the host prints).</summary>
        public string File { get; }

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath, file.AbsolutePath);
        public override string ToString() => _text;
    }
}

namespace Android.App
{
    /// <summary>An activity of the app: its package and folders are the application context's.</summary>
    public class Activity : Content.Context
    {
        public Activity() : base(Application.Context.PackageName, Application.Context.Root) { }

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        /// <summary>Android's launch of the activity (the host calls it).</summary>
        public void PerformCreate(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    public class Application
    {
        /// <summary>The application context; the host sets it as the Android start does.</summary>
        public static Content.Context Context { get; set; }
    }
}

namespace AndroidX.Core.Content
{
    public class FileProvider
    {
        /// <summary>Content uri for a file under the app's files folder (the provider's configured root).</summary>
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var relative = System.IO.Path.GetRelativePath(context.FilesDir.AbsolutePath, file.AbsolutePath);
            if (relative.StartsWith("..") || System.IO.Path.IsPathRooted(relative))
                throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
            return new Android.Net.Uri($"content://{authority}/files/{relative.Replace('\\', '/')}", file.AbsolutePath);
        }
    }
}
