/*
 * Registers an Android app-widget receiver that shows one month at a time and handles the update,
 * enable and custom previous/next broadcasts in its intent filter. The shared base does the widget
 * work, and the nested Updater supplies only the month rules. It starts on day 1 of the current
 * month from the application clock, steps to day 1 of the neighboring month, and builds the
 * monthly view model from the target's month and the context's theme.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using LBApplication = Garvivik.Client.GarvivikApplication;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The Name fixes the receiver's Java class name, and the MetaData entry points Android at the
    /// widget_monthly_calendar provider XML.
    /// </summary>
    [BroadcastReceiver(Label = "@string/widget_name_month_calendar", Name = "jp.co.garvivik.widget.WidgetMonthlyCalendar")]
    [IntentFilter(new[] {"android.appwidget.action.APPWIDGET_UPDATE", "android.appwidget.action.APPWIDGET_ENABLED", "jp.co.garvivik.widget.ACTION_NEXT_CLICK",
        "jp.co.garvivik.widget.ACTION_PREV_CLICK"})]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_monthly_calendar")]
    public class WidgetMonthlyCalendar : WidgetCalendarBase<WidgetMonthlyCalendar.Updater>
    {
        public class Updater : UpdaterBase
        {
            protected override UserDate GetInitialDate()
                => LBApplication.Current.Clock
                    .Now()
                    .UserDate.ToMonth()
                    .FirstDate;

            /// <summary>
            /// Because the result is always a FirstDate, a target of 1 March steps to 1 April and
            /// back to 1 March, so the day of the month never drifts.
            /// </summary>
            protected override UserDate GetNextTargetDate(UserDate targetDate)
                => targetDate.ToMonth()
                    .AddMonths(1)
                    .FirstDate;

            protected override UserDate GetPreviousTargetDate(UserDate targetDate)
                => targetDate.ToMonth()
                    .AddMonths(-1)
                    .FirstDate;

            protected override WidgetCalendarBaseViewModel GetViewModel(Context context, UserDate targetDate)
                => new WidgetMonthlyCalendarViewModel(ThemeHelper.GetGarvivikTheme(context), targetDate.ToMonth());

            /// <summary>
            /// The 320 by 400 dip preview is converted to pixels and truncated by the int cast;
            /// this widget's resize flag is true.
            /// </summary>
            protected override (int previewWidth, int previewHeight, bool previewResize) GetNonSizeModeSettings()
                => (
                    ViewHelper.DipToPixels(320).Let(it => (int) it),
                    ViewHelper.DipToPixels(400).Let(it => (int) it),
                    true);
        }
    }
}
