/*
 * A view holder with no logic of its own: it only hands its lifecycle owner and item view to the
 * base class.
 */
using Android.Views;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

public class CalendarScheduleFocusDrawerDayHeaderItemHolder : RecyclerViewViewHolder
{
    public CalendarScheduleFocusDrawerDayHeaderItemHolder(ILifecycleOwner owner, View itemView)
        : base(owner, itemView)
    {
    }
}
