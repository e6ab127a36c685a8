using Android.Runtime;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views
{

    /// <summary>
    /// 水平カレンダーページ。
    /// </summary>
    [Register("jp/co/garvivik/views/HorizontalCalendarPage"), UsedImplicitly]
    public sealed partial class HorizontalCalendarPage : LayoutNotificationFrameLayout, IViewStateLifecycle, IStringResourceResolver, ICalendarAdornerEventHandler
    {
        /// <summary>
        /// The key is the runtime type name, so every instance of this page shares one state slot.
        /// </summary>
        string IViewStateLifecycle.StateHolderKey => GetType().Name;
    }
}
