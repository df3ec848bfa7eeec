/*
 * Maps an AppMessages value to user-facing text read from the theme passed to the constructor, so
 * each theme can reword messages by overriding its message properties. ComingSoon is the one fixed
 * string. Any value without a case returns an empty string rather than throwing, so callers should
 * expect empty text for unmapped messages.
 */
using TorleLin.UI.Themes;

namespace TorleLin.UI
{
	public class TextFactory
	{
		/// <summary>
		/// Kept for the factory's lifetime. A null theme is not rejected here and would fail on the
		/// first themed lookup, though ComingSoon and unmapped values would still work.
		/// </summary>
		private ITheme _Theme;
		public TextFactory(ITheme theme)
		{
			_Theme = theme;
		}

		public string GetMessage(AppMessages m)
		{
			switch (m)
			{
				case AppMessages.Error_General:
					return _Theme.Message_Error_General;
				case AppMessages.LocationServiceUnavailable:
					return _Theme.Message_LocationServiceUnavailable;
				case AppMessages.ShopLocationServiceUnavailable:
					return _Theme.Message_ShopLocationServiceUnavailable;
				case AppMessages.NoAgencyFound:
					return _Theme.Message_NoAgencyFound;
				case AppMessages.NoRepairShopFound:
					return _Theme.Message_NoRepairShopFound;
				case AppMessages.NoIdCardFound:
					return _Theme.Message_NoIdCardFound;
				case AppMessages.ProfileUpdateSuccess:
					return _Theme.Message_ProfileUpdateSuccess;
				case AppMessages.IneligibleForPayment:
					return _Theme.Message_IneligibleForPayment;
				case AppMessages.IneligibleForClaims:
					return _Theme.Message_IneligibleForClaims;
				case AppMessages.ComingSoon:
				    return "Coming Soon!";
				case AppMessages.ViewDocumentFailure:
					return _Theme.Message_ViewDocumentFailure;
				case AppMessages.NoFilteredRecordsFound:
					return _Theme.Message_NoFilteredRecordsFound;
				default:
					return string.Empty;
			}
		}
	}
}
