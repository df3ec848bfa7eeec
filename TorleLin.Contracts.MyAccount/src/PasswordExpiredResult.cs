/*
 * Single flag reporting whether the password has expired; it is false unless set.
 */
namespace TorleLin.Contracts.MyAccount
{
    public class PasswordExpiredResult
    {
        public bool IsPasswordExpired { get; set; }
    }
}
