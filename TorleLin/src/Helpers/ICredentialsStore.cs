/*
 * Declares an asynchronous store for UserCredentials, with insert, remove, read and presence-check
 * calls, plus set and read calls for a device push token string.
 */
using System.Threading.Tasks;

namespace TorleLin.Helpers
{
    public interface ICredentialsStore
    {
        Task InsertCredentials(UserCredentials userCredential);
        Task RemoveCredentials();
        Task<UserCredentials> GetCredentials();
        Task<bool> HasStoredCredentials();
        Task SetDevicePushToken(string token);
        Task<string> GetDevicePushToken();
    }
}
