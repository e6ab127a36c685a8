/*
 * Immutable tab bar theme values: active, inactive and background colors, a color pair for the
 * center button and a height. Because it is a readonly struct, no member can be reassigned after
 * construction, on the original or on any copy.
 */
namespace Garvivik.Client.Themes
{
    public readonly struct TabBar
    {
        public Garvivik.Shared.Media.Color Active { get; }
        public Garvivik.Shared.Media.Color Inactive { get; }
        public Garvivik.Shared.Media.Color Background { get; }
        public ColorPair CenterButton { get; }
        public int Height { get; }

        /// <summary>
        /// A missing height is 0.
        /// </summary>
        public TabBar(Garvivik.Shared.Media.Color active, Garvivik.Shared.Media.Color inactive, Garvivik.Shared.Media.Color background, ColorPair centerButton, int? height)
        {
            Active = active;
            Inactive = inactive;
            Background = background;
            CenterButton = centerButton;
            Height = height ?? 0;
        }
    }
}
