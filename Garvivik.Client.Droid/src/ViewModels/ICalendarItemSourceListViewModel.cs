/*
 * View model exposing its entries as one read-only indexed list.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ICalendarItemSourceListViewModel : IViewModel
    {
        IReadOnlyList<CalendarItemSourceListViewModelItem> Items { get; }
    }
}
