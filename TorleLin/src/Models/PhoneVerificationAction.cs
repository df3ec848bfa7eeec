/*
 * Names the action taken on a phone number: add, change, verify or remove.
 */
namespace TorleLin.Models
{
    public enum PhoneVerificationAction
    {
        Add,
        Change,
        Verify,
        Remove
    }
}
