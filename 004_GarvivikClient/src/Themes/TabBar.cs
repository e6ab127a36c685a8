namespace Garvivik.Client.Themes
{
    /// <summary>
    /// Groups the tab bar's colours and height; being a readonly struct with getters only, its
    /// values are fixed once it is built.
    /// </summary>
    public readonly struct TabBar
    {
        public Garvivik.Shared.Media.Color Active { get; }
        public Garvivik.Shared.Media.Color Inactive { get; }
        public Garvivik.Shared.Media.Color Background { get; }
        public ColorPair CenterButton { get; }
        public int Height { get; }
    }
}
