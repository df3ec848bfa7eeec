/*
 * Keeps the user's login credentials in the user-account cache, encrypting username and password
 * with the platform IEncryptionService before saving and decrypting them on read. The key comes
 * from GetEncryptionKey. It is a random key for this install held in secure storage and created on
 * the first save, or the built-in EncryptionKey when none exists yet. An EncryptionType marker in
 * secure storage tells GetCredentials whether the stored values are encrypted; without it they are
 * returned as stored. The device push token is kept apart, in the local-machine cache.
 */
using Plugin.Fingerprint.Abstractions;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorleLin.Data.MyAccount;
using TorleLin.UI;
using System;
using System.Security.Cryptography;

namespace TorleLin.Helpers
{
    public class CredentialsStore : ICredentialsStore

    {
        private readonly ICacheProvider _CacheProvider = new CacheProvider();
        /// <summary>
        /// Resolved once when the store is constructed; Encrypt and Decrypt must be given the same
        /// key for values to round-trip.
        /// </summary>
        private IEncryptionService EncryptionService = DependencyService.Get<IEncryptionService>();
        const CacheKeyType UserCacheKey = CacheKeyType.UserCredentials;
        // Reads only credentials saved before this install had its own key (see GetEncryptionKey).
        readonly string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// This install's own random key, kept in secure storage and made on the first save. Until
        /// then, credentials saved earlier are read with the built-in EncryptionKey.
        /// </summary>
        private async Task<string> GetEncryptionKey(bool create)
        {
            var key = await _CacheProvider.GetSecurePersistentObject<string>(CacheKeyType.EncryptionKey);
            if (string.IsNullOrEmpty(key) && create)
            {
                // 32 random bytes become a 44-character Base64 string: 11 groups of 3 bytes, each
                // written as 4 characters, with one '=' padding the last group.
                key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
                await _CacheProvider.InsertSecurePersistentObject(CacheKeyType.EncryptionKey, key);
            }
            // An empty string counts as a missing key in both checks, so it is never used as a key
            // itself.
            return string.IsNullOrEmpty(key) ? EncryptionKey : key;
        }


        public async Task InsertCredentials(UserCredentials userCredential)
        {
            // Passing true makes the first save also generate the key, so later reads, which pass
            // false, find that same key.
            var key = await GetEncryptionKey(true);
            UserCredentials encrypted = new UserCredentials((EncryptionService.Encrypt(userCredential.Username, key)),
                (EncryptionService.Encrypt(userCredential.Password, key)));

            // Written on every save; GetCredentials checks only that this marker is present, not
            // its value.
            await _CacheProvider.InsertSecurePersistentObject(CacheKeyType.EncryptionType, "AES");
            await _CacheProvider.InsertUserAccountObject(UserCacheKey, encrypted);
        }

        public async Task RemoveCredentials()
        {
            // Only the credentials entry is cleared; the key and the EncryptionType marker stay in
            // secure storage and are reused by the next save.
            await _CacheProvider.ClearUserAccountCache(CacheKeyType.UserCredentials);
        }

        public async Task<UserCredentials> GetCredentials()
        {

            var storedCredentials = await _CacheProvider.GetUserAccountObject<UserCredentials>(UserCacheKey);

            var encryptionMethod =
                await _CacheProvider.GetSecurePersistentObject<string>(CacheKeyType.EncryptionType);

            // A null entry means nothing was saved. A missing marker means the entry was written
            // without encryption, so it is returned unchanged.
            if (storedCredentials == null || string.IsNullOrEmpty(encryptionMethod))
            {
                return storedCredentials;
            }

            // create is false so a read never generates a key, which would not match the one the
            // stored values were encrypted with.
            var key = await GetEncryptionKey(false);
            UserCredentials credentials = new UserCredentials(
               EncryptionService.Decrypt(storedCredentials.Username, key), EncryptionService.Decrypt(storedCredentials.Password, key));

            return credentials;
        }

        public async Task<bool> HasStoredCredentials()
        {
            var credentials = await this.GetCredentials();

            // Both fields must be non-empty; GetCredentials can return null, hence the
            // null-conditional access.
            return !string.IsNullOrEmpty(credentials?.Username) && !string.IsNullOrEmpty(credentials?.Password);
        }

        public async Task SetDevicePushToken(string token)
        {
            // Keyed by the enum's name as a string, in the local-machine cache rather than the
            // user-account cache used for credentials.
            await _CacheProvider.InsertLocalMachineObject(CacheKeyType.DevicePushToken.ToString(), token);
        }

        public async Task<string> GetDevicePushToken()
        {
            try
            {
                // Any exception from the cache read yields string.Empty below; a read that
                // completes returns its value as is.
                return await _CacheProvider.GetLocalMachineObject<string>(CacheKeyType.DevicePushToken.ToString());
            }
            catch (Exception)
            {
                //Ignored
            }

            return string.Empty;
        }
    }
}
