namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// A layout variant of a schedule focus drawer item; measured heights are cached per item type
    /// and per pattern in <see cref="ScheduleFocusDrawerItemHeightCache"/>.
    /// </summary>
    public interface IHeightPattern
    {
    }
}
