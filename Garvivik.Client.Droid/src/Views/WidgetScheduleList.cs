/*
 * Home-screen widget provider that shows a dated header above a scrolling schedule list. The base
 * class drives updates through the nested Updater. Its UpdateAsync rebuilds each widget's
 * RemoteViews. The header text and colours come from a WidgetScheduleListViewModel built for the
 * user's current date, and the list rows are delegated to WidgetScheduleListService through a
 * remote adapter. A tapped row comes back as an ACTION_ITEM_CLICK broadcast carrying a serialized
 * item, which OnReceive decodes and forwards to the detail screen. Size or option changes do not
 * redraw inline; they schedule a one-time WidgetUpdateWorker request.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Workers;
using System;
using Android.App;
using LBApplication = Garvivik.Client.GarvivikApplication;

namespace Garvivik.Client.Droid.Views
{
    [BroadcastReceiver(Label = "@string/widget_name_schedule_list", Name = "jp.co.garvivik.widget.WidgetScheduleList")]
    [IntentFilter(new[] { "android.appwidget.action.APPWIDGET_UPDATE", "android.appwidget.action.APPWIDGET_ENABLED",
        "jp.co.garvivik.widget.ACTION_ITEM_CLICK" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_schedule_list")]
    public class WidgetScheduleList : GarvivikWidgetBase<WidgetScheduleList.Updater>
    {
        // Base handling runs first so the standard update and enable actions still reach the
        // Updater; only the item-click action gets extra work here.
        public override void OnReceive(Context? context, Intent? intent)
        {
            base.OnReceive(context, intent);

            if (context == null) return;

            // The action string matches the IntentFilter above. The broadcast comes from the
            // pending intent template set in UpdateWidget, filled in with the bundle_item extra
            // that the list factory attaches to each schedule row.
            if (intent?.Action == "jp.co.garvivik.widget.ACTION_ITEM_CLICK")
            {
                var itemBundle = intent.GetByteArrayExtra("bundle_item");
                // A click without the serialized payload is ignored rather than opening an empty
                // detail.
                if (itemBundle == null) return;

                // The type must match what WidgetScheduleListService serialized into the row's
                // fill-in intent, namely CalendarItemArgs.
                var item = BundleSerializer.Deserialize<WidgetScheduleListProviderViewModel.CalendarItemArgs>(itemBundle);

                WidgetHelper.SendBroadcastCalendarItemDetail(context, item);
            }
        }

        public override void OnAppWidgetOptionsChanged(Context? context, AppWidgetManager? appWidgetManager, int appWidgetId, Bundle? newOptions)
        {
            base.OnAppWidgetOptionsChanged(context, appWidgetManager,appWidgetId, newOptions);

            if (context == null) return;

            // The redraw for this widget id is handed to a one-time worker request instead of
            // being done inside the callback.
            WidgetUpdateWorker.OneTimeRequestForInteraction(context,
                new WidgetUpdateWorker.InteractionRequestParameters(appWidgetId)
            );
        }

        public class Updater : IGarvivikWidgetUpdater
        {
            /// <summary>
            /// Works synchronously through the ids in order and returns an already completed task.
            /// Cancellation is checked once per widget, so widgets handled before cancellation keep
            /// their new views.
            /// </summary>
            public Task UpdateAsync(AppWidgetManager widgetManager, Context context, int[] widgetIds, CancellationToken cancellationToken)
            {
                foreach (var widgetId in widgetIds)
                {
                    UpdateWidget(widgetManager, context, widgetId, cancellationToken);
                }

                return Task.CompletedTask;
            }

            private void UpdateWidget(AppWidgetManager widgetManager, Context context, int widgetId, CancellationToken cancellationToken)
            {
                if (cancellationToken.IsCancellationRequested) return;

                // Without a stored user client id there is nothing to show, so the widget gets a
                // placeholder view and no list service is started or bound.
                if (!PreferencesStorage.IsUserClientIdSet(GarvivikApplication.Current.PreferencesStorage))
                {
                    widgetManager.UpdateAppWidget(widgetId, WidgetHelper.GetNoUserView(context, widgetId));
                    return;
                }

                // The header uses the user date from the application clock, the same source the
                // list factory loads from, so the header and the first list day agree.
                var date = LBApplication.Current.Clock.Now().UserDate;

                var views = new RemoteViews(context.PackageName, Resource.Layout.widget_schedule_list);

                var vm = new WidgetScheduleListViewModel(ThemeHelper.GetGarvivikTheme(context), date);

                OnDrawCalenderHeader(views, vm);

                // The plus icon is tinted with the theme font colour and rasterized at the
                // subheader text size. For example, a 20 px dimension gives a 20×20 bitmap that
                // lines up with the header text.
                var backgroundDrawable = context.GetDrawable(Resource.Drawable.ic_plus);
                backgroundDrawable.SetTintList(Android.Content.Res.ColorStateList.ValueOf(vm.FontColor));

                var dimension = context.Resources.GetDimensionPixelSize(Resource.Dimension.text_size_subheader);
                views.SetImageViewBitmap(Resource.Id.widget_schedule_header_add, backgroundDrawable.ToBitmap(new Size(dimension, dimension)));
                // The plus button opens the schedule creation form, and tapping the calendar
                // header opens the main screen.
                views.SetOnClickPendingIntent(Resource.Id.widget_schedule_header_add, WidgetHelper.GetPendingIntentCreateForm(context, widgetId, CalendarItemCreationViewModel.CreationType.Schedule));
                views.SetOnClickPendingIntent(Resource.Id.widget_schedule_calendar_header, WidgetHelper.GetCallMainPendingIntent(context, widgetId));

                var serviceIntent = new Intent(context, typeof(WidgetScheduleListService));
                serviceIntent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);
                // The intent is encoded, including its widget id extra, into its own data URI.
                // Intent comparison ignores extras, so without this the adapter intents of
                // different widgets would compare equal and could share one list.
                serviceIntent.SetData(Android.Net.Uri.Parse(serviceIntent.ToUri(IntentUriType.Scheme)));

                // Starting the service is best effort: a failure is only logged, and the remote
                // adapter is still bound below.
                try
                {
                    context.StartService(serviceIntent);
                }
                catch (System.Exception e)
                {
                    Logger.Warn(Logger.StringifyException("WidgetScheduleListService の開始に失敗しました", e));
                }

                // The empty view is shown when the factory reports zero items. Each row's fill-in
                // intent is merged into the template built for this provider type and widget id.
                views.SetRemoteAdapter(Resource.Id.widget_schedule_list, serviceIntent);
                views.SetEmptyView(Resource.Id.widget_schedule_list, Resource.Id.widget_schedule_list_empty);
                views.SetPendingIntentTemplate(Resource.Id.widget_schedule_list, WidgetHelper.GetItemSelectedPendingIntent(context, typeof(WidgetScheduleList), widgetId));

                // 背景
                views.SetInt(Resource.Id.widget_schedule_background, "setImageAlpha", 230);

                // The views are pushed before the data refresh is requested, so the notify call
                // makes the factory rerun OnDataSetChanged behind the adapter just bound.
                widgetManager.UpdateAppWidget(widgetId, views);
                widgetManager.NotifyAppWidgetViewDataChanged(widgetId, Resource.Id.widget_schedule_list);
            }

            /// <summary>
            /// Fills the calendar header. The background is tinted with the theme main colour, and
            /// the month name is joined to the year with no separator. The day number, weekday name
            /// and optional Rokuyo are set in the font colour.
            /// </summary>
            public void OnDrawCalenderHeader(RemoteViews view, WidgetScheduleListViewModel vm)
            {
                view.SetInt(Resource.Id.widget_schedule_calendar_header_background, "setColorFilter", (int) vm.MainColor);
                // setImageAlpha takes 0–255, so 230 leaves the header background about 90% opaque.
                view.SetInt(Resource.Id.widget_schedule_calendar_header_background, "setImageAlpha", 230);

                var monthName = WidgetHelper.GetEnglishMonthName(vm.TargetDate.Month);
                view.SetTextViewText(Resource.Id.widget_schedule_date_month, monthName + vm.TargetDate.Year);
                view.SetTextColor(Resource.Id.widget_schedule_date_month, vm.FontColor);

                view.SetTextViewText(Resource.Id.widget_schedule_date_day, vm.TargetDate.Day.ToString());
                view.SetTextColor(Resource.Id.widget_schedule_date_day, vm.FontColor);

                view.SetTextViewText(Resource.Id.widget_schedule_date_day_of_week, vm.TargetDate.DayOfWeek.ToName());
                view.SetTextColor(Resource.Id.widget_schedule_date_day_of_week, vm.FontColor);

                // When the view model turns Rokuyo off, it is hidden with Gone rather than
                // Invisible, so it takes no space.
                if (vm.IsShowRokuyo)
                {
                    view.SetTextViewText(Resource.Id.widget_schedule_date_rokuyo, vm.Rokuyo.ToName());
                    view.SetTextColor(Resource.Id.widget_schedule_date_rokuyo, vm.FontColor);
                    view.SetViewVisibility(Resource.Id.widget_schedule_date_rokuyo, ViewStates.Visible);
                }
                else
                {
                    view.SetViewVisibility(Resource.Id.widget_schedule_date_rokuyo, ViewStates.Gone);
                }
            }
        }
    }
}
