namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// A result sent by the fragment in the main tab bottom sheet; the main tab passes it on to the
    /// current content, which matches it by type.
    /// </summary>
    public interface IMainTabBottomSheetResult
    {
    }
}
