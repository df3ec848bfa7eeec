/*
 * Username and password pair that the credentials store saves and reads back.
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
