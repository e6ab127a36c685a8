using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Android カレンダー日記一覧項目用のビューホルダー。
    /// </summary>
    public class CalendarDrawerListDiaryItemViewHolder : RecyclerViewViewHolder
    {
        /// <summary>
        /// Private adapter for diary items; it supports attachments like the calendar item adapter.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter, IAttachmentAdapter
        {
        }
    }
}
