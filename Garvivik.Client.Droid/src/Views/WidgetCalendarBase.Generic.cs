/*
 * Drives calendar home-screen widgets that page between dates. A tap on a header arrow sends a
 * broadcast carrying the widget id and a serialized target date. OnReceive saves that date, with
 * the current client time, in per-widget shared preferences and queues a one-time update through
 * WidgetUpdateWorker. The nested UpdaterBase reads the date back only while it is under ten
 * minutes old, otherwise using the subclass's initial date, then draws the header and calendar
 * into bitmaps placed in RemoteViews. Subclasses supply the initial date, view model, paging steps
 * and fallback size.
 */
using System; // Exception
using System.Collections.Generic; // IEnumerable, IReadOnlyList
using System.Linq; // Linq
using System.Threading; // CancellationToken
using System.Threading.Tasks; // Task
using Android.App; // PendingIntent
using Android.Appwidget; // AppWidgetManager
using Android.Content; // ComponentName, Context, Intent
using Android.Content.Res; // ColorStateList, ColorStateList
using Android.Graphics; // Bitmap, Bitmap, Bitmap, Canvas, Canvas
using Android.Graphics.Drawables; // Drawable, Drawable
using Android.Net; // Uri
using Android.OS; // Bundle, Bundle
using Android.Util; // Size
using Android.Views; // ViewStates
using Android.Widget; // RemoteViews
using Java.Interop;
using Java.Lang; // Class
using Garvivik.Client.Droid.ViewModels; // WidgetCalendarBaseViewModel, WidgetCalendarBaseViewModel
using Garvivik.Client.Droid.Views.Helpers; // DrawableExtensions, WidgetHelper, WidgetHelper, WidgetHelper, WidgetHelper, WidgetHelper
using Garvivik.Shared; // UserDate, JstClientDateTime
using Garvivik.Client.Droid.Workers; // WidgetUpdateWorker, IGarvivikWidgetUpdater
using Garvivik.Client.Infrastructures; // PreferencesStorage, ViewModel
using Garvivik.Client.Droid.Infrastructures;
using Unit = System.ValueTuple;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The constraint makes every widget's updater a subclass of the nested UpdaterBase, so
    /// rendering and the preference keys below stay in one type.
    /// </summary>
    public abstract class WidgetCalendarBase<TUpdater>:GarvivikWidgetBase<TUpdater>
        where TUpdater : WidgetCalendarBase<TUpdater>.UpdaterBase
    {
        /// <summary>
        /// GetNextPendingIntent puts this action and ActionPreviousClick on the arrow buttons'
        /// broadcasts, and OnReceive matches on them.
        /// </summary>
        public const string ActionNextClick = "jp.co.garvivik.widget.ACTION_NEXT_CLICK";
        public const string ActionPreviousClick = "jp.co.garvivik.widget.ACTION_PREV_CLICK";
        /// <summary>
        /// Intent extra holding the target date, written as a long widened from the uint
        /// serialization and narrowed back to uint on receipt.
        /// </summary>
        private const string _bundleTargetDay = "bundle_target_day";
        /// <summary>
        /// SetTargetDate writes this key and the LastUpdateTime key together; GetTargetDate trusts
        /// the date only while the timestamp is recent.
        /// </summary>
        private const string _sharedPreferencesKeyDate = "TargetDate";
        private const string _sharedPreferencesLastUpdateTime = "LastUpdateTime";
        /// <summary>
        /// nameof yields the same bare class name for every TUpdater, so all calendar widget types
        /// share this prefix; the widget id appended by GetSharedPreferencesName keeps their files
        /// apart.
        /// </summary>
        private static readonly string _sharedPreferencesName = "jp.co.garvivik.widget."+nameof(WidgetCalendarBase<TUpdater>);
        /// <summary>
        /// Age limit for a stored date; once it passes, the widget falls back to GetInitialDate.
        /// </summary>
        private const int _validMinutes = 10;

        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);
            if(intent is null)
            {
                return;
            }
            if(context is null)
            {
                return;
            }
            var extras = intent.Extras;
            // Only the two paging actions are handled here; every other action is left to the base
            // class.
            switch(intent.Action)
            {
                case ActionNextClick:
                case ActionPreviousClick:
                    // GetLong returns 0 when the extra is missing, and the cast narrows the long
                    // back to the uint form that UserDate deserializes.
                    var uintDate = (uint)extras.GetLong(_bundleTargetDay);
                    var targetDate = UserDate.Deserialize(uintDate);
                    var appWidgetId = extras.GetInt(AppWidgetManager.ExtraAppwidgetId);
                    // The date is committed before the update is requested, so the worker's
                    // GetTargetDate sees the new date with a fresh timestamp.
                    SetTargetDate(context, appWidgetId, targetDate);
                    WidgetUpdateWorker.OneTimeRequestForInteraction(
                        context,
                        new(appWidgetId));
                    break;
            }
        }

        public override void OnAppWidgetOptionsChanged(Context? context, AppWidgetManager? appWidgetManager, int appWidgetId, Bundle? newOptions)
        {
            if(context is null)
            {
                return;
            }

            if(newOptions is null)
            {
                return;
            }

            (int widgetWidth, int widgetHeight) = WidgetHelper.GetDisplaySize(context, newOptions, appWidgetId);

            // fix : 2022/10/3 Widget レイアウト要修正 利用時は表示サイズを使って良いはずだが、ワイドサイズは常に0となる。よって表示行数が0になったらウィジェットレイアウトをリセット(widget.SizeModeと0でも差別化してリセット出来る)
            if(1 < widgetWidth && 1 < widgetHeight)
            {
                // This check only runs when both reported sizes exceed 1, so an unknown or zero
                // size never clears the stored date.
                int displayRowCount = WidgetHelper.GetWidgetSize(widgetWidth, widgetHeight).lines;
                // For example, if GetWidgetSize reports one line, only the date key is removed;
                // the timestamp stays, so GetTargetDate reads 0 and returns GetInitialDate.
                if(displayRowCount < 2)
                {
                    var sharedPreferences = context.GetSharedPreferences(GetSharedPreferencesName(appWidgetId), FileCreationMode.Private);
                    sharedPreferences!.Edit()!.Remove(_sharedPreferencesKeyDate)!.Commit();
                }
            }

            // After the base handling, an update is queued so the widget is redrawn at its new
            // size.
            base.OnAppWidgetOptionsChanged(context, appWidgetManager, appWidgetId, newOptions);
            WidgetUpdateWorker.OneTimeRequestForInteraction(
                context,
                new(appWidgetId));
        }

        /// <summary>
        /// Both keys go out in one synchronous Commit, so the date and its timestamp are always
        /// replaced together before any update is queued.
        /// </summary>
        private static void SetTargetDate(Context context, int appWidgetId , UserDate userDate)
        {
            var sharedPreferences = context.GetSharedPreferences(GetSharedPreferencesName(appWidgetId), FileCreationMode.Append);
            var edit = sharedPreferences!.Edit();
            edit!
                .PutLong(_sharedPreferencesKeyDate, userDate.SerializeToUint())!
                .PutString(_sharedPreferencesLastUpdateTime, GarvivikApplication.Current.Clock.Now().ClientDateTime.Serialize<string>())!
                .Commit();
        }

        /// <summary>
        /// Each deleted widget's whole preference file is removed; a null context skips the
        /// deletion.
        /// </summary>
        public override void OnDeleted(Context context, int[] appWidgetIds)
        {
            base.OnDeleted(context, appWidgetIds);
            if(appWidgetIds is null)
            {
                return;
            }
            foreach(var appWidgetId in appWidgetIds)
            {
                context?.DeleteSharedPreferences(GetSharedPreferencesName(appWidgetId));
            }
        }

        /// <summary>
        /// Clears the preferences of every placed widget of every type in GarvivikWidgetTypes;
        /// returns early when no widget is enabled.
        /// </summary>
        public static void DeletePreferences(Context context)
        {
            var appWidgetManager = AppWidgetManager.GetInstance(context);
            if(!HasEnabledWidget(appWidgetManager, context))
            {
                return;
            }
            // Each widget type becomes a ComponentName through its Java class, which is what
            // AppWidgetManager needs to list that type's placed ids.
            foreach(var type in GarvivikWidgetTypes)
            {
                var componentName = new ComponentName(
                    context,
                    Class.FromType(type));

                var appWidgetIds = appWidgetManager.GetAppWidgetIds(componentName);
                if(appWidgetIds is not null)
                {
                    foreach(int appWidgetId in appWidgetIds)
                    {
                        context.DeleteSharedPreferences(GetSharedPreferencesName(appWidgetId));
                    }
                }
            }
        }

        /// <summary>
        /// The file name is the shared prefix followed by the decimal id, so widget 42 gets the
        /// prefix with "42" appended.
        /// </summary>
        private static string GetSharedPreferencesName(int appWidgetId)
            => _sharedPreferencesName + appWidgetId.ToString();

        /// <summary>
        /// Implements the per-widget update: choose a target date, build the view model, and render
        /// it into RemoteViews through the abstract hooks below.
        /// </summary>
        public abstract class UpdaterBase:IGarvivikWidgetUpdater
        {
            /// <summary>
            /// Date shown when nothing valid is stored: no timestamp, an expired or unreadable one,
            /// or a missing date.
            /// </summary>
            protected abstract UserDate GetInitialDate();
            protected abstract WidgetCalendarBaseViewModel GetViewModel(Context context, UserDate targetDate);
            /// <summary>
            /// Used at render time to compute the date carried by the forward arrow's intent;
            /// GetPreviousTargetDate does the same for the back arrow.
            /// </summary>
            protected abstract UserDate GetNextTargetDate(UserDate targetDate);
            protected abstract UserDate GetPreviousTargetDate(UserDate targetDate);
            /// <summary>
            /// Fallback width, height and header flag for when the display size cannot be read; the
            /// third value becomes hasHeader.
            /// </summary>
            protected abstract (int previewWidth, int previewHeight, bool previewResize) GetNonSizeModeSettings();
            /// <summary>
            /// Widgets are updated one after another, each awaited; once the token is cancelled,
            /// UpdateMonthWidget returns at once for the rest.
            /// </summary>
            public async Task UpdateAsync(AppWidgetManager widgetManager, Context context, int[] widgetIds, CancellationToken cancellationToken)
            {
                foreach(var widgetId in widgetIds)
                {
                    var widgetOption = widgetManager.GetAppWidgetOptions(widgetId);
                    var date = GetTargetDate(context, widgetId);
                    await UpdateMonthWidget(widgetManager, context, widgetId, cancellationToken, date, widgetOption);
                }
            }

            private UserDate GetTargetDate(Context context, int appWidgetId)
            {
                var sharedPreferences = context.GetSharedPreferences(GetSharedPreferencesName(appWidgetId), FileCreationMode.Append);
                var lastUpdateTime = sharedPreferences!.GetString(_sharedPreferencesLastUpdateTime, "");
                // A missing timestamp means the user never paged this widget, so no stale date can
                // exist.
                if(string.IsNullOrEmpty(lastUpdateTime))
                {
                    return GetInitialDate();
                }

                try
                {
                    var lastUdateClientDateTime = JstClientDateTime.Deserialize(lastUpdateTime);
                    var clientDateTime = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                    // Saved at 10:00, a read at 10:09 keeps the stored date, but a read at 10:10
                    // or later falls through and clears both keys.
                    if(clientDateTime - lastUdateClientDateTime < TimeSpan.FromMinutes(_validMinutes))
                    {
                        var uintDate = (uint)sharedPreferences.GetLong(_sharedPreferencesKeyDate, 0);
                        // A date of 0 is GetLong's default for a missing key, as after a resize to
                        // fewer than two rows, and maps to the initial date.
                        return 0 < uintDate
                            ? UserDate.Deserialize(uintDate)
                            : GetInitialDate();
                    }
                }
                catch(System.Exception ex)
                {
                    Logger.Warn($"WidgetでSharedPreferencesのデシリアライズに失敗しました。id: {appWidgetId} ex: {ex}");
                }
                // Reached only when the entry is expired or unreadable; both keys are removed, so
                // the next read returns the initial date straight from the empty-timestamp check.
                sharedPreferences.Edit()!.Remove(_sharedPreferencesKeyDate)!.Remove(_sharedPreferencesLastUpdateTime)!.Commit();
                return GetInitialDate();
            }

            private async Task UpdateMonthWidget(
                AppWidgetManager widgetManager,
                Context context,
                int widgetId,
                CancellationToken cancellationToken,
                UserDate targetDate,
                Bundle options)
            {
                if(cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // Without a user client id, a placeholder view is shown and nothing is rendered or
                // prepared.
                if(!PreferencesStorage.IsUserClientIdSet(GarvivikApplication.Current.PreferencesStorage))
                {
                    widgetManager.UpdateAppWidget(
                        widgetId,
                        WidgetHelper.GetNoUserView(context, widgetId));
                    return;
                }

                (int widgetWidth, int widgetHeight) = WidgetHelper.GetDisplaySize(context, options, widgetId);
                bool hasHeader;
                // A width or height below 1 means the display size is unknown, so the subclass
                // defaults set both the bitmap size and whether a header is drawn.
                if(widgetWidth < 1 || widgetHeight < 1)
                {
                    // fix : 2022/12/06 widgetの表示サイズが取得出来ない場合はデフォルトサイズを使用しそれを元に表示要素の切り分けを決定する
                    (int defaultWidgetWidth, int defaultWidgetHeight, hasHeader) = GetNonSizeModeSettings();
                    widgetWidth = defaultWidgetWidth;
                    widgetHeight = defaultWidgetHeight;
                }
                else
                {
                    (_, int displayRowCount) = WidgetHelper.GetWidgetSize(widgetWidth, widgetHeight);
                    // The header with arrows and create button is drawn only when more than one
                    // display row fits.
                    hasHeader = 1 < displayRowCount;
                }
                var view = new RemoteViews(
                    context.PackageName,
                    Resource.Layout.layout_widget_calendar_renewal);

                var viewModel = GetViewModel(context, targetDate);
                var sizeProvider = new WidgetCalendarAdornerDecorator.SizeProvider(
                    context,
                    hasHeader,
                    widgetWidth,
                    widgetHeight,
                    viewModel.WeekCount);

                var bandParameters = new WidgetCalendarAdornerDecorator.WidgetAdornerBandParameter(context, sizeProvider);
                // The number of band steps depends on the base day height; a non-positive value is
                // only logged and rendering still goes on.
                var maxBandSteps = bandParameters.GetMaxBandSteps(sizeProvider.BaseDayHeightSize);
                if(maxBandSteps <= 0)
                {
                    Logger.Warn($"カレンダーウィジェットの MaxBandSteps が 0 以下です。 width: {widgetWidth} height: {widgetHeight}");
                }
                // The view model loads its data for that band count; cancellation is checked again
                // afterwards so no bitmaps are built for an abandoned update.
                await viewModel.PrepareAsync(maxBandSteps, cancellationToken);
                if(cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                var renderer = new WidgetCalendarAdornerDecorator(sizeProvider, bandParameters);

                // The header background is drawn in both branches: it fills the left header image
                // when there is a header and the onlyCalendar image when there is not.
                var calendarHeaderBitmap = Bitmap.CreateBitmap(widgetWidth, sizeProvider.HeaderHeight, Bitmap.Config.Argb8888);
                var calendarHeaderCanvas = new Canvas(calendarHeaderBitmap);
                renderer.OnDrawCalenderHeaderBackground(
                    calendarHeaderCanvas,
                    context,
                    viewModel);

#pragma warning disable CS0618
                if(hasHeader)
                {
                    // The adornment bitmap takes the renderer's preferred width for this view
                    // model rather than the full widget width.
                    int calendarHeaderWidth = renderer.GetPreferredWidth(viewModel);
                    var calendarHeaderAdornerBitmap = Bitmap.CreateBitmap(calendarHeaderWidth, sizeProvider.HeaderHeight, Bitmap.Config.Argb8888);
                    var calendarHeaderAdornerCanvas = new Canvas(calendarHeaderAdornerBitmap);
                    renderer.OnDrawCalenderHeader(
                        calendarHeaderAdornerCanvas,
                        viewModel);

                    view.SetImageViewBitmap(
                        Resource.Id.image_widget_calendar_header_left,
                        calendarHeaderBitmap);
                    view.SetImageViewBitmap(
                        Resource.Id.image_widget_calendar_header_right,
                        calendarHeaderAdornerBitmap);
                    // An alpha of 230 out of 255 leaves the header images about 90 percent opaque;
                    // the calendar body uses the same value.
                    view.SetInt(
                        Resource.Id.image_widget_calendar_header_left,
                        nameof(ImageView.SetImageAlpha),
                        230);
                    view.SetInt(
                        Resource.Id.image_widget_calendar_header_right,
                        nameof(ImageView.SetImageAlpha),
                        230);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header_left,
                        ViewStates.Visible);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header_right,
                        ViewStates.Visible);
                    // The full header is shown and the header-less image hidden; the else branch
                    // reverses each of these.
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header,
                        ViewStates.Visible);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header_onlyCalendar,
                        ViewStates.Gone);

                    // Icons are tinted with the view model's font color and rasterized to a
                    // HeaderButtonSize square, because RemoteViews here receives bitmaps.
                    Drawable? backIconDrawable = context.GetDrawable(Resource.Drawable.ic_arrow_back_black_24dp);
                    backIconDrawable.SetTintList(ColorStateList.ValueOf(viewModel.FontColor));
                    Bitmap iconPrevAdorn = backIconDrawable!.ToBitmap(new Size(
                            sizeProvider.HeaderButtonSize,
                            sizeProvider.HeaderButtonSize));
                    view.SetImageViewBitmap(
                        Resource.Id.widget_calendar_calendar_header_button_back,
                        iconPrevAdorn);
                    // The previous date is computed now and sent in the intent, so a tap pages
                    // from the date actually on screen rather than from whatever is stored later.
                    view.SetOnClickPendingIntent(
                        Resource.Id.widget_calendar_calendar_header_button_back,
                        GetNextPendingIntent(
                            context,
                            widgetId,
                            GetPreviousTargetDate(targetDate),
                            ActionPreviousClick));

                    Drawable? nextIconDrawable = context.GetDrawable(Resource.Drawable.ic_arrow_forward_black_24dp);

                    nextIconDrawable.SetTintList(ColorStateList.ValueOf(viewModel.FontColor));
                    Bitmap iconNextAdorn = nextIconDrawable!.ToBitmap(new Size(
                            sizeProvider.HeaderButtonSize,
                            sizeProvider.HeaderButtonSize));

                    view.SetImageViewBitmap(
                        Resource.Id.widget_calendar_calendar_header_button_forward,
                        iconNextAdorn);

                    view.SetOnClickPendingIntent(
                        Resource.Id.widget_calendar_calendar_header_button_forward,
                        GetNextPendingIntent(
                            context,
                            widgetId,
                            GetNextTargetDate(targetDate),
                            ActionNextClick));

                    Drawable? createButtonDrawable = context.GetDrawable(Resource.Drawable.ic_add_black_24dp);

                    createButtonDrawable.SetTintList(ColorStateList.ValueOf(viewModel.FontColor));
                    Bitmap createButtonBitmap = createButtonDrawable!.ToBitmap(new Size(
                            sizeProvider.HeaderButtonSize,
                            sizeProvider.HeaderButtonSize));

                    view.SetImageViewBitmap(
                        Resource.Id.widget_calendar_calendar_header_button_widget_calendar_create,
                        createButtonBitmap);

                    // The create button opens the creation form for a schedule item for this
                    // widget.
                    view.SetOnClickPendingIntent(
                        Resource.Id.widget_calendar_calendar_header_button_widget_calendar_create,
                        WidgetHelper.GetPendingIntentCreateForm(context, widgetId, CalendarItemCreationViewModel.CreationType.Schedule));
                }
                else
                {
                    // Without a header, only the background bitmap is shown, in the onlyCalendar
                    // image, and the other header images are hidden.
                    view.SetImageViewBitmap(
                        Resource.Id.image_widget_calendar_header_onlyCalendar,
                        calendarHeaderBitmap);
                    view.SetInt(
                        Resource.Id.image_widget_calendar_header_onlyCalendar,
                        nameof(ImageView.SetImageAlpha),
                        230);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header_left,
                        ViewStates.Gone);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header_right,
                        ViewStates.Gone);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header,
                        ViewStates.Gone);
                    view.SetViewVisibility(
                        Resource.Id.image_widget_calendar_header_onlyCalendar,
                        ViewStates.Visible);
                }

                // The calendar body takes the height left under the header; for example, a
                // 400-pixel widget with a 60-pixel header gives a 340-pixel body.
                var calendarBitmap = Bitmap.CreateBitmap(widgetWidth, widgetHeight-sizeProvider.HeaderHeight, Bitmap.Config.Argb8888);
                var calenderCanvas = new Canvas(calendarBitmap);
                await renderer.OnDrawCalender(
                    calenderCanvas,
                    context,
                    viewModel);

                view.SetImageViewBitmap(
                    Resource.Id.image_widget_calendar_calender,
                    calendarBitmap);
                view.SetInt(
                    Resource.Id.image_widget_calendar_calender,
                    nameof(ImageView.SetImageAlpha),
                    230);
                // Tapping the calendar body opens the main screen through WidgetHelper's pending
                // intent.
                view.SetOnClickPendingIntent(
                    Resource.Id.image_widget_calendar_calender,
                    WidgetHelper.GetCallMainPendingIntent(context, widgetId));
#pragma warning restore CS0618

                // All bitmaps, visibilities and click intents are built in view and reach the
                // widget in this one call.
                widgetManager.UpdateAppWidget(widgetId, view);
            }

            /// <summary>
            /// Builds an explicit broadcast to the WidgetMonthlyCalendar receiver, carrying the
            /// widget id and the serialized date that OnReceive reads back.
            /// </summary>
            private PendingIntent? GetNextPendingIntent(Context context, int id, UserDate targetDate, string action)
            {
                var type = typeof(WidgetMonthlyCalendar);
                var intentPrev = new Intent(
                    action,
                    null,
                    context,
                    type);
                intentPrev.PutExtra(AppWidgetManager.ExtraAppwidgetId, id);
                intentPrev.PutExtra(_bundleTargetDay, (long)targetDate.SerializeToUint());
                // The request code mixes the widget id with the action's hash, so back and forward
                // intents for one widget get different codes; CancelCurrent replaces an older
                // intent with the same code, so its extras hold the newest date.
                return PendingIntent.GetBroadcast(
                    context,
                    id * type.GetHashCode() + action.GetHashCode(),
                    intentPrev,
                    PendingIntentFlags.CancelCurrent);
            }
        }
    }
}
