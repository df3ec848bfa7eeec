/*
 * Asynchronous store for a single UserCredentials value that can be inserted, read back and
 * removed.
 */
using System.Threading.Tasks;

namespace TorleLin.Helpers
{
    public interface ICredentialsStore
    {
        Task InsertCredentials(UserCredentials userCredential);

        Task RemoveCredentials();

        Task<UserCredentials> GetCredentials();
    }
}
