/*
 * Declares loading a document to the device by its id, with a result of success, failure or not
 * found, and getting a document's file name from its id.
 */
using System.Threading.Tasks;

namespace TorleLin.Helpers
{
    public enum LoadDocumentToDeviceResult
    {
        Success,
        Failure,
        NotFound
    }
    public interface IDocumentService
    {
        Task<LoadDocumentToDeviceResult> LoadDocumentToDevice(string documentId);
        string GetFileName(string documentId);
    }
}
