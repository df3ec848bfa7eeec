/*
 * Shares app-wide state: the theme manager, the account provider, and an authentication flag that
 * any holder can set.
 */
using TorleLin.UI.Themes;
using TorleLin.Contracts.MyAccount;

namespace TorleLin.UI
{
	public interface IApplicationContext
	{
		ThemeManager Theme { get; }
		IMyAccountProvider AccountProvider { get; }

        bool UserIsAuthenticated { get; set; }
    }
}
