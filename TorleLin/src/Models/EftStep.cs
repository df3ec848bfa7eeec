/*
 * Names three EFT steps in declared order, account, verify, authorize, valued 0 to 2.
 */
namespace TorleLin.Models
{
    public enum EftStep
    {
        Account,
        Verify,
        Authorize
    }
}
