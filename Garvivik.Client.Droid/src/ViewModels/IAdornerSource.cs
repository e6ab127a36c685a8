namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// One update of a calendar adorner (band, stamp or count) handed from its source provider to
    /// the adorner layers; listeners and providers are matched by the concrete source type.
    /// </summary>
    public interface IAdornerSource
    {
    }
}
