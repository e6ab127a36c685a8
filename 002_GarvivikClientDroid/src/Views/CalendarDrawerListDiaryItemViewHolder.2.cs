using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

public class CalendarDrawerListDiaryItemViewHolder : RecyclerViewViewHolder
{
	/// <summary>
	/// Also an attachment adapter, so it can be attached to and detached from its list.
	/// </summary>
	private class Adapter : CleanableRecyclerViewAdapter, IAttachmentAdapter
	{
	}
}
