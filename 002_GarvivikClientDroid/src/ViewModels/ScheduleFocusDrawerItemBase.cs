
namespace Garvivik.Client.Droid.ViewModels
{
    public abstract partial class ScheduleFocusDrawerItemBase : IScheduleFocusDrawerItem
    {
        public abstract ScheduleFocusDrawerItemType Type { get; }
        /// <summary>
        /// Subclasses supply the identity check behind IsSameItem.
        /// </summary>
        protected abstract bool IsSameItemCore(IScheduleFocusDrawerItem other);
    }
}
