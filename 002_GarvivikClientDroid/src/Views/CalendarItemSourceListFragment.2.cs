using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

public partial class CalendarItemSourceListFragment : CalendarItemSourceListFragmentBase<CalendarItemSourceListFragment.Args, CalendarItemSourceListViewModel>
{
	/// <summary>
	/// Reorderable, so the user can drag calendar sources into a new order.
	/// </summary>
	private class Adapter : AdapterBase, ISimpleReorderableAdapter
	{
	}
}
