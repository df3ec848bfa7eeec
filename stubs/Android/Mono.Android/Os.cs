// Stand-in for Mono.Android's Android.OS, Java.IO, Android.Widget (Toast) and Android.Graphics members that 004 calls.
using System;
using System.IO;

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { R = 30 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>The device's API level.</summary>
            public static BuildVersionCodes SdkInt { get; } = BuildVersionCodes.R;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => App.Application.Context.ExternalStorageDirectory;
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { Path = path; }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool SetReadable(bool readable)
        {
            if (!System.IO.File.Exists(Path)) return false;
            if (!OperatingSystem.IsWindows())
            {
                // Sets read for owner, group and others; Java's one-argument setReadable sets the
                // owner's alone.
                var read = UnixFileMode.UserRead | UnixFileMode.GroupRead | UnixFileMode.OtherRead;
                var mode = System.IO.File.GetUnixFileMode(Path);
                System.IO.File.SetUnixFileMode(Path, readable ? mode | read : mode & ~read);
            }
            return true;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b) { R = (byte)r; G = (byte)g; B = (byte)b; }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
    }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast
    {
        readonly string _text;

        Toast(string text) { _text = text; }

        /// <summary>
        /// Context and duration are ignored; Show prints the text instead of displaying it for that
        /// length.
        /// </summary>
        public static Toast MakeText(Content.Context context, string text, ToastLength duration) => new Toast(text);
        public void Show() => Console.WriteLine("toast: " + _text);
    }
}
