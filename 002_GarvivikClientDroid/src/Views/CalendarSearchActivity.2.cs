using Android.App;
using Android.Content.PM;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

[Activity(ParentActivity = typeof(MainTabActivity), ScreenOrientation = ScreenOrientation.Portrait)]
public partial class CalendarSearchActivity : ViewModelActivityBase<CalendarSearchActivity.Args, CalendarSearchViewModel>
{
	/// <summary>
	/// Tied to the search view model so rows can read its state.
	/// </summary>
	private class Adapter : ViewModelRecyclerViewAdapter<CalendarSearchViewModel>
	{
	}
}
