using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{

    /// <summary>
    /// View holder for a calendar row in the calendar drawer list.
    /// </summary>
    public class CalendarDrawerListCalendarItemViewHolder : RecyclerViewViewHolder
    {
        /// <summary>
        /// Cleanable adapter whose items can take attachments through IAttachmentAdapter.
        /// </summary>
        public class Adapter : CleanableRecyclerViewAdapter, IAttachmentAdapter
        {
            public class ViewHolder : RecyclerViewViewHolder
            {
            }
        }
    }
}
