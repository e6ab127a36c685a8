using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views;

[Activity(Label = "@string/view_widget_settings_common",
    ScreenOrientation = ScreenOrientation.Portrait,
    NoHistory = true,
    // Widgetの設定画面を起動した時点で、最近使ったアプリ欄に背後のアプリマシマシで出るのを防ぐ
    ExcludeFromRecents = true
)]
[SuppressMessage("Major Code Smell", "S101:Types should be named in PascalCase", Justification = "Resource ID")]
public partial class WidgetTodoListSettingsActivity : WidgetSettingsBase<WidgetTodoListSettingsActivity, WidgetTodoListSettingsActivity.Args, WidgetTodoListSettingsViewModel, WidgetTodoListSettingsProvider>
{
    private partial class Adapter : ViewModelRecyclerViewAdapter<WidgetTodoListSettingsViewModel>
    {
        /// <summary>
        /// The position doubles as the stable item ID, so IDs follow positions. Inserting or
        /// removing rows shifts the IDs of every later row.
        /// </summary>
        public override long GetItemId(int position) => position;
    }
}
