using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarDrawerListStandaloneStampListItemViewHolder : RecyclerViewViewHolder
    {
        /// <summary>
        /// Cleanable adapter for stamp items that stand alone, with no attachment support.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
        }
    }
}
