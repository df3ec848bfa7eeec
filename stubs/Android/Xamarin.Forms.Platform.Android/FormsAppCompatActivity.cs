// Stand-in for Xamarin.Forms' Android platform: the app's activity base class, whose LoadApplication hands the app to the
// platform (the host, which runs and shows it).
using System;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>Set by the host: runs the application an activity loads.</summary>
        public static Action<Application> Loaded { get; set; }

        protected void LoadApplication(Application application) => Loaded(application);
    }
}
