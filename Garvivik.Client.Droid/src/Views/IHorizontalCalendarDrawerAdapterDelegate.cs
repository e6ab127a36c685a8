/*
 * Host calls for horizontal calendars: raising the scroll view, getting peek height and offset
 * asynchronously, and getting the current view term.
 */
using System.Threading.Tasks;
using Garvivik.Shared;

#nullable enable
namespace Garvivik.Client.Droid.Views
{
    public interface IHorizontalCalendarDrawerAdapterDelegate : ICalendarDrawerAdapterDelegate
    {
        void RaiseScrollView(int bottomMargin);
        Task<int?> GetPeekHeight();
        Task<int?> GetPeekOffset();
        UserTerm GetCurrentViewTerm();
    }
}
