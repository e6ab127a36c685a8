using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Drawer adapter of the horizontal monthly calendar, driven through its delegate.
    /// </summary>
    public interface IHorizontalCalendarDrawerAdapter : ICalendarDrawerAdapter<IHorizontalCalendarDrawerAdapterDelegate, ICalendarDrawerViewModel>
    {
    }
}
