using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

public class CalendarDrawerListCalendarItemViewHolder : RecyclerViewViewHolder
{
	/// <summary>
	/// Also an attachment adapter, so it can be attached to and detached from its list.
	/// </summary>
	public class Adapter : CleanableRecyclerViewAdapter, IAttachmentAdapter
	{
		public class ViewHolder : RecyclerViewViewHolder
		{
		}
	}
}
