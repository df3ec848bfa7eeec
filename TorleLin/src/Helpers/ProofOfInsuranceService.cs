using System.Threading.Tasks;
using TorleLin.Contracts.MyAccount;
using TorleLin.UI;
using Xamarin.Forms;

namespace TorleLin.Helpers
{
    /// <summary>
    /// Retrieves the ID card PDF for a policy and hands it to the
    /// native platform to be saved on the device.
    /// </summary>
    public class ProofOfInsuranceService : IProofOfInsuranceService
    {
        private readonly IMyAccountProvider _accountProvider;
        public ProofOfInsuranceService(IMyAccountProvider accountProvider)
        {
            _accountProvider = accountProvider;
        }

        /// <summary>
        /// Save the ID Card to the local iOS or Android device
        /// </summary>
        public async Task<LoadProofOfInsuranceToDeviceResult> LoadProofOfInsuranceToDevice(string policyNumber)
        {
            try
            {
                var response = await _accountProvider.GetIdCard(policyNumber);
                if (!response.DocumentFound || response.Document == null)
                {
                    return LoadProofOfInsuranceToDeviceResult.NotFound;
                }

                // Saving is synchronous, so Success is returned only after the platform write call
                // returns without throwing.
                SaveProofOfInsurance(response.Document, policyNumber);
            }
            catch
            {
                return LoadProofOfInsuranceToDeviceResult.Failure;
            }

            return LoadProofOfInsuranceToDeviceResult.Success;
        }

        private void SaveProofOfInsurance(byte[] content, string policyNumber)
        {
            string fileName = GetPolicyIdCardFileName(policyNumber);
            // Throws if no platform implementation is registered; the catch above turns that into
            // Failure.
            DependencyService.Get<IFileOperations>().SaveBytes(fileName, content);
        }
        
        /// <summary>
        /// The policy number is used unaltered, e.g. "AB123" becomes "AB123_idcard.pdf", so the
        /// same policy overwrites or reuses one file name.
        /// </summary>
        public string GetPolicyIdCardFileName(string policyNumber)
        {
            return $"{policyNumber}_idcard.pdf";
        }
    }
}
