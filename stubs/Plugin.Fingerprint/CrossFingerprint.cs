// Stand-in for the Plugin.Fingerprint package: the device's fingerprint sensor, answered by the device stand-in.
using System;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; }
        public string CancelTitle { get; set; }
        public string FallbackTitle { get; set; }
        public bool AllowAlternativeAuthentication { get; set; }
        public bool UseDialog { get; set; } = true;
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }
}

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        // Hook set by the device stand-in: shows the reason and returns whether the user's finger was
        // recognised. Left null, the device has no fingerprint sensor.
        public static Func<string, Task<bool>> Prompt { get; set; }

        public static FingerprintImplementation Current { get; } = new FingerprintImplementation();

        /// <summary>The dialog fragment the app set for the fingerprint dialog (Android), which the device shows.</summary>
        public static Type DialogFragmentType { get; private set; }

        public static void SetDialogFragmentType<TFragment>() where TFragment : class => DialogFragmentType = typeof(TFragment);
    }

    public class FingerprintImplementation
    {
        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(CrossFingerprint.Prompt != null);
        }

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            var ok = CrossFingerprint.Prompt != null && await CrossFingerprint.Prompt(config.Reason);
            return new FingerprintAuthenticationResult { Authenticated = ok };
        }
    }
}
