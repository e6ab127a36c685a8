using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views;

public partial class CalendarItemSourceVisibilitySelectionFragment : CalendarItemSourceListFragmentBase<CalendarItemSourceVisibilitySelectionFragment.Args, CalendarItemSourceVisibilitySelectionViewModel>
{
	/// <summary>
	/// No reorder support here, unlike the source list adapter.
	/// </summary>
	private class Adapter : AdapterBase
	{
	}
}
