// Stand-in for the Xamarin.Essentials package: opening a web page in the device's browser.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Browser
    {
        // Hook set by the device stand-in: what the browser does with the address (default: prints it).
        public static Action<Uri> Opened { get; set; } = uri => Console.WriteLine("open " + uri);

        public static Task OpenAsync(string uri)
        {
            Opened(new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
