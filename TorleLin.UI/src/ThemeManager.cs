/*
 * Pairs one theme with a TextFactory over that same theme, and forwards image lookups to the
 * theme.
 */
using TorleLin.UI.Themes;

namespace TorleLin.UI
{
	public class ThemeManager
	{
		public TextFactory Text { get; private set; }
		public ITheme Info { get; private set; }
		public ThemeManager(ITheme theme)
		{
			Info = theme;
			Text = new TextFactory(theme);
		}
		public string GetImage(AppImage img)
		{
			return Info.GetImage(img);
		}
	}
}
