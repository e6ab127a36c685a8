/*
 * The two divider styles: FullBleed and Inset.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public enum ScheduleFocusDrawerDividerType
    {
        FullBleed,
        Inset
    }
}
