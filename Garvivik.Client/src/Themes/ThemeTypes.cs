/*
 * Immutable value types that group theme colors for a UI element: a background and foreground
 * pair, and a navigation bar's background, foreground and border.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Client.Themes
{
    /// <summary>
    /// As readonly structs these cannot change after construction; a default instance holds default
    /// Color values.
    /// </summary>
    public readonly struct ColorPair
    {
        public Color Background { get; }

        public Color Foreground { get; }

        public ColorPair(Color background, Color foreground)
        {
            Background = background;
            Foreground = foreground;
        }
    }

    public readonly struct NavigationBar
    {
        public Color Background => _background;

        public Color Foreground => _foreground;

        public NavigationBar(Color background, Color foreground, Color border)
        {
            _background = background;
            _foreground = foreground;
            _border = border;
        }

        private readonly Color _background;
        private readonly Color _foreground;
        private readonly Color _border;
    }
}
