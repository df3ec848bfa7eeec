/*
 * Declares asynchronous save and read of fingerprint and save-username flags, where each read
 * returns a nullable bool, so callers must handle null as well as true and false.
 */
using System.Threading.Tasks;

namespace TorleLin.Helpers
{
    public interface IPreferencesService
    {
        Task<bool?> IsFingerprintPreferenceEnabled();
        Task SaveFingerprintPreference(bool isEnabled);
        Task<bool?> IsSaveUsernamePreferenceEnabled();
        Task SaveUsernamePreference(bool isEnabled);
    }
}
