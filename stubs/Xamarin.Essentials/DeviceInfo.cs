// Stand-in for the Xamarin.Essentials package: facts about the device and its screen.
using System;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>
        /// These values are fixed here, whereas the package reads them from the device.
        /// </summary>
        public static string Platform { get; } = "Android";
        public static string Model { get; } = "Emulator";
        public static string VersionString { get; } = "11";

        public static Version Version => Version.TryParse(VersionString.Contains(".") ? VersionString : VersionString + ".0", out var v) ? v : new Version(0, 0);
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        // In pixels.
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo { get; } = new DisplayInfo(1080, 1920, 2.625);
    }
}
