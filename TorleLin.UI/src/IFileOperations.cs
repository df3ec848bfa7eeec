/*
 * Declares platform file services: saving bytes under a filename, building paths with or without a
 * subdirectory, opening files, passing pass content to a wallet, and OS queries.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TorleLin.UI
{
    public interface IFileOperations
    {
        void SaveBytes(string filename, byte[] content);
        string GetPath(string filename);
        string GetPathWithSubdirectory(string filename, string subDirectory);
        Task OpenFile(string filename);
        void OpenPassFile(string fileName, byte[] content);
        bool HasWalletCapabilities();
        int GetOsVersion();
    }
}
