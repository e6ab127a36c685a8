/*
 * Supplies the rows of the to-do widget's list. OnGetViewFactory reads the widget id from the
 * intent's data URI and builds a factory around a WidgetTodoListProviderViewModel for that id, so
 * each widget loads its own items. The factory turns items into header rows or task rows. Each
 * task row carries three fill-in intents holding the same serialized item but different click
 * types. WidgetTodoList.OnReceive maps these to opening, finishing or starring the task.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Java.Lang;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared.Media;
using Garvivik.Client.Droid.Views.Helpers;
using Color = Android.Graphics.Color;
using LBApplication = Garvivik.Client.GarvivikApplication;

namespace Garvivik.Client.Droid.Views
{
    [Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false,
        Name = "jp.co.garvivik.widget.WidgetTodoListService")]
    public class WidgetTodoListService : RemoteViewsService
    {
        public override IRemoteViewsFactory OnGetViewFactory(Intent? intent)
        {
            // A missing intent, data URI or scheme-specific part yields no factory.
            if (intent == null ||
                intent.Data?.SchemeSpecificPart == null)
            {
                return null;
            }

            var context = ApplicationContext;

            if (context == null) return null;

            // The scheme-specific part must be a plain integer; int.Parse throws otherwise.
            var widgetId = int.Parse(intent.Data.SchemeSpecificPart);

            var vm = new WidgetTodoListProviderViewModel(widgetId);

            return new WidgetTodoListFactory(context, vm);
        }

        private class WidgetTodoListFactory : Java.Lang.Object, IRemoteViewsFactory
        {
            private readonly Context _context;
            private readonly WidgetTodoListProviderViewModel _vm;

            private readonly object _lockObject = new object();
            /// <summary>
            /// A fixed RGB colour for filled stars; empty stars use KnownColors.LightBlack.
            /// </summary>
            private readonly Color _starActiveColor = new Android.Graphics.Color(237, 163, 26);

            /// <summary>
            /// Reads the live item list, so it reflects the last OnDataSetChanged load.
            /// </summary>
            public int Count => _vm.Items.Count;
            public bool HasStableIds => true;
            public RemoteViews LoadingView => null;
            /// <summary>
            /// Two row layouts are used: section headers and task rows.
            /// </summary>
            public int ViewTypeCount => 2;

            public WidgetTodoListFactory(Context context, WidgetTodoListProviderViewModel vm)
            {
                _vm = vm;
                _context = context;
            }

            /// <summary>
            /// Positions double as ids.
            /// </summary>
            public long GetItemId(int position)
            {
                return position;
            }

            public Android.Widget.RemoteViews GetViewAt(int position)
            {
                // A position past the end returns null instead of throwing.
                if (Count <= position) return null;

                // Any item type other than the two row kinds throws NotSupportedException naming
                // the type.
                return _vm.Items[position] switch
                {
                    WidgetTodoListProviderViewModel.WidgetTodoHeaderItem headerItem => GetHeaderView(headerItem),
                    WidgetTodoListProviderViewModel.WidgetTodoItem todoItem => GetItemView(todoItem),
                    _ => throw new NotSupportedException(_vm.Items[position].GetType().Name)
                };
            }

            private RemoteViews GetHeaderView(WidgetTodoListProviderViewModel.WidgetTodoHeaderItem item)
            {
                var view = new RemoteViews(_context.PackageName, Resource.Layout.widget_list_item_todo_header);


                view.SetTextViewText(Resource.Id.widget_todo_item_header_text, item.Title);
                // The size is in density-independent pixels taken from the item's FontSize, so it
                // scales with screen density.
                view.SetTextViewTextSize(Resource.Id.widget_todo_item_header_text, (int) ComplexUnitType.Dip,
                    item.FontSize);

                return view;
            }

            private RemoteViews GetItemView(WidgetTodoListProviderViewModel.WidgetTodoItem item)
            {
                var view = new RemoteViews(_context.PackageName, Resource.Layout.widget_list_item_todo);

                view.SetTextViewText(Resource.Id.widget_todo_item_text_body, item.Title);
                view.SetTextViewTextSize(Resource.Id.widget_todo_item_text_body, (int) ComplexUnitType.Dip, item.FontSize);

                // The check icon comes from the item's resource id and is tinted with the item's
                // colour.
                view.SetImageViewResource(Resource.Id.widget_todo_item_check, item.TaskResourceId);
                view.SetInt(Resource.Id.widget_todo_item_check, "setColorFilter", item.Color);

                // The star drawable and its tint both follow IsStarred: a filled star in the fixed
                // active colour, or an empty star in light black.
                view.SetImageViewResource(Resource.Id.widget_todo_item_star,
                    item.IsStarred
                        ? Resource.Drawable.ic_star
                        : Resource.Drawable.ic_star_empty);
                view.SetInt(Resource.Id.widget_todo_item_star, "setColorFilter",
                    item.IsStarred ?
                        _starActiveColor : KnownColors.LightBlack.ToAndroidColor());

                // The time and label fields collapse with Gone when absent, and their text is set
                // only when they are shown.
                view.SetViewVisibility(Resource.Id.widget_todo_item_text_time,
                    item.HasTime ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone);
                if (item.HasTime)
                {
                    view.SetTextViewText(Resource.Id.widget_todo_item_text_time, item.TimeString);
                }

                view.SetViewVisibility(Resource.Id.widget_todo_item_text_labels,
                    item.HasLabels ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone);
                if (item.HasLabels)
                {
                    view.SetTextViewText(Resource.Id.widget_todo_item_text_labels, item.LabelText);
                }


                // The three fill-in intents sit on separate child layouts, so a single row can
                // report three actions; OnReceive switches on each click type value. The body sets
                // Row explicitly, even though Row is also OnReceive's default.
                var itemClickIntent = new Intent();
                itemClickIntent.PutExtra("bundle_item", BundleSerializer.Serialize(item.TodoItemArgs));
                itemClickIntent.PutExtra("bundle_click_type", (int) TodoWidgetClickType.Row); 
                view.SetOnClickFillInIntent(Resource.Id.widget_todo_item_layout_body, itemClickIntent);

                var check = new Intent();
                check.PutExtra("bundle_item", BundleSerializer.Serialize(item.TodoItemArgs));
                check.PutExtra("bundle_click_type", (int) TodoWidgetClickType.Finish);
                view.SetOnClickFillInIntent(Resource.Id.widget_todo_item_check_layout, check);

                var star = new Intent();
                star.PutExtra("bundle_item", BundleSerializer.Serialize(item.TodoItemArgs));
                star.PutExtra("bundle_click_type", (int) TodoWidgetClickType.Star);
                view.SetOnClickFillInIntent(Resource.Id.widget_todo_item_star_layout, star);

                return view;
            }

            public void OnCreate()
            {
            }

            /// <summary>
            /// Returns early, leaving the current items in place, when the user context cannot be
            /// ensured; the lock used is this factory's own.
            /// </summary>
            public void OnDataSetChanged()
            {
                if (!WidgetHelper.EnsuredUserContextInitialize(_lockObject)) return;

                _vm.PrepareAsync();
            }

            public void OnDestroy()
            {
            }
        }
    }
}
