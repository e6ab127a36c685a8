using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// View holder for the day header rows in the schedule focus drawer.
    /// </summary>
    public class CalendarScheduleFocusDrawerDayHeaderItemHolder : RecyclerViewViewHolder
    {
    }
}
