/*
 * Tells whether a phone number under verification is a mobile or a home number.
 */
namespace TorleLin.Models
{
    public enum PhoneVerificationType
    {
        Mobile,
        Home
    }
}
