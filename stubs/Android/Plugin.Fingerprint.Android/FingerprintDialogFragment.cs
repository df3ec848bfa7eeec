// Stand-in for the Android part of the Plugin.Fingerprint package: the fingerprint dialog fragment that apps
// customise, with the ids of its layout. Shown by the device stand-in when the app asks for a fingerprint.
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int fingerprint_txtReason = 0x7f0a0101;
            public const int fingerprint_imgFingerprint = 0x7f0a0102;
            public const int fingerprint_btnFallback = 0x7f0a0103;
            public const int fingerprint_btnCancel = 0x7f0a0104;
        }
    }
}

namespace Plugin.Fingerprint.Dialog
{
    public class FingerprintDialogFragment
    {
        protected AuthenticationRequestConfiguration Configuration { get; private set; }
        public Color PositiveColor { get; set; }
        public Color NegativeColor { get; set; }

        /// <summary>The dialog's layout: reason, sensor icon, fallback and cancel buttons.</summary>
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = new ViewGroup();
            view.Children.Add(new TextView { Id = Resource.Id.fingerprint_txtReason, Text = Configuration.Reason });
            view.Children.Add(new ImageView { Id = Resource.Id.fingerprint_imgFingerprint });
            view.Children.Add(new Button
            {
                Id = Resource.Id.fingerprint_btnFallback, Text = Configuration.FallbackTitle ?? "Use fallback",
                Visibility = Configuration.AllowAlternativeAuthentication ? ViewStates.Visible : ViewStates.Gone
            });
            view.Children.Add(new Button { Id = Resource.Id.fingerprint_btnCancel, Text = Configuration.CancelTitle ?? "Cancel" });
            return view;
        }

        /// <summary>Shows the dialog for a request: returns the view the user sees.</summary>
        public View Show(AuthenticationRequestConfiguration configuration)
        {
            Configuration = configuration;
            return OnCreateView(new LayoutInflater(), null, null);
        }
    }
}
