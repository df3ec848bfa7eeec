/*
 * Sets up the Android activity: once the base setup is done, it picks the fingerprint dialog
 * fragment for the brand that ICompanyService reports, and then loads the shared App.
 */
using Android.OS;
using Plugin.Fingerprint;
using TorleLin.Helpers;
using TorleLin.UI.Android;
using Xamarin.Forms;

namespace TorleLin.Droid
{
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The fragment type is set before LoadApplication, so it is in place before any page
            // can ask for a fingerprint.
            if (DependencyService.Get<ICompanyService>().IsBrameren())
                CrossFingerprint.SetDialogFragmentType<CustomFingerprintDialogFragmentBrameren>();
            else
                CrossFingerprint.SetDialogFragmentType<CustomFingerprintDialogFragmentIntegrity>();

            LoadApplication(new App());
        }
    }
}
