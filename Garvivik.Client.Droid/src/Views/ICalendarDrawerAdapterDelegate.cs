/*
 * What a calendar drawer adapter can ask of its host: scroll position, readiness, attachment, the
 * calendar filter offset, and hiding the bottom sheet.
 */
using System.Threading.Tasks;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public interface ICalendarDrawerAdapterDelegate
    {
        int? ScrollX { get; }
        int? ScrollY { get; }
        IReadOnlyReactiveProperty<bool> Prepared { get; }

        bool IsAttached();
        void SetCalendarFilter(float offset);
        Task<bool> HidePersistentBottomSheetAsync();
    }
}
