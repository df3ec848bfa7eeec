/*
 * Declares capturing a feedback image asynchronously, with the result returned as raw bytes.
 */
using System.Threading.Tasks;

namespace TorleLin.UI
{
    public interface IFeedbackManager
    {
        Task<byte[]> CaptureFeedbackImage();
    }
}
