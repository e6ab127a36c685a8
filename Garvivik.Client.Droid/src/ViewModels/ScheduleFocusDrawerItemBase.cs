/*
 * Base for schedule drawer items: holds a date fixed at construction, leaves Type to subclasses,
 * and routes IsSameItem to the subclass's IsSameItemCore.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public abstract partial class ScheduleFocusDrawerItemBase : IScheduleFocusDrawerItem
    {
        /// <summary>
        /// Date has no setter, so the value given here stays for the item's lifetime.
        /// </summary>
        protected ScheduleFocusDrawerItemBase(UserDate date) => Date = date;

        public UserDate Date { get; }

        public abstract ScheduleFocusDrawerItemType Type { get; }

        public bool IsSameItem(IScheduleFocusDrawerItem other) => IsSameItemCore(other);

        /// <summary>
        /// Subclasses supply the identity check behind IsSameItem.
        /// </summary>
        protected abstract bool IsSameItemCore(IScheduleFocusDrawerItem other);
    }
}
