/*
 * Raw document bytes returned together with a DocumentFound flag that reports whether a document
 * was located.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class DocumentResponse
    {
        public byte[] Document { get; set; }
        public bool DocumentFound { get; set; }
    }
}
