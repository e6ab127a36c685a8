/*
 * Keeps a persistent foreground notification that shows today's date, the number of remaining
 * events and the next calendar item in a custom RemoteViews layout. Callers go through the
 * singleton Instance. StartOrUpdateService packs an Args value into an intent and starts the
 * nested service. The service's OnStartCommand promotes itself to foreground with the current or a
 * placeholder notification, then reinitializes the application asynchronously. After that it
 * either redraws once or, for Reset, fetches events and subscribes to an update stream.
 * UpdateAsync builds a view model and layout and reposts the notification under one shared id,
 * serialized by a static semaphore. Visibility combines the enabled flag with channel importance
 * on API 26+ or a stored flag on older versions.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Service.Notification;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.Calendar;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Workers;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Notifications
{
    public class StickyNotificationBar
    {
        /// <summary>
        /// Reset makes the service query events afresh and replace its update subscription.
        /// ShowCalendarItem draws the item and count carried in Args as they are.
        /// </summary>
        public enum Command
        {
            Reset = 0,
            ShowCalendarItem = 1,
        }

        /// <summary>
        /// Sent to the service as the intent extra "Args" and read back there with
        /// BundleSerializer. The Key numbers fix each property's position in the MessagePack data,
        /// so changing them changes what is read back.
        /// </summary>
        [MessagePackObject]
        public class Args
        {
            [Key(0)]
            public Command Command { get; set; }
            [Key(1)]
            public ICalendarItemParameters? CalendarItem { get; set; }
            [Key(2)]
            public int RemainingEventCount { get; set; }
 
            /// <summary>
            /// A Reset with no item and a count of zero. It is used when an intent has no extra
            /// (including sticky restarts), after configuration or visibility changes, and when the
            /// update stream crosses to another day.
            /// </summary>
            public static Args Default { get; } = new Args { Command = Command.Reset, CalendarItem = null, RemainingEventCount = 0 };
        }

        [Service(Name = "jp.co.garvivik.notification.StickyNotificationBarService")]
        class StickyNotificationBarService : Service
        {
            /// <summary>
            /// Holds the running refresh pipeline: a cancellation hook plus the stream
            /// subscription. Assigning a new value disposes the previous one, so a newer Reset
            /// cancels the older run. Assigning null disposes it without replacement.
            /// </summary>
            private readonly SerialDisposable _disposable = new SerialDisposable();

            /// <summary>
            /// Start-only service; binding is not supported.
            /// </summary>
            public override Android.OS.IBinder? OnBind(Intent? intent) => null;

            public override StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId)
            {
                // Read once here and captured by RefreshAsync, so decisions made after the awaits
                // use the value from the start of this command.
                var visibility = Instance.GetVisibility();
                // Below API 26 a hidden bar can return without going foreground. On API 26+ the
                // service was started with StartForegroundService, so it must still reach
                // StartForeground; it stops itself later in RefreshAsync.
                if ((int)Build.VERSION.SdkInt < 26 && !visibility)
                {
                    return StartCommandResult.Sticky;
                }

                var args = (intent != null && intent.HasExtra("Args"))
                    ? BundleSerializer.Get<Args>(intent, "Args")
                    : Args.Default;

                // Reuses the notification already shown under the same id so the current content
                // stays while refreshing. Only when none is active does it post a placeholder with
                // an "updating" title and an indeterminate progress bar.
                var notification = Instance.GetNotificationManager().GetActiveNotifications()?.FirstOrDefault(x => x.Id == _notificationId)?.Notification
                    ?? Instance.CreateNotificationBuilder()
                        .SetSmallIcon(Resource.Drawable.status_bar_icon)
                        .SetContentTitle(GetString(Resource.String.sticky_notification_bar_updating))
                        .SetProgress(0, 0, true)
                        .Build();

                StartForeground(_notificationId, notification);

                // Runs without awaiting so OnStartCommand returns at once; the local function
                // captures args and visibility.
                RefreshAsync().Forget();

                async Task RefreshAsync()
                {
                    // If reinitialization returns false, nothing further happens and the
                    // foreground notification stays as posted above.
                    if (await PlatformGarvivikApplication.Current.ReinitializeAsync(true))
                    {
                        if (visibility)
                        {
                            if (args.Command == Command.Reset)
                            {
                                // The new token source and subscription slot are installed before
                                // any await. That assignment cancels the previous run's token, so
                                // an older run still fetching sees the cancellation and returns
                                // without drawing.
                                var cts = new CancellationTokenSource();
                                var newDisposable = new SingleAssignmentDisposable();
                                _disposable.Disposable = StableCompositeDisposable.Create(
                                    Disposable.Create(() => cts.Cancel()),
                                    newDisposable
                                );

                                var token = cts.Token;
                                var now = GarvivikApplication.Current.Clock.Now();
                                var today = now.UserDate;
                                // items.Count becomes the remaining count. On an empty result
                                // FirstOrDefault yields a default element whose Item is null, so
                                // the bar is drawn with no item and a count of 0.
                                var items = await StickyNotificationBarUpdateProvider.GetEventsAsync(now.UserDateTime);

                                // Checked after each await because a newer Reset or OnDestroy may
                                // have cancelled this run in the meantime.
                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                // First draw uses the freshly fetched first item; Command stays
                                // Reset.
                                await Instance.UpdateAsync(ApplicationContext, new Args
                                {
                                    Command = args.Command,
                                    CalendarItem = items.FirstOrDefault().Item?.ToParameters(),
                                    RemainingEventCount = items.Count,
                                }, today, token);

                                if (token.IsCancellationRequested)
                                {
                                    return;
                                }

                                // Each emission carries a date, an optional item and a count. An
                                // emission with today's Day redraws with ShowCalendarItem. Any
                                // other Day restarts the service with Default, which starts a new
                                // Reset run for the new date and disposes this subscription.
                                // Switch drops an earlier inner result once a newer emission
                                // arrives. The subscription lives in newDisposable, so the next
                                // Reset or OnDestroy ends it.
                                newDisposable.Disposable = new StickyNotificationBarUpdateProvider()
                                    .Get(today)
                                    .Select(x => x.Item1.Day.Equals(today.Day)
                                        ? Instance.UpdateAsync(ApplicationContext, new Args
                                        {
                                            Command = Command.ShowCalendarItem,
                                            CalendarItem = x.Item2?.ToParameters(),
                                            RemainingEventCount = x.Item3
                                        }, today, token).ToObservable()
                                        : Observable.Start(() => Instance.StartOrUpdateService(Args.Default))
                                    ).Switch().Subscribe();
                            }
                            else
                            {
                                // Draws the supplied args once with the current date. It cannot be
                                // cancelled and leaves any existing subscription running.
                                await Instance.UpdateAsync(ApplicationContext, args, GarvivikApplication.Current.Clock.Now().UserDate, CancellationToken.None);
                            }
                        }
                        else
                        {
                            // Hidden: disposes the pipeline, cancelling any fetch and
                            // subscription, then stops the service.
                            _disposable.Disposable = null;
                            StopSelf();
                        }
                    }
                }

                // Sticky makes the system restart the service after it is killed. A restart
                // without an intent falls back to Args.Default, which runs a full Reset.
                return StartCommandResult.Sticky;
            }

            /// <summary>
            /// Runs when the app's task is removed. It calls the application's
            /// ForceReleaseAntiMultiOperation, skips the call if there is no application object,
            /// and logs any exception instead of letting it escape the callback.
            /// </summary>
            public override void OnTaskRemoved(Intent? rootIntent)
            {
                base.OnTaskRemoved(rootIntent);

                try
                {
                    PlatformGarvivikApplication.Current?.ForceReleaseAntiMultiOperation();
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                }
            }

            public override void OnDestroy()
            {
                base.OnDestroy();

                // Disposing the pipeline cancels an in-flight fetch so it returns before drawing,
                // and ends the stream subscription.
                _disposable.Disposable = null;
            }
        }

        /// <summary>
        /// The same id is used by StartForeground, Notify and the active-notification lookup.
        /// Redraws therefore replace the foreground notification instead of adding another.
        /// </summary>
        private const int _notificationId = 1;
        /// <summary>
        /// Static with one permit, so concurrent UpdateAsync calls (first draw, stream redraws,
        /// non-Reset commands) post their notifications one at a time.
        /// </summary>
        private static readonly SemaphoreSlim _updateLock = new SemaphoreSlim(1, 1);

        private readonly Context _context;
        
        /// <summary>
        /// Built once when the type is first used, bound to the application context.
        /// </summary>
        public static StickyNotificationBar Instance { get; } = new StickyNotificationBar(Application.Context);

        /// <summary>
        /// A missing stored value counts as enabled.
        /// </summary>
        public static bool ServiceEnabled => PlatformGarvivikApplication.Current.PlatformVolatileStorage.GetBoolean(PlatformVolatileStorage.Key.StickyNotificationBarServiceEnabled) ?? true;

        public static void SetServiceEnabled(bool enabled)
        {
            PlatformGarvivikApplication.Current.PlatformVolatileStorage.Set(PlatformVolatileStorage.Key.StickyNotificationBarServiceEnabled, enabled);
            // Persist first, because RefreshVisibility reads ServiceEnabled to decide whether to
            // start or stop the service.
            Instance.RefreshVisibility();
        }

        private StickyNotificationBar(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// Does nothing while disabled. A Reset also enqueues the daily worker. API 26+ must use
        /// StartForegroundService, which obliges the service to call StartForeground.
        /// </summary>
        public void StartOrUpdateService(Args args)
        {
            if (!ServiceEnabled)
            {
                return;
            }

            if (args.Command == Command.Reset)
            {
                StickyNotificationBarUpdateWorker.EnqueueDailyWorker(_context);
            }

            var intent = new Intent(_context, typeof(StickyNotificationBarService));
            intent.Put("Args", args);

            if ((int)Build.VERSION.SdkInt >= 26)
            {
                _context.StartForegroundService(intent);
            }
            else
            {
                _context.StartService(intent);
            }
        }

        public void StopService()
        {
            // Cancels the daily worker so it does not start the service again; stopping the
            // service triggers OnDestroy, which disposes the pipeline.
            StickyNotificationBarUpdateWorker.CancelDailyWorker(_context);
            
            var intent = new Intent(_context, typeof(StickyNotificationBarService));
            _context.StopService(intent);
        }

        public void OnConfigurationChanged(bool isNightMode)
        {
            // When visible, a Reset redraw rebuilds the layout and reads resource colours again
            // under the new configuration.
            if (!GetVisibility())
            {
                return;
            }

            StartOrUpdateService(Args.Default);
        }

        /// <summary>
        /// Disabled always means hidden. On API 26+ the channel is fetched or created, and
        /// importance None means the bar is hidden. Older versions use the stored flag, which
        /// defaults to true.
        /// </summary>
        public bool GetVisibility()
        {
            if (!ServiceEnabled)
            {
                return false;
            }

            if ((int)Build.VERSION.SdkInt >= 26)
            {
                var manager = GetNotificationManager();
                var channel = NotificationChannelFactory.StickyBar.GetOrCreateChannel(manager);
                return channel.Importance != NotificationImportance.None;
            }
            else
            {
                return PlatformGarvivikApplication.Current.PlatformVolatileStorage.GetBoolean(PlatformVolatileStorage.Key.StickyNotificationBarVisibility) ?? true;
            }
        }

        /// <summary>
        /// Stores the visibility it computes while the service is enabled, so older versions and
        /// later reads agree with the channel state. Returns false whenever the service is disabled.
        /// </summary>
        public bool RefreshVisibility()
        {
            var visibility = GetVisibility();

            if (ServiceEnabled)
            {
                PlatformGarvivikApplication.Current.PlatformVolatileStorage.Set(PlatformVolatileStorage.Key.StickyNotificationBarVisibility, visibility);
                // Starts the service with Default only when visible. An enabled but hidden bar
                // gets no start or stop here.
                if (visibility)
                {
                    StartOrUpdateService(Args.Default);
                }
                return visibility;
            }
            else
            {
                StopService();
                return false;
            }
        }

        /// <summary>
        /// On API 26+ rewrites the channel importance and submits the channel again under the same
        /// id. The stored flag is written on every version, so GetVisibility on older versions and
        /// RefreshVisibility's record stay in step.
        /// </summary>
        public void SetVisibility(bool visible)
        {
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                var manager = GetNotificationManager();
                var channel = NotificationChannelFactory.StickyBar.GetOrCreateChannel(manager);
                channel.Importance = visible ? NotificationChannelFactory.StickyBar.Importance : NotificationImportance.None;
                manager.CreateNotificationChannel(channel);
            }

            PlatformGarvivikApplication.Current.PlatformVolatileStorage.Set(PlatformVolatileStorage.Key.StickyNotificationBarVisibility, visible);
        }

        /// <summary>
        /// Loads the item, prepares the view model, builds the layout and posts it under the shared
        /// id. The token is checked after taking the lock and after PrepareAsync, so a cancelled
        /// run never posts. The finally block releases the lock on early return and on exceptions.
        /// </summary>
        private async Task UpdateAsync(Context context, Args args, UserDate today, CancellationToken token)
        {
            await _updateLock.WaitAsync();
            try
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var viewModel = new StickyNotificationBarViewModel();
                var item = args.CalendarItem?.LoadOrNull();
                // A detail intent exists only when an item loads and its detail-activity args also
                // implement IOutsider; it routes through OutsiderTransitToMainTab. Otherwise it is
                // null, and SetupView makes the event row open the header target instead.
                var intent = item != null && CalendarItemTransition.GetShowItemDetailActivityArgs(item, false) is ActivityArgs activityArgs && activityArgs is IOutsider outsider
                    ? new OutsiderTransitionArgs(outsider, activityArgs, OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar()).ToIntent().SetComponent(new ComponentName(context, Java.Lang.Class.FromType(typeof(OutsiderTransitToMainTab))))
                    : null;
                await viewModel.PrepareAsync(today, item, intent, args.RemainingEventCount);

                if (token.IsCancellationRequested)
                {
                    return;
                }

                var remoteViews = new RemoteViews(context.PackageName, Resource.Layout.view_sticky_notification_bar);
                SetupView(remoteViews, viewModel);

                var notification = CreateNotificationBuilder()
                    .SetCustomContentView(remoteViews)
                    .SetSmallIcon(Resource.Drawable.status_bar_icon)
                    .Build();

                GetNotificationManager().Notify(_notificationId, notification);
            }
            finally
            {
                _updateLock.Release();
            }
        }

        /// <summary>
        /// Fills the date, header and entry area, then attaches four click targets. Request codes 0
        /// to 3 keep the PendingIntents apart even when two intents compare equal, for example when
        /// the event row falls back to headerIntent. An entry type not matched below leaves the
        /// event area as inflated.
        /// </summary>
        private void SetupView(RemoteViews view, StickyNotificationBarViewModel viewModel)
        {
            SetDate(view, viewModel.Date);
            SetHeader(view, viewModel.RemainingEventCount);

            switch (viewModel.Entry)
            {
                case StickyNotificationBarViewModel.EmptyEventEntry _:
                    SetNoEvents(view);
                    break;
                case StickyNotificationBarViewModel.ScheduleEventEntry scheduleEventEntry:
                    SetScheduleEvent(view, scheduleEventEntry);
                    break;
                case StickyNotificationBarViewModel.TaskEventEntry taskEventEntry:
                    SetTaskEvent(view, taskEventEntry);
                    break;
            }

            // Opens the calendar at the displayed date through BringToFrontTransit, passing
            // CalendarFragment.Args for a direct start.
            var headerIntent = BroadcastInvokerActivity.GetActivityIntent(
                _context,
                OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar(viewModel.Date, true).ToIntent().Put(
                    "InitialContentArgsForDirectStart",
                    (IInitialContentFragmentArgs)new CalendarFragment.Args
                    {
                        InitialDate = viewModel.Date,
                        ShowDrawerOverride = true,
                    }
                ).SetComponent(new ComponentName(_context, Java.Lang.Class.FromType(typeof(BringToFrontTransit)))));
            // UpdateCurrent replaces the extras of an existing matching PendingIntent, so after a
            // redraw the header opens the newly shown date.
            view.SetOnClickPendingIntent(Resource.Id.view_sticky_notification_bar_header, PendingIntent.GetActivity(_context, 0, headerIntent, PendingIntentFlags.UpdateCurrent));

            // Uses the item detail intent prepared in UpdateAsync when there is one, otherwise the
            // same target as the header.
            var eventIntent = viewModel.OutsiderIntentForItemDetails is Intent outsiderIntentForItemDetails
                ? BroadcastInvokerActivity.GetActivityIntent(_context, outsiderIntentForItemDetails)
                : headerIntent;
            view.SetOnClickPendingIntent(Resource.Id.view_sticky_notification_bar_root, PendingIntent.GetActivity(_context, 1, eventIntent, PendingIntentFlags.UpdateCurrent));

            // Opens schedule creation with default values, then moves to the calendar tab.
            var createIntent = BroadcastInvokerActivity.GetActivityIntent(
                    _context,
                    OutsiderTransitionArgs.Create(
                        new CalendarItemCreationActivity.Args(new CalendarItemCreationViewModel.CreationArgs.Create(CalendarItemCreationViewModel.CreationType.Schedule, CalendarItemCreation.Default())),
                        OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar()
                    ).ToIntent().SetComponent(new ComponentName(_context, Java.Lang.Class.FromType(typeof(OutsiderTransitToMainTab)))));
            view.SetOnClickPendingIntent(Resource.Id.view_sticky_notification_bar_create_icon, PendingIntent.GetActivity(_context, 2, createIntent, PendingIntentFlags.UpdateCurrent));

            // Opens the bar's settings screen through AlarmOutsiderTransit.
            var settingsIntent = BroadcastInvokerActivity.GetActivityIntent(
                    _context,
                    OutsiderTransitionArgs.Create(
                        new StickyNotificationBarSettingsActivity.Args()
                    ).ToIntent().SetComponent(new ComponentName(_context, Java.Lang.Class.FromType(typeof(AlarmOutsiderTransit)))));
            view.SetOnClickPendingIntent(Resource.Id.view_sticky_notification_bar_settings_icon, PendingIntent.GetActivity(_context, 3, settingsIntent, PendingIntentFlags.UpdateCurrent));
        }

        /// <summary>
        /// Writes the day number and weekday name and colours both from the date's colour.
        /// ToToolbarColor swaps the Saturday and Sunday known colours for themed resources, dark
        /// variants for the number and primary ones for the caption. For other days the number
        /// keeps its colour, and the caption keeps its RGB but takes its alpha from
        /// colorMonthlyCalendarPrimaryOnLight.
        /// </summary>
        private static void SetDate(RemoteViews view, UserDate date)
        {
            var context = Application.Context;

            Android.Graphics.Color ToToolbarColor(Android.Graphics.Color fromColor, bool isCaption)
            {
                if (fromColor.ToArgb() == Shared.Media.KnownColors.Saturday.ToInt32())
                {
                    return new Android.Graphics.Color(context.GetColor(isCaption ? Resource.Color.primary_saturday : Resource.Color.primary_dark_saturday));
                }
                else if (fromColor.ToArgb() == Shared.Media.KnownColors.Sunday.ToInt32())
                {
                    return new Android.Graphics.Color(context.GetColor(isCaption ? Resource.Color.primary_sunday : Resource.Color.primary_dark_sunday));
                }
                else
                {
                    if (!isCaption)
                        return fromColor;

                    var alpha = new Android.Graphics.Color(context.GetColor(Resource.Color.colorMonthlyCalendarPrimaryOnLight));
                    // Color is a struct parameter, so this changes only the local copy that is
                    // returned.
                    fromColor.A = alpha.A;
                    return fromColor;
                }
            }

            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_header_day, date.Day.ToString());
            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_header_day_of_week, date.DayOfWeek.ToName());
            view.SetTextColor(
                Resource.Id.view_sticky_notification_bar_header_day,
                ToToolbarColor(date.GetAndroidColor(new Android.Graphics.Color(context.GetColor(Resource.Color.colorMonthlyCalendarPrimaryOnDark))), false)
                );
            view.SetTextColor(
                Resource.Id.view_sticky_notification_bar_header_day_of_week,
                ToToolbarColor(date.GetAndroidColor(new Android.Graphics.Color(context.GetColor(Resource.Color.colorMonthlyCalendarPrimaryOnLight))), true)
                );
        }

        private static void SetHeader(RemoteViews view, int remainingEventCount)
        {
            // The resource string is used as a format pattern with the remaining count as its only
            // argument.
            var headerText = string.Format(Android.App.Application.Context.GetString(Resource.String.sticky_notification_bar_remaining_event_count), remainingEventCount);
            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_header_remaining_event_count, headerText);
        }

        /// <summary>
        /// Shows the empty-state view and hides the whole event section.
        /// </summary>
        private static void SetNoEvents(RemoteViews view)
        {
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_no_item, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_event, ViewStates.Gone);
        }

        /// <summary>
        /// Shows the event section with a colour marker. The time reads "all day" or start and end
        /// on two lines. Every toggled view is set both ways, so the result does not depend on the
        /// layout's defaults. The stamp container and image show only when a bitmap exists.
        /// </summary>
        private static void SetScheduleEvent(RemoteViews view, StickyNotificationBarViewModel.ScheduleEventEntry entry)
        {
            var context = Application.Context;

            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_no_item, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_event, ViewStates.Visible);

            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_event_time, entry.IsAllday ? context.GetString(Resource.String.calendar_time_all_day) : $"{entry.StartsAt.ToTimeString()}\n{entry.EndsAt.ToTimeString()}");

            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_event_color, ViewStates.Visible);
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_task_icon, ViewStates.Gone);
            // setColorFilter is called on the marker view with the entry colour's ARGB value.
            view.SetInt(Resource.Id.view_sticky_notification_bar_event_color, "setColorFilter", entry.Color.ToArgb());

            if (entry.StampImage is Android.Graphics.Bitmap stampImage)
            {
                view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_stamp_image_container, ViewStates.Visible);
                view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_stamp_image, ViewStates.Visible);
                view.SetImageViewBitmap(Resource.Id.view_sticky_notification_bar_stamp_image, stampImage);
            }
            else
            {
                view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_stamp_image_container, ViewStates.Gone);
                view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_stamp_image, ViewStates.Gone);
            }

            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_event_title, entry.Title);
        }

        /// <summary>
        /// Task variant: hides the colour marker and shows a tinted task icon, using the checked
        /// drawable only when the status is Finished.
        /// </summary>
        private static void SetTaskEvent(RemoteViews view, StickyNotificationBarViewModel.TaskEventEntry entry)
        {
            var context = Application.Context;

            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_no_item, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_event, ViewStates.Visible);

            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_event_time, entry.IsAllday ? context.GetString(Resource.String.calendar_time_all_day) : $"{entry.StartsAt.ToTimeString()}\n{entry.EndsAt.ToTimeString()}");

            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_event_color, ViewStates.Gone);
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_task_icon, ViewStates.Visible);
            view.SetInt(Resource.Id.view_sticky_notification_bar_task_icon, "setColorFilter", entry.Color.ToArgb());
            view.SetImageViewResource(Resource.Id.view_sticky_notification_bar_task_icon, entry.Status == Shared.TaskStatus.Finished ? Resource.Drawable.ic_task_checked_small : Resource.Drawable.ic_task_unchecked_small);

            // Only the container is hidden, which hides the stamp image inside it.
            view.SetViewVisibility(Resource.Id.view_sticky_notification_bar_stamp_image_container, ViewStates.Gone);

            view.SetTextViewText(Resource.Id.view_sticky_notification_bar_event_title, entry.Title);
        }

        private NotificationManager GetNotificationManager() => NotificationManager.FromContext(_context);

        /// <summary>
        /// Used for both the placeholder and every redraw. On API 26+ behaviour comes from the
        /// sticky-bar channel, created if absent. Older versions set low priority, no sound and no
        /// defaults on each notification instead.
        /// </summary>
        private NotificationCompat.Builder CreateNotificationBuilder()
        {
            var manager = GetNotificationManager();

            if ((int)Build.VERSION.SdkInt >= 26)
            {
                var channel = NotificationChannelFactory.StickyBar.GetOrCreateChannel(manager);
                return new NotificationCompat.Builder(_context, channel.Id);
            }
            else
            {
                return new NotificationCompat.Builder(_context)
                    .SetPriority(NotificationCompat.PriorityLow)
                    .SetSound(null)
                    .SetDefaults(0);
            }
        }
    }
}
