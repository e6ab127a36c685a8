using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

public class CalendarDrawerListStandaloneStampListItemViewHolder : RecyclerViewViewHolder
{
	/// <summary>
	/// Cleanable, so its items can be released when the list is torn down.
	/// </summary>
	private class Adapter : CleanableRecyclerViewAdapter
	{
	}
}
