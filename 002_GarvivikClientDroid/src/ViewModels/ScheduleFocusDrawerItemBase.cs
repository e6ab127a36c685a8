using Garvivik.Client.Droid.Views.BusinessDomains.Billing;
using Garvivik.Client.Droid.Views.BusinessDomains.Billing.ExclusiveFunctions.UnlimitedSchedule;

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
