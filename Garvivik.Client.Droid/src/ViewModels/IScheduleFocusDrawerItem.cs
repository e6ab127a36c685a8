
/*
 * A drawer item that exposes its type and can be compared with another item for sameness.
 */
namespace Garvivik.Client.Droid.ViewModels
{
    public interface IScheduleFocusDrawerItem
    {
        ScheduleFocusDrawerItemType Type { get; }

        bool IsSameItem(IScheduleFocusDrawerItem other);
    }
}
