namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for a theme with an integer asset version.
    /// </summary>
    public class ThemeMasterResponse : MasterResponseBase
    {
        public ThemeId ThemeId { get; set; }
        public int AssetVersion { get; set; }
    }
}
