/*
 * Adapter for the to-do list widget settings activity, built on the view-model recycler adapter
 * and reporting each row's position as its item ID.
 */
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

[SuppressMessage("Major Code Smell", "S101:Types should be named in PascalCase", Justification = "Resource ID")]
public partial class WidgetTodoListSettingsActivity : WidgetSettingsBase<WidgetTodoListSettingsActivity, WidgetTodoListSettingsActivity.Args, WidgetTodoListSettingsViewModel, WidgetTodoListSettingsProvider>
{
    private partial class Adapter : ViewModelRecyclerViewAdapter<WidgetTodoListSettingsViewModel>
    {
        /// <summary>
        /// The ID names a slot rather than an item, so it means the same item only while rows keep
        /// their order.
        /// </summary>
        public override long GetItemId(int position) => position;
    }
}
