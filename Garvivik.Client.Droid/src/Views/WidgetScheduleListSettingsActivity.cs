/*
 * Configures a schedule list widget in a portrait-only activity kept out of history and recents;
 * WidgetSettingsBase initializes its view model with the widget id and kind and saves settings on
 * each pause.
 */
using Android.App;
using Android.Content.PM;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views;

[Activity(
    Label = "@string/view_widget_settings_common",
    ScreenOrientation = ScreenOrientation.Portrait,
    NoHistory = true,
    ExcludeFromRecents = true
)]
public partial class WidgetScheduleListSettingsActivity : WidgetSettingsBase<WidgetScheduleListSettingsActivity, WidgetScheduleListSettingsActivity.Args, WidgetSettingsScheduleListSettingsViewModel, WidgetScheduleListSettingsProvider>
{
    /// <summary>
    /// A null Args makes InitializeViewModel throw ArgumentNullException.
    /// </summary>
    public class Args : WidgetSettingsBaseArgs<WidgetScheduleListSettingsActivity>
    {
    }

    /// <summary>
    /// This activity only supplies the layout, and all settings behaviour comes from
    /// WidgetSettingsBase.
    /// </summary>
    protected override int LayoutResource => Resource.Layout.activity_widget_schedule_list_settings;
}
