using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Drawer adapter of the vertical monthly calendar, driven through its delegate.
    /// </summary>
    public interface IVerticalCalendarDrawerAdapter : ICalendarDrawerAdapter<IVerticalCalendarDrawerAdapterDelegate, ICalendarDrawerViewModel>
    {
    }
}
