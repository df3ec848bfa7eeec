/*
 * Keeps one user's credentials under a single key in Akavache's encrypted Secure cache. Reads fall
 * back to the UserAccount cache and move any copy found there into Secure. Writes and removals
 * also clear the UserAccount entry.
 */
using Akavache;
using System;
using TorleLin.Helpers;
using System.Reactive.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace TorleLin.Helpers
{
	public class CredentialsStore: ICredentialsStore
	{
		private const string AppName = "BramerenInsuranceApplication";
		private const string UserCacheKey = "BramerenUserCredentialsKey";

		public CredentialsStore()
		{
			// Akavache names its storage after this, so it must be set before any cache is used.
			BlobCache.ApplicationName = AppName;
		}

		public async Task InsertCredentials(UserCredentials userCredential) 
		{
			await BlobCache.Secure.InsertObject<UserCredentials>(UserCacheKey, userCredential);
			await BlobCache.UserAccount.Invalidate(UserCacheKey);
		}

		public async Task RemoveCredentials() 
		{
			await BlobCache.Secure.Invalidate(UserCacheKey);
			await BlobCache.UserAccount.Invalidate(UserCacheKey);
		}

		public async Task<UserCredentials> GetCredentials() 
		{
			UserCredentials _userCredentials = null;

			try
			{
				_userCredentials = await BlobCache.Secure.GetObject<UserCredentials>(UserCacheKey);

			}
			catch(System.Collections.Generic.KeyNotFoundException)
			{
				//User not found in the cache
			}

			// Only reached when Secure lacks the key; the UserAccount entry is invalidated after
			// copying, so the move happens once.
			if (_userCredentials == null)
			{
				try
				{
					_userCredentials = await BlobCache.UserAccount.GetObject<UserCredentials>(UserCacheKey);
					if (_userCredentials != null)
					{
						await BlobCache.Secure.InsertObject<UserCredentials>(UserCacheKey, _userCredentials);
					}
					await BlobCache.UserAccount.Invalidate(UserCacheKey);
				}
				catch(System.Collections.Generic.KeyNotFoundException)
				{
					//User not found in the cache
				}
			}
			// Null when neither cache holds the key.
			return _userCredentials;
		}
	}
}
