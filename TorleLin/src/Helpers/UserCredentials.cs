/*
 * Holds a username and password; CredentialsStore uses this same type for both plaintext and
 * encrypted values.
 */
namespace TorleLin.Helpers
{
    public class UserCredentials
    {
        public UserCredentials(string username, string password)
        {
            Username = username;
            Password = password;
        }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
