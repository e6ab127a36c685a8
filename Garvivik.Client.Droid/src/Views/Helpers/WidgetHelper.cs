/*
 * Builds the intents, pending intents and remote views that home-screen widgets use to reach the
 * app, and computes widget sizes. Each intent first gets a data URI carrying the widget id from
 * SetBroadCastIntentIdentifier. Activity intents then target a transition activity and are wrapped
 * by BroadcastInvokerActivity.GetActivityIntent before becoming a PendingIntent or being started
 * directly. GetDisplaySize turns launcher options into pixels, and GetWidgetSize turns pixels into
 * grid columns and lines. Detail launches ask IsNeedModal whether to open modally, and
 * EnsuredUserContextInitialize blocks until the application and user context are ready for widget
 * code running outside an activity.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Widget;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.ViewModels;
using Type = System.Type;
using Android.Views;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using R = Garvivik.Client.Droid.Resource;
using Application = Android.App.Application;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Class = Java.Lang.Class;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class WidgetHelper
    {
        #region Constants

        /// <summary>
        /// Action names for widget broadcasts; ActionItemClick is set on the intent built by
        /// GetItemSelectedPendingIntent.
        /// </summary>
        public const string ActionItemClick = "jp.co.garvivik.widget.ACTION_ITEM_CLICK";
        public const string ActionPrevClick = "jp.co.garvivik.widget.ACTION_PREV_CLICK";
        public const string ActionNextClick = "jp.co.garvivik.widget.ACTION_NEXT_CLICK";
        public const string BundleClickType = "bundle_click_type";
        public const string BundleItem = "bundle_item";

        /// <summary>
        /// ウィジェットの背景を半透明にする際に使用する透明度
        /// </summary>
        public const int WidgetBackgroundTransparent = 230;

        #endregion

        /// <summary>
        /// Android compares intents by action, data, type, component and categories but not by
        /// extras. Putting the widget id into the data URI keeps intents for different widgets
        /// distinct, so their PendingIntents do not replace one another; widget 12, for example,
        /// gets "&lt;package&gt;://widgetId/12".
        /// </summary>
        private static void SetBroadCastIntentIdentifier(Context context, Intent intent, int widgetId)
        {
            intent.SetData(Android.Net.Uri.Parse($"{context.PackageName}://widgetId/{widgetId}"));
        }

        public static PendingIntent GetCallMainPendingIntent(Context context, int widgetId)
        {
            // Opens the main screen on the calendar tab through the BringToFrontTransit activity.
            var intent = OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar()
                .ToIntent()
                .SetComponent(new ComponentName(context, Class.FromType(typeof(BringToFrontTransit))));

            SetBroadCastIntentIdentifier(context, intent, widgetId);

            // The request code comes from the intent's hash; UpdateCurrent keeps an existing
            // matching PendingIntent and replaces its extras.
            return PendingIntent.GetActivity(
                context
                , intent.GetHashCode()
                , BroadcastInvokerActivity.GetActivityIntent(context, intent)
                , PendingIntentFlags.UpdateCurrent);
        }

        public static PendingIntent GetItemSelectedPendingIntent(Context context, Type classType, int widgetId)
        {
            var intent = new Intent(context, classType);
            intent.SetAction(ActionItemClick);

            SetBroadCastIntentIdentifier(context, intent, widgetId);

            // The widget id also travels as the standard AppWidgetManager extra, so the receiving
            // class can read it from the extras.
            intent.PutExtra(AppWidgetManager.ExtraAppwidgetId, widgetId);

            // CancelCurrent discards any existing matching PendingIntent before creating this one,
            // so copies handed out earlier stop working.
            return PendingIntent.GetBroadcast(
                context
                , intent.GetHashCode()
                , intent
                , PendingIntentFlags.CancelCurrent);
        }

        public static RemoteViews GetNoUserView(Context context, int widgetId)
        {
            var views = new RemoteViews(context.PackageName, R.Layout.widget_schedules_small_no_user);
            views.SetOnClickPendingIntent(R.Id.container, GetCallMainPendingIntent(context, widgetId));
            return views;
        }

        /// <summary>
        /// アプリケーションコンテンツのサイズをDP指定する方法を使用して、ウィジェットの表示サイズを取得します。
        /// <para>https://developer.android.com/reference/android/appwidget/AppWidgetManager#getAppWidgetOptions(int)</para>
        /// </summary>
        public static (int width, int height) GetDisplaySize(Context context, Bundle options, int widgetId)
        {
            int targetWidth;
            int targetHeight;

            // Under the AppWidgetManager option rules, max width with min height describes the
            // landscape size and min width with max height the portrait size; the dp values are
            // converted with DipToPixels.
            if (context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
            {
                // 横持ち時は Landscape サイズ
                targetWidth = (int)options.GetInt(AppWidgetManager.OptionAppwidgetMaxWidth).DipToPixels();
                targetHeight = (int)options.GetInt(AppWidgetManager.OptionAppwidgetMinHeight).DipToPixels();
            }
            else
            {
                // 縦持ち時は Portrait サイズ
                targetWidth = (int)options.GetInt(AppWidgetManager.OptionAppwidgetMinWidth).DipToPixels();
                targetHeight = (int)options.GetInt(AppWidgetManager.OptionAppwidgetMaxHeight).DipToPixels();
            }

            // The upper bounds come from the application context's display metrics, not from the
            // passed context; null metrics skip the upper bound check.
            var metrics = Application.Context.Resources?.DisplayMetrics;
            if (IsValidTargetSize(targetWidth, targetHeight, metrics))
            {
                return (targetWidth, targetHeight);
            }

            // オプションからサイズ取得に失敗した場合は、MinSize にフォールバック
            var info = AppWidgetManager.GetInstance(context)?.GetAppWidgetInfo(widgetId);
            if (info is null)
            {
                // Returns (0, 0) here, and again below when the declared minimum also fails
                // validation; callers get no exception.
                return default;
            }

            targetWidth = (int)info.MinWidth.DipToPixels();
            targetHeight = (int)info.MinHeight.DipToPixels();

            if (IsValidTargetSize(targetWidth, targetHeight, metrics))
            {
                return (targetWidth, targetHeight);
            }

            return default;

            // サイズ値が端末の物理サイズ以下であることを確認。
            static bool IsValidTargetSize(int targetWidth, int targetHeight, DisplayMetrics metrics)
            {
                // どちらかのサイズが0以下／負数は不正
                if (targetWidth < 1)
                {
                    return false;
                }

                if (targetHeight < 1)
                {
                    return false;
                }

                // DisplayMetrics が空のときは問答無用で正
                if (metrics is null)
                {
                    return true;
                }

                // 物理サイズを超えている aka DisplayMetrics より大きければ不正
                if (targetWidth > metrics.WidthPixels)
                {
                    return false;
                }

                if (targetHeight > metrics.HeightPixels)
                {
                    return false;
                }

                return true;
            }
        }

        public static (int columns, int lines) GetWidgetSize(int widthPixels, int heightPixels)
        {
            // Converts a dp length to grid cells as (size + 30) / 70, truncated: 250 dp gives 280
            // / 70 = 4, 180 dp gives 3, and anything under 40 dp gives 0.
            int GetSize(float targetSize) => (int)((targetSize + 30f) / 70f);

            var w = widthPixels.PixelsToDp();
            var h = heightPixels.PixelsToDp();

            return (GetSize(w), GetSize(h));
        }

        private static readonly string[] _englishCalendarShortStrings = { "Jan.", "Feb.", "Mar.", "Apr.", "May.", "Jun.", "Jul.", "Aug.", "Sep.", "Oct.", "Nov.", "Dec." };

        /// <summary>
        /// 指定された月の英語表記を取得します
        /// </summary>
        public static string GetEnglishMonthName(int month)
        {
            // month is 1-based: 1 yields "Jan." and 12 yields "Dec."; values outside 1 to 12 fall
            // outside the array and throw IndexOutOfRangeException.
            return _englishCalendarShortStrings[month - 1];
        }

        /// <summary>
        /// Widgetから予定作成画面を開くように <see cref="PendingIntent"/> を生成します。
        /// </summary>
        public static PendingIntent GetPendingIntentCreateForm(Context context, int widgetId, CalendarItemCreationViewModel.CreationType creationType)
        {
            // A new item from the next hour, all-day when the user's default schedule type is
            // AllDay; stamps may be picked.
            var creation = new Garvivik.Client.Logics.Domains.CalendarItemCreation(
                type: Garvivik.Client.Logics.Domains.CalendarItemCreation.CreationType.Default
                , isAllday: GarvivikApplication.Current.UserContext.UserPreference.DefaultScheduleType.Value == DefaultScheduleType.AllDay
                , term: Garvivik.Client.Logics.Domains.Calendar.EditorScheduleTerm.FromNextHour()
                , isStampAvailable: Garvivik.Client.Logics.Domains.CalendarItemCreation.StampAvailability.Available
            );

            var args = new CalendarItemCreationViewModel.CreationArgs.Create(creationType, creation);

            var outsider = OutsiderTransitionArgs.Create(
                new CalendarItemCreationActivity.Args(args)
                , OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar()
            );

            // Unlike GetCallMainPendingIntent, this targets OutsiderTransitToMainTab, with the
            // editor arguments and a calendar-tab transition bundled into one intent.
            var intent = outsider.ToIntent().SetComponent(
                new ComponentName(
                    context,
                    Class.FromType(typeof(OutsiderTransitToMainTab))));

            SetBroadCastIntentIdentifier(context, intent, widgetId);

            return PendingIntent.GetActivity(
                context
                , intent.GetHashCode()
                , BroadcastInvokerActivity.GetActivityIntent(context, intent)
                , PendingIntentFlags.UpdateCurrent);
        }

        /// <summary>
        /// Widgetからタスク作成画面を開くように <see cref="PendingIntent"/> を生成します。
        /// </summary>
        public static PendingIntent GetPendingIntentCreateTask(Context context, int widgetId)
        {
            // Same route as GetPendingIntentCreateForm, but opens a new-task editor and selects
            // the to-do tab.
            var outsider = OutsiderTransitionArgs.Create(
                TaskEditActivity.Args.Create(new TaskEditViewModel.EditorParameters.NewTask())
                , OutsiderTransitToMainTab.TransitionOptions.MoveToToDo()
            );

            var intent = outsider.ToIntent().SetComponent(
                new ComponentName(
                    context,
                    Class.FromType(typeof(OutsiderTransitToMainTab))));

            SetBroadCastIntentIdentifier(context, intent, widgetId);

            return PendingIntent.GetActivity(
                context
                , intent.GetHashCode()
                , BroadcastInvokerActivity.GetActivityIntent(context, intent)
                , PendingIntentFlags.UpdateCurrent);
        }

        /// <summary>
        /// 予定詳細を表示するように intent を送信します。不正な予定オブジェクトが渡された場合は警告をログに出力します。
        /// </summary>
        public static void SendBroadcastCalendarItemDetail(Context context, WidgetScheduleListProviderViewModel.CalendarItemArgs args)
        {
            // Maps each widget owner kind to detail-screen arguments. Routine kinds also read
            // OwnerRepeatOrder.Value, the external kind reads OwnerCalendarType.Value, and any
            // other kind yields null.
            ActivityArgs activityArgs = args.OwnerType switch
            {
                WidgetOwnerType.Schedule => ScheduleDetailActivity.Args.Create(
                    new ClientScheduleId(args.OwnerId), IsNeedModal(context)),
                WidgetOwnerType.RoutineSchedule => ScheduleDetailActivity.Args.Create(
                    new ClientRoutineId(args.OwnerId), args.OwnerRepeatOrder.Value, IsNeedModal(context)),
                WidgetOwnerType.AnomalySchedule => ScheduleDetailActivity.Args.Create(
                    new ClientAnomalyRoutineId(args.OwnerId), IsNeedModal(context)),
                WidgetOwnerType.ExternalSchedule => GetExternalScheduleDetailArgs(args.OwnerCalendarType.Value, args.OwnerIdentifier),
                WidgetOwnerType.Task => TaskDetailActivity.Args.Create(
                    new ClientTaskId(args.OwnerId), false, IsNeedModal(context)),
                WidgetOwnerType.RoutineTask => TaskDetailActivity.Args.Create(
                    new ClientRoutineId(args.OwnerId), args.OwnerRepeatOrder.Value, false, IsNeedModal(context)),
                WidgetOwnerType.AnomalyTask => TaskDetailActivity.Args.Create(
                    new ClientAnomalyRoutineId(args.OwnerId), false, IsNeedModal(context)),
                _ => null
            };

            // Only device calendar-provider schedules are supported. Any other or missing result
            // logs a warning and returns null, which then also triggers the general warning below.
            ScheduleDetailActivity.Args GetExternalScheduleDetailArgs(ExternalCalendarType externalCalendarType, string externalCalendarItemIdentifier)
            {
                var externalItemKey = new ExternalItemKey(externalCalendarType, externalCalendarItemIdentifier);
                var schedule = GarvivikApplication.Current.ExternalCalendarService.GetScheduleByIdentifier(externalItemKey);

                if (schedule is ReadableCalendarProviderSchedule androidSchedule)
                {
                    return ScheduleDetailActivity.Args.Create(
                        androidSchedule.InstanceIdentifier, IsNeedModal(context));
                }

                Logger.Warn($"{externalItemKey.Type} '{externalItemKey.Identifier}' is not found, or not supported.");
                return null;
            }

            // Nothing is launched for an unsupported or unresolved item; the method logs and
            // returns.
            if (activityArgs == null)
            {
                Logger.Warn($"OwnerType: {args.OwnerType} '{args.OwnerId}' is not found, or not supported.");
                return;
            }

            // The same args object fills both slots; the first slot takes it as IOutsider.
            var outsider = new OutsiderTransitionArgs(
                (IOutsider)activityArgs,
                activityArgs,
                OutsiderTransitToMainTab.TransitionOptions.MoveToCalendar());

            var intent = outsider.ToIntent().SetComponent(
                new ComponentName(
                    context,
                    Class.FromType(typeof(OutsiderTransitToMainTab))));

            // NewTask is required to start an activity from a non-activity context such as a
            // broadcast receiver. ClearTop closes the activities above the target when the target
            // is already running in the task.
            context.StartActivity(
                BroadcastInvokerActivity.GetActivityIntent(context, intent)
                    .SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask));
        }

        public static void SendBroadcastTodoItemDetail(Context context, TaskFamilyId id)
        {
            // Goes straight to the task detail screen with the to-do tab transition; unlike the
            // calendar path there is no kind mapping or lookup, so it always launches.
            var args = TaskDetailActivity.Args.Create(id, IsNeedModal(context), false);

            var outsider = new OutsiderTransitionArgs(
                args,
                args,
                OutsiderTransitToMainTab.TransitionOptions.MoveToToDo());

            var intent = outsider.ToIntent().SetComponent(
                new ComponentName(
                    context,
                    Class.FromType(typeof(OutsiderTransitToMainTab))));

            context.StartActivity(BroadcastInvokerActivity.GetActivityIntent(context, intent)
                .SetFlags(ActivityFlags.ClearTop | ActivityFlags.NewTask));
        }


        /// <summary>
        /// モーダル遷移が必要かどうか
        /// ※BroadcastReceiverで起動した場合を前提とする
        /// </summary>
        private static bool IsNeedModal(Context context)
        {
            // Three outcomes: no ActivityManager returns true, no top activity returns false, and
            // otherwise the result is true unless MainTabActivity is on top.
            var manager = ActivityManager.FromContext(context);
            if (manager is null)
            {
                return true;
            }

            // 最前面のアクティビティが存在しない場合はモーダル遷移させない
            if (!manager.ExistsTopActivity())
            {
                return false;
            }

            // 最前面のアクティビティが Main 命名のアクティビティ（ MainTabActivity / MainActivity ) ならば、
            // Main 側の遷移パスに乗っているとみなし、モーダル遷移させない
            return !manager.TopActivityIs(typeof(MainTabActivity));
        }

        /// <summary>
        /// ユーザコンテキストが初期化済みであることを保証します。
        /// </summary>
        public static bool EnsuredUserContextInitialize(object lockTarget)
        {
            // Only the check-and-register step is locked, so two callers sharing lockTarget cannot
            // both register a worker application; the restart below runs outside the lock.
            lock (lockTarget)
            {
                if (GarvivikApplication.Current is not PlatformGarvivikApplication)
                {
                    PlatformGarvivikApplication.Register(PlatformGarvivikApplication.CreateForWorker(Application.Context));
                }
            }

            // Blocks the calling thread until the restart finishes; GetAwaiter().GetResult()
            // rethrows any failure as its original exception rather than as an AggregateException.
            PlatformGarvivikApplication.Current.RestartAsync().GetAwaiter().GetResult();

            if (!GarvivikApplication.Current.HasUserContextInitialized)
            {
                // Reinitialization is tried only when the restart left the user context
                // uninitialized. The method returns false only when that reinitialization reports
                // failure, and true otherwise.
                if (!PlatformGarvivikApplication.Current.ReinitializeAsync().GetAwaiter().GetResult())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
