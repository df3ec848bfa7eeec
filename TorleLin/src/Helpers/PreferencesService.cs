using System.Threading.Tasks;
using TorleLin.Data.MyAccount;

namespace TorleLin.Helpers
{
    /// <summary>
    /// Methods for saving and reading of user preferences
    /// </summary>
    public class PreferencesService : IPreferencesService
    {
        /// <summary>
        /// Each instance creates its own cache provider rather than receiving one.
        /// </summary>
        private readonly ICacheProvider _CacheProvider = new CacheProvider();

        /// <summary>
        /// True if the user has opt'd in to using fingerprint security
        /// </summary>
        public async Task<bool?> IsFingerprintPreferenceEnabled()
        {
            try
            {
                return await _CacheProvider.GetSecurePersistentObject<bool?>(CacheKeyType.FingerprintPreference);
            }
            catch
            {
                // A read failure is reported as false rather than null, so it looks like an
                // explicit opt-out.
                return false; // Treat an error as not enabled
            }
        }

        public async Task SaveFingerprintPreference(bool isEnabled)
        {
            await _CacheProvider.InsertSecurePersistentObject(CacheKeyType.FingerprintPreference, isEnabled);
        }

        /// <summary>
        /// Same null and error rules as the fingerprint preference.
        /// </summary>
        public async Task<bool?> IsSaveUsernamePreferenceEnabled()
        {
            try
            {
                return await _CacheProvider.GetSecurePersistentObject<bool?>(CacheKeyType.SaveUsername);
            }
            catch
            {
                return false; // Treat an error as not enabled
            }
        }

        public async Task SaveUsernamePreference(bool isEnabled)
        {
            await _CacheProvider.InsertSecurePersistentObject(CacheKeyType.SaveUsername, isEnabled);
        }
    }
}
