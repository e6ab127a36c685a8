/*
 * Registers a portrait-only Android activity for the to-do list widget's settings, kept out of
 * history and recents, whose generic base is bound to this activity's view model and provider
 * types.
 */
using Android.App;
using Android.Content.PM;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views;

[Activity(
    Label = "@string/view_widget_settings_common",
    ScreenOrientation = ScreenOrientation.Portrait,
    NoHistory = true,
    // Widgetの設定画面を起動した時点で、最近使ったアプリ欄に背後のアプリマシマシで出るのを防ぐ
    ExcludeFromRecents = true
)]
public partial class WidgetTodoListSettingsActivity : WidgetSettingsBase<WidgetTodoListSettingsActivity, WidgetTodoListSettingsActivity.Args, WidgetTodoListSettingsViewModel, WidgetTodoListSettingsProvider>
{
    /// <summary>
    /// Adds no members to WidgetSettingsBaseArgs; it gives the base class a concrete argument type
    /// tied to this activity.
    /// </summary>
    public class Args : WidgetSettingsBaseArgs<WidgetTodoListSettingsActivity>
    {
    }

    /// <summary>
    /// This activity only supplies the layout, and all settings behaviour comes from
    /// WidgetSettingsBase.
    /// </summary>
    protected override int LayoutResource => Resource.Layout.activity_widget_todolist_settings;
}
