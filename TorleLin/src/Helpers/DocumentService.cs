/*
 * Fetches a document by id through IMyAccountProvider and writes its bytes to the device with the
 * platform IFileOperations service, under a file name derived from the id. LoadDocumentToDevice
 * reports the outcome as a LoadDocumentToDeviceResult instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using TorleLin.UI;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.Helpers
{
    public class DocumentService : IDocumentService
    {
        readonly IMyAccountProvider _accountProvider;
        public DocumentService(IMyAccountProvider accountProvider)
        {
            _accountProvider = accountProvider;
        }

        public async Task<LoadDocumentToDeviceResult> LoadDocumentToDevice(string id)
        {
            try
            {
                var gotDocument = await _accountProvider.GetDocument(id);

                // A false DocumentFound flag and null bytes both count as not found.
                if (!gotDocument.DocumentFound || gotDocument.Document == null)
                {
                    return LoadDocumentToDeviceResult.NotFound;
                }

                SaveDocument(gotDocument.Document, id);
            }

            catch
            {
                // Any exception, from either the fetch or the save, becomes Failure.
                return LoadDocumentToDeviceResult.Failure;
            }

            return LoadDocumentToDeviceResult.Success;
        }

        public string GetFileName(string id)
        {
            // Id "42" gives "42_Document.pdf"; this method is public so callers can locate the
            // file SaveDocument wrote.
            return id + "_Document.pdf";
        }

        private void SaveDocument(byte[] document, string id)
        {
            var fileName = GetFileName(id);
            DependencyService.Get<IFileOperations>().SaveBytes(fileName, document);
        }
    }
}
