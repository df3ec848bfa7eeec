/*
 * Two fingerprint dialog fragments restyle the view built by the Plugin.Fingerprint base dialog.
 * Each first lets the base inflate its layout, then finds controls by resource id, shows
 * Configuration.Reason, sets the negative and positive colors, hides the cancel button and tints
 * the icon. The two classes have identical bodies, so a change to one has to be copied to the
 * other.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Plugin.Fingerprint.Dialog;

namespace TorleLin.UI.Android
{
    public class CustomFingerprintDialogFragmentIntegrity : FingerprintDialogFragment
    {
        private TextView _helpText;
        private Button _cancelButton;
        private Button _fallbackButton;
        private ImageView _icon;

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            // The base call has to run first because it inflates the layout that the FindViewById
            // calls below search.
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            view.FindViewById<TextView>(Resource.Id.fingerprint_txtReason).Text = Configuration.Reason; ;
            // Colors are set here, after the base has built the view, and the icon tint below
            // reads NegativeColor.
            NegativeColor = new global::Android.Graphics.Color(0, 152, 72);
            PositiveColor = new global::Android.Graphics.Color(127, 189, 66);
            _fallbackButton = view.FindViewById<Button>(Resource.Id.fingerprint_btnFallback);
            _cancelButton = view.FindViewById<Button>(Resource.Id.fingerprint_btnCancel);
            // Invisible keeps the button's space in the layout, unlike Gone.
            _cancelButton.Visibility = ViewStates.Invisible;
            _icon = view.FindViewById<ImageView>(Resource.Id.fingerprint_imgFingerprint);
            // The starting tint uses NegativeColor, the RGB value 0, 152, 72 set above.
            _icon.SetColorFilter(NegativeColor);


            return view;
        }
    }

    /// <summary>
    /// Same behavior and colors as CustomFingerprintDialogFragmentIntegrity.
    /// </summary>
    public class CustomFingerprintDialogFragmentBrameren : FingerprintDialogFragment
    {
        private TextView _helpText;
        private Button _cancelButton;
        private Button _fallbackButton;
        private ImageView _icon;


        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            view.FindViewById<TextView>(Resource.Id.fingerprint_txtReason).Text = Configuration.Reason; ;
            NegativeColor = new global::Android.Graphics.Color(0, 152, 72);
            PositiveColor = new global::Android.Graphics.Color(127, 189, 66);
            _fallbackButton = view.FindViewById<Button>(Resource.Id.fingerprint_btnFallback);
            _cancelButton = view.FindViewById<Button>(Resource.Id.fingerprint_btnCancel);
            // The cancel button still takes up space but cannot be seen.
            _cancelButton.Visibility = ViewStates.Invisible;
            _icon = view.FindViewById<ImageView>(Resource.Id.fingerprint_imgFingerprint);
            // The tint is applied once, when the view is created.
            _icon.SetColorFilter(NegativeColor);


            return view;
        }
    }
}
