/*
 * Host calls for vertical calendars: updating the current date from a scroll position, plus a size
 * provider and the content area rectangle.
 */
using Android.Graphics;
using Garvivik.Client.Reactive;

#nullable enable
namespace Garvivik.Client.Droid.Views
{
    public interface IVerticalCalendarDrawerAdapterDelegate : ICalendarDrawerAdapterDelegate
    {
        void UpdateCurrentDate(int scrollX, int scrollY);

        VerticalCalendarSizeProvider SizeProvider { get; }

        IReadOnlyReactiveProperty<Rect> ContentAreaRect { get; }
    }
}
