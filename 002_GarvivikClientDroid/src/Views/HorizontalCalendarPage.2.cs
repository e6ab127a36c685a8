using Android.Runtime;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views;

/// <summary>
/// The Java name is fixed here so layouts can refer to this view by that exact path.
/// </summary>
[Register("jp/co/garvivik/views/HorizontalCalendarPage")]
[UsedImplicitly]
public sealed partial class HorizontalCalendarPage : LayoutNotificationFrameLayout, IViewStateLifecycle, IStringResourceResolver, ICalendarAdornerEventHandler
{
	/// <summary>
	/// The state key is the type name, so only one instance can keep its own saved state.
	/// </summary>
	string IViewStateLifecycle.StateHolderKey
		=> nameof(HorizontalCalendarPage);
}
