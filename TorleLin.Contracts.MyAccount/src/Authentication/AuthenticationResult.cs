/*
 * Outcome of an Authenticate call: a success flag, a token or failure message, the token lifetime
 * in seconds, and a read-only flag.
 */
namespace TorleLin.Contracts.MyAccount.Authentication
{
    public class AuthenticationResult
    {
        public bool Success { get; set; }
        public string Token { get; set; }
        public string FailureMessage { get; set; }
        public int ExpiresInSeconds { get; set; }
        public bool IsReadOnly { get; set; }
    }
}
