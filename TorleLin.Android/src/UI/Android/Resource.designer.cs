// The part of the Resource class that the Android build generates for this project: the ids of the
// Plugin.Fingerprint dialog layout, merged in from the plugin.
namespace TorleLin.UI.Android
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int fingerprint_txtReason = Plugin.Fingerprint.Resource.Id.fingerprint_txtReason;
            public const int fingerprint_imgFingerprint = Plugin.Fingerprint.Resource.Id.fingerprint_imgFingerprint;
            public const int fingerprint_btnFallback = Plugin.Fingerprint.Resource.Id.fingerprint_btnFallback;
            public const int fingerprint_btnCancel = Plugin.Fingerprint.Resource.Id.fingerprint_btnCancel;
        }
    }
}
