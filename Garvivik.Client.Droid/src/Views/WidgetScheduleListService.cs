/*
 * Supplies the rows of the schedule widget's list. The system binds this service through the
 * adapter intent set by WidgetScheduleList, and each bind gets a new factory with its own
 * WidgetScheduleListProviderViewModel. The factory fills that view model in OnDataSetChanged.
 * First it makes sure a platform application and a user context exist, then it loads items from
 * the user's date. GetViewAt turns each item into either a day-header row or a schedule row.
 * Schedule rows carry a fill-in intent with the serialized item, which
 * WidgetScheduleList.OnReceive decodes when the row is tapped.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Java.Lang;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;
using Garvivik.Client.Droid.Views.Helpers;
using LBApplication = Garvivik.Client.GarvivikApplication;

namespace Garvivik.Client.Droid.Views
{
    [Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false,
        Name = "jp.co.garvivik.widget.WidgetScheduleListService")]
    public class WidgetScheduleListService : RemoteViewsService
    {
        /// <summary>
        /// The intent, and so the widget id, is not read here; every widget gets the same kind of
        /// view model, built with the application context rather than the service itself.
        /// </summary>
        public override IRemoteViewsFactory OnGetViewFactory(Intent? intent)
        {
            var context = ApplicationContext;
            var vm = new WidgetScheduleListProviderViewModel();
            return new WidgetScheduleListFactory(context, vm);
        }

        private class WidgetScheduleListFactory : Java.Lang.Object, IRemoteViewsFactory
        {
            private readonly Context _context;
            private readonly WidgetScheduleListProviderViewModel _vm;

            /// <summary>
            /// Serializes the check-and-register step in OnDataSetChanged for this factory
            /// instance.
            /// </summary>
            private readonly object _lockObject = new object();

            /// <summary>
            /// Reads the live item list, so it reflects whatever the last OnDataSetChanged loaded.
            /// </summary>
            public int Count => _vm.Items.Count;
            public bool HasStableIds => true;
            public RemoteViews LoadingView => null;
            /// <summary>
            /// Two row layouts are used: day headers and schedule items.
            /// </summary>
            public int ViewTypeCount => 2;

            public WidgetScheduleListFactory(Context context, WidgetScheduleListProviderViewModel vm)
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

            public RemoteViews GetViewAt(int position)
            {
                // A position past the end returns null instead of throwing.
                if (Count <= position) return null;

                // Any item type other than the two row kinds throws NotSupportedException naming
                // the type.
                return _vm.Items[position] switch
                {
                    WidgetScheduleListProviderViewModel.WidgetScheduleDayHeaderItem headerItem => GetHeaderView(headerItem),
                    WidgetScheduleListProviderViewModel.WidgetScheduleItem item => GetItemView(item),
                    _ => throw new NotSupportedException(_vm.Items[position].GetType().Name)
                };
            }

            private RemoteViews GetHeaderView(WidgetScheduleListProviderViewModel.WidgetScheduleDayHeaderItem item)
            {
                var view = new RemoteViews(_context.PackageName, Resource.Layout.widget_list_item_schedule_day_header);

                // The date, the weekday and the Rokuyo in the header share one colour chosen by
                // the day of the week.
                var color = item.Date.DayOfWeek.GetAndroidColor();

                view.SetTextViewText(Resource.Id.widget_schedule_day_header, item.Date.ToShortString());
                view.SetTextColor(Resource.Id.widget_schedule_day_header, color);

                view.SetTextViewText(Resource.Id.widget_schedule_day_header_next, item.Date.DayOfWeek.ToName());
                view.SetTextColor(Resource.Id.widget_schedule_day_header_next, color);


                // Visibility follows the provider view model's setting, so all headers built from
                // one load agree.
                if (_vm.IsShowRokuyo)
                {
                    view.SetTextViewText(Resource.Id.widget_schedule_day_header_rokuyo, item.Rokuyo.ToName());
                    view.SetTextColor(Resource.Id.widget_schedule_day_header_rokuyo, color);
                    view.SetViewVisibility(Resource.Id.widget_schedule_day_header_rokuyo, Android.Views.ViewStates.Visible);
                }
                else
                {
                    view.SetViewVisibility(Resource.Id.widget_schedule_day_header_rokuyo, Android.Views.ViewStates.Gone);
                }

                return view;
            }

            private RemoteViews GetItemView(WidgetScheduleListProviderViewModel.WidgetScheduleItem item)
            {
                var view = new RemoteViews(_context.PackageName, Resource.Layout.widget_list_item_schedule);

                // The icon is collapsed when the item has no stamp; otherwise the item's Bitmap is
                // shown.
                if (item.Stamp == null)
                {
                    view.SetViewVisibility(Resource.Id.widget_list_item_schedule_icon, Android.Views.ViewStates.Gone);
                }
                else
                {
                    view.SetImageViewBitmap(Resource.Id.widget_list_item_schedule_icon, item.Bitmap);
                    view.SetViewVisibility(Resource.Id.widget_list_item_schedule_icon, Android.Views.ViewStates.Visible);
                }

                // All-day items show the localized all-day string in place of a start time.
                view.SetTextViewText(Resource.Id.widget_list_item_schedule_time, item.IsAllDay ? _context.GetString(Resource.String.all_day) : item.StartTime.ToTimeString());
                view.SetTextViewText(Resource.Id.widget_list_item_schedule_text, item.Title);

                view.SetImageViewResource(Resource.Id.widget_list_item_schedule_dot, item.ResourceId);
                view.SetInt(Resource.Id.widget_list_item_schedule_dot, "setColorFilter", (int) item.Color);

                // Only the bundle_item extra is set. It is merged into the pending intent template
                // that WidgetScheduleList put on the list, so the tap arrives as that provider's
                // item-click broadcast.
                var itemClickIntent = new Intent();
                itemClickIntent.PutExtra("bundle_item", BundleSerializer.Serialize(item.CalendarItemArgs));
                view.SetOnClickFillInIntent(Resource.Id.widget_list_item, itemClickIntent);

                return view;
            }

            public void OnCreate()
            {
            }

            /// <summary>
            /// Runs synchronously, blocking on each async step, so the items are loaded before the
            /// framework reads Count and the rows.
            /// </summary>
            public void OnDataSetChanged()
            {
                lock (_lockObject)
                {
                    // If the current application is not the platform type, a worker-created
                    // instance is registered from the process application context before it is
                    // restarted below.
                    if (LBApplication.Current is not PlatformGarvivikApplication)
                    {
                        PlatformGarvivikApplication.Register(PlatformGarvivikApplication.CreateForWorker(global::Android.App.Application.Context));
                    }
                }

                PlatformGarvivikApplication.Current.RestartAsync().GetAwaiter().GetResult();

                // If the user context is still missing after the restart, reinitialization is
                // attempted; when that fails, the method returns and the view model keeps its
                // previous items.
                if (!LBApplication.Current.HasUserContextInitialized)
                {
                    if (!PlatformGarvivikApplication.Current.ReinitializeAsync(true).GetAwaiter().GetResult())
                    {
                        return;
                    }
                }

                // Uses the same clock and user date as the widget header.
                var date = LBApplication.Current.Clock.Now().UserDate;
                _vm.PrepareAsync(date, 2).GetAwaiter().GetResult();
            }

            public void OnDestroy()
            {
            }
        }
    }
}
