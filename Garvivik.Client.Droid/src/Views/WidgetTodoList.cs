/*
 * Home-screen to-do widget provider. The nested Updater paints the header from a
 * WidgetTodoListViewModel theme and binds the list to WidgetTodoListService. That service's rows
 * send ACTION_ITEM_CLICK broadcasts carrying a serialized item and a click type. OnReceive decodes
 * them. A finish or star tap changes the task directly, once the user context is ensured, while a
 * row tap forwards the task family id to the detail screen. Option changes schedule a one-time
 * WidgetUpdateWorker request instead of redrawing inline.
 */
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Widget;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Infrastructures;
using LBApplication = Garvivik.Client.GarvivikApplication;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Shared.Media;
using Color = Android.Graphics.Color;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Workers;
using System;
using Android.App;

namespace Garvivik.Client.Droid.Views
{
    [BroadcastReceiver(Label = "@string/widget_name_todo_list", Name = "jp.co.garvivik.widget.WidgetTodoList")]
    [IntentFilter(new[] {"android.appwidget.action.APPWIDGET_UPDATE", "android.appwidget.action.APPWIDGET_ENABLED", "jp.co.garvivik.widget.ACTION_ITEM_CLICK"})]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_todo_list")]
    public class WidgetTodoList : GarvivikWidgetBase<WidgetTodoList.Updater>
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Base handling runs first so the standard update and enable actions still reach the
            // Updater.
            base.OnReceive(context, intent);

            if (context == null) return;
            if (intent == null) return;

            if (intent.Action == "jp.co.garvivik.widget.ACTION_ITEM_CLICK")
            {
                var itemBundle = intent.GetByteArrayExtra("bundle_item");
                if (itemBundle == null) return;

                var item = BundleSerializer.Deserialize<WidgetTodoListProviderViewModel.TodoItemArgs>(itemBundle);

                // When the extra is absent, the click type defaults to Row, so an intent carrying
                // only bundle_item opens the detail. Values outside the three handled types throw
                // ArgumentException.
                switch ((TodoWidgetClickType) intent.GetIntExtra("bundle_click_type", (int) TodoWidgetClickType.Row))
                {
                    case TodoWidgetClickType.Finish:
                        // Finishing and starring change task data, so they need the user context;
                        // if it cannot be ensured, the tap is dropped silently.
                        if (!WidgetHelper.EnsuredUserContextInitialize(_lockObject)) return;
                        WidgetTodoListViewModel.SetFinished(context, item.GetTaskFamilyId());
                        break;
                    case TodoWidgetClickType.Star:
                        if (!WidgetHelper.EnsuredUserContextInitialize(_lockObject)) return;
                        WidgetTodoListViewModel.SetStar(context, item.GetTaskFamilyId());
                        break;
                    case TodoWidgetClickType.Row:
                        // Opening the detail is forwarded straight away, without ensuring the user
                        // context first.
                        WidgetHelper.SendBroadcastTodoItemDetail(context, item.GetTaskFamilyId());
                        break;
                    default:
                        throw new ArgumentException("未対応のTodoWidgetClickTypeが指定されています");
                }
            }
        }

        public override void OnAppWidgetOptionsChanged(Context? context, AppWidgetManager? appWidgetManager,
            int appWidgetId, Bundle? newOptions)
        {
            base.OnAppWidgetOptionsChanged(context, appWidgetManager, appWidgetId, newOptions);

            if (context == null) return;

            // The redraw for this widget id is handed to a one-time worker request instead of
            // being done inside the callback.
            WidgetUpdateWorker.OneTimeRequestForInteraction(context,
                new WidgetUpdateWorker.InteractionRequestParameters(appWidgetId)
            );
        }

        // Passed to EnsuredUserContextInitialize for the finish and star actions.
        private readonly object _lockObject = new object();

        public class Updater : IGarvivikWidgetUpdater
        {
            /// <summary>
            /// Works synchronously through the ids in order and returns a completed task;
            /// cancellation is checked before each widget.
            /// </summary>
            public Task UpdateAsync(AppWidgetManager widgetManager, Context context, int[] widgetIds, CancellationToken cancellationToken)
            {
                foreach (var widgetId in widgetIds)
                {
                    UpdateWidget(widgetManager, context, widgetId, cancellationToken);
                }

                return Task.CompletedTask;
            }

            private void UpdateWidget(AppWidgetManager widgetManager, Context context, int widgetId,
                CancellationToken cancellationToken)
            {
                if (cancellationToken.IsCancellationRequested) return;

                // Without a stored user client id, only a placeholder view is shown and the list
                // service is never bound.
                if (!PreferencesStorage.IsUserClientIdSet(GarvivikApplication.Current.PreferencesStorage))
                {
                    widgetManager.UpdateAppWidget(widgetId, WidgetHelper.GetNoUserView(context, widgetId));
                    return;
                }

                var views = new RemoteViews(context.PackageName, Resource.Layout.widget_todo_list);

                var vm = new WidgetTodoListViewModel(ThemeHelper.GetGarvivikTheme(context));

                // 背景
                views.SetInt(Resource.Id.widget_todo_header_background, "setColorFilter", vm.MainColor);
                views.SetInt(Resource.Id.widget_todo_header_background, "setImageAlpha", 230);

                // The plus icon stays a drawable resource tinted through a colour filter, rather
                // than a pre-rendered bitmap.
                views.SetImageViewResource(Resource.Id.widget_todo_header_bg, Resource.Drawable.ic_plus);
                views.SetInt(Resource.Id.widget_todo_header_bg, "setColorFilter", vm.FontColor);

                // The plus button opens task creation, and tapping the header view opens the main
                // screen.
                views.SetOnClickPendingIntent(Resource.Id.widget_todo_header_bg, WidgetHelper.GetPendingIntentCreateTask(context, widgetId));

                views.SetOnClickPendingIntent(Resource.Id.widget_todo_header_view, WidgetHelper.GetCallMainPendingIntent(context, widgetId));

                var intent = new Intent(context, typeof(WidgetTodoListService));
                // Stores the widget id as the scheme-specific part of a content URI, the part that
                // WidgetTodoListService hands to int.Parse.
                intent.SetData(Android.Net.Uri.FromParts("content", widgetId.ToString(), null));
                // The data is then replaced by the intent's own URI form, so adapter intents for
                // different widgets do not compare equal.
                intent.SetData(Android.Net.Uri.Parse(intent.ToUri(IntentUriType.Scheme)));

                // Starting the service is best effort: a failure is only logged, and the adapter
                // is still bound.
                try
                {
                    context.StartService(intent);
                }
                catch (System.Exception e)
                {
                    Logger.Warn(Logger.StringifyException("WidgetScheduleListService の開始に失敗しました", e));
                }

                views.SetRemoteAdapter(Resource.Id.widget_todo_ListView, intent);
                views.SetEmptyView(Resource.Id.widget_todo_ListView, Resource.Id.widget_todo_ListView_empty);
                // Each row's fill-in intents are merged into this template, which is built for
                // this provider type and widget id.
                views.SetPendingIntentTemplate(Resource.Id.widget_todo_ListView, WidgetHelper.GetItemSelectedPendingIntent(context, typeof(WidgetTodoList), widgetId));

                // 背景
                views.SetInt(Resource.Id.widget_todo_background, "setImageAlpha", 230);

                // The views are pushed before the data refresh is requested, so the factory
                // reloads behind the adapter just bound.
                widgetManager.UpdateAppWidget(widgetId, views);
                widgetManager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.widget_todo_ListView);
            }
        }
    }
}
