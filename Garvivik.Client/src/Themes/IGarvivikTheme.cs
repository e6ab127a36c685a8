using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Client.Packaging;

namespace Garvivik.Client.Themes
{
    public interface IGarvivikTheme : IGarvivikPackage
    {
        ThemeId Id { get; }
        string Description { get; }
        string Copyright { get; }
        /// <summary>
        /// The parent id is nullable, so a theme need not have a parent.
        /// </summary>
        ThemeId? ParentThemeId { get; }

        Color MainColor { get; }
        Color StatusBarColor { get; }
        /// <summary>
        /// ControlColor is a ColorPair rather than a single Color.
        /// </summary>
        ColorPair ControlColor { get; }
        NavigationBar NavigationBar { get; }
        TabBar TabBar { get; }
    }
}
