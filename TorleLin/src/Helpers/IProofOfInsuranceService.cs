/*
 * Declares loading proof of insurance to the device by policy number, with a result of success,
 * failure or not found, and getting the id card file name for a policy number.
 */
using System.Threading.Tasks;

namespace TorleLin.Helpers
{
    public enum LoadProofOfInsuranceToDeviceResult
    {
        Success,
        Failure,
        NotFound
    }
    public interface IProofOfInsuranceService
    {
        Task<LoadProofOfInsuranceToDeviceResult> LoadProofOfInsuranceToDevice(string policyNumber);
        string GetPolicyIdCardFileName(string policyNumber);
    }
}
