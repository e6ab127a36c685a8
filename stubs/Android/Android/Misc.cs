// Stands in for the Android host: framework resources (Android.Resource), providers (calendar,
// settings), app widgets, backup agent, ICU calendar and small utilities of Mono.Android.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android
{
    /// <summary>The framework's own resource ids (android.R), with the platform's public values.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Button1 = 16908313, Checkbox = 16908289, Content = 16908290, Home = 16908332, Icon = 16908294, Icon1 = 16908295,
                Icon2 = 16908296, SelectedIcon = 16908302, Text1 = 16908308, Text2 = 16908309, Title = 16908310;
        }

        public static class Attribute
        {
            public const int StateActivated = 16843518, StateChecked = 16842912, StateEnabled = 16842910, StateFocused = 16842908, StateSelected = 16842913,
                StatePressed = 16842919, ListDivider = 16843284, SelectableItemBackgroundBorderless = 16843868, SelectableItemBackground = 16843534;
        }

        public static class Animation { public const int FadeIn = 17432576, FadeOut = 17432577; }
        public static class Color { public const int Transparent = 17170445, White = 17170443, Black = 17170444, DarkerGray = 17170432; }
        public static class Drawable { public const int IcDialogInfo = 17301659; }
        /// <summary>
        /// The platform's android.R.style holds many framework styles, but this class defines none.
        /// </summary>
        public static class Style { }
    }
}

namespace Android.Provider
{
    /// <summary>The media provider's names. The host registers a media provider (ContentResolver.Providers).</summary>
    public static class MediaStore
    {
        public const string Authority = "media";
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public interface IMediaColumns : Android.Runtime.IJavaObject
        {
            const string Id = "_id", Data = "_data", DisplayName = "_display_name", MimeType = "mime_type", Size = "_size",
                RelativePath = "relative_path", IsPending = "is_pending", DateAdded = "date_added", Title = "title";
        }

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/external/images/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/internal/images/media");
            }
        }
    }

    public static class CalendarContract
    {
        public const string Authority = "com.android.calendar";
        public const string ExtraEventBeginTime = "beginTime";
        public const string ExtraEventEndTime = "endTime";
        public const string ExtraEventAllDay = "allDay";
        public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority);

        public static class Calendars
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/calendars");
            public static class InterfaceConsts
            {
                public const string Id = "_id", AccountName = "account_name", AccountType = "account_type", CalendarDisplayName = "calendar_displayName",
                    CalendarColor = "calendar_color", CalendarAccessLevel = "calendar_access_level", OwnerAccount = "ownerAccount", Visible = "visible",
                    IsPrimary = "isPrimary", CalendarTimeZone = "calendar_timezone", SyncEvents = "sync_events", Name = "name";
            }
        }

        public static class CalendarColumns { public static Android.Net.Uri ContentUri => Calendars.ContentUri; }

        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/events");
            public static Android.Net.Uri ContentExceptionUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/exception");
            public static class InterfaceConsts
            {
                public const string Id = "_id", CalendarId = "calendar_id", Title = "title", Description = "description", EventLocation = "eventLocation",
                    Dtstart = "dtstart", Dtend = "dtend", Duration = "duration", AllDay = "allDay", Rrule = "rrule", Rdate = "rdate",
                    EventTimezone = "eventTimezone", EventEndTimezone = "eventEndTimezone", EventStatus = "eventStatus", EventColor = "eventColor",
                    DisplayColor = "displayColor", OriginalId = "original_id", OriginalInstanceTime = "originalInstanceTime", OriginalAllDay = "originalAllDay",
                    AccountName = "account_name", AccountType = "account_type", OwnerAccount = "ownerAccount", CalendarDisplayName = "calendar_displayName",
                    Deleted = "deleted", HasAlarm = "hasAlarm";
            }
        }

        public static class EventsColumns { public static Android.Net.Uri ContentUri => Events.ContentUri; }

        public static class Instances
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/instances/when");
            public static Android.Net.Uri ContentSearchUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/instances/search");
            public static class InterfaceConsts { public const string EventId = "event_id", Begin = "begin", End = "end", StartDay = "startDay", EndDay = "endDay"; }
        }

        public static class InstancesColumns { public static Android.Net.Uri ContentUri => Instances.ContentUri; }

        public static class Reminders
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://" + Authority + "/reminders");
            public static class InterfaceConsts { public const string EventId = "event_id", Minutes = "minutes", Method = "method"; }
        }
    }

    public enum EventsStatus { Tentative = 0, Confirmed = 1, Canceled = 2 }
    public enum RemindersMethod { Default = 0, Alert = 1, Email = 2, Sms = 3, Alarm = 4 }
    public enum CalendarAccess { AccessNone = 0, AccessFreebusy = 100, AccessRead = 200, AccessRespond = 300, AccessOverride = 400, AccessContributor = 500, AccessEditor = 600, AccessOwner = 700, AccessRoot = 800 }

    /// <summary>System settings of the host: none are set, so lookups answer null.</summary>
    public static class Settings
    {
        /// <summary>
        /// Keys are the table name and the setting name, as "global/auto_time", and reads take a
        /// lock on this dictionary. The platform reads the device's settings provider instead, so
        /// here a lookup finds only what was put into this dictionary.
        /// </summary>
        public static readonly Dictionary<string, string> Values = new();

        public static class System
        {
            public static string GetString(ContentResolver resolver, string name) { lock (Values) return Values.TryGetValue("system/" + name, out var v) ? v : null; }
        }

        public static class Global
        {
            public const string AutoTime = "auto_time", AutoTimeZone = "auto_time_zone";
            public static string GetString(ContentResolver resolver, string name) { lock (Values) return Values.TryGetValue("global/" + name, out var v) ? v : null; }
            public static int GetInt(ContentResolver resolver, string name, int def) => int.TryParse(GetString(resolver, name), out var v) ? v : def;
        }

        public static class Secure
        {
            public static string GetString(ContentResolver resolver, string name) { lock (Values) return Values.TryGetValue("secure/" + name, out var v) ? v : null; }
        }
    }
}

namespace Android.Appwidget
{
    public class AppWidgetProviderInfo : Java.Lang.Object
    {
        public ComponentName Provider;
        public int MinWidth, MinHeight, InitialLayout, UpdatePeriodMillis;
    }

    /// <summary>Keeps the widgets placed for each provider and the remote views last given to each.</summary>
    public sealed class AppWidgetManager : Java.Lang.Object
    {
        public const string ActionAppwidgetUpdate = "android.appwidget.action.APPWIDGET_UPDATE";
        public const string ActionAppwidgetDeleted = "android.appwidget.action.APPWIDGET_DELETED";
        public const string ActionAppwidgetEnabled = "android.appwidget.action.APPWIDGET_ENABLED";
        public const string ActionAppwidgetDisabled = "android.appwidget.action.APPWIDGET_DISABLED";
        public const string ActionAppwidgetOptionsChanged = "android.appwidget.action.APPWIDGET_UPDATE_OPTIONS";
        public const string ExtraAppwidgetId = "appWidgetId";
        public const string ExtraAppwidgetIds = "appWidgetIds";
        public const string ExtraAppwidgetOptions = "appWidgetOptions";
        public const string OptionAppwidgetMinWidth = "appWidgetMinWidth", OptionAppwidgetMinHeight = "appWidgetMinHeight", OptionAppwidgetMaxWidth = "appWidgetMaxWidth", OptionAppwidgetMaxHeight = "appWidgetMaxHeight";
        public const int InvalidAppwidgetId = 0;

        static readonly AppWidgetManager instance = new();
        public static AppWidgetManager GetInstance(Context context) => instance;

        public readonly Dictionary<int, ComponentName> Widgets = new();
        public readonly Dictionary<int, Android.Widget.RemoteViews> Views = new();
        public readonly Dictionary<int, Bundle> Options = new();
        public readonly List<(int WidgetId, int ViewId)> DataChanged = new();

        public int[] GetAppWidgetIds(ComponentName provider)
        {
            lock (Widgets) { var r = new List<int>(); foreach (var kv in Widgets) if (kv.Value.Equals(provider)) r.Add(kv.Key); return r.ToArray(); }
        }

        public void UpdateAppWidget(int appWidgetId, Android.Widget.RemoteViews views) { lock (Widgets) Views[appWidgetId] = views; }
        public void UpdateAppWidget(int[] appWidgetIds, Android.Widget.RemoteViews views) { foreach (var id in appWidgetIds) UpdateAppWidget(id, views); }
        public void UpdateAppWidget(ComponentName provider, Android.Widget.RemoteViews views) => UpdateAppWidget(GetAppWidgetIds(provider), views);
        public void NotifyAppWidgetViewDataChanged(int appWidgetId, int viewId) { lock (Widgets) DataChanged.Add((appWidgetId, viewId)); }
        public void NotifyAppWidgetViewDataChanged(int[] appWidgetIds, int viewId) { foreach (var id in appWidgetIds) NotifyAppWidgetViewDataChanged(id, viewId); }
        public Bundle GetAppWidgetOptions(int appWidgetId) { lock (Widgets) return Options.TryGetValue(appWidgetId, out var b) ? b : new Bundle(); }
        /// <summary>
        /// Only Provider is set here, whereas the platform's info also carries the sizes, layout
        /// and update period declared for the provider.
        /// </summary>
        public AppWidgetProviderInfo GetAppWidgetInfo(int appWidgetId) { lock (Widgets) return Widgets.TryGetValue(appWidgetId, out var p) ? new AppWidgetProviderInfo { Provider = p } : null; }
    }

    public class AppWidgetProvider : BroadcastReceiver
    {
        /// <summary>Widget broadcasts go to the matching callback.</summary>
        public override void OnReceive(Context context, Intent intent)
        {
            var m = AppWidgetManager.GetInstance(context);
            // The platform's provider also handles android.appwidget.action.APPWIDGET_RESTORED by
            // calling OnRestored, but that action is ignored here.
            switch (intent.Action)
            {
                case AppWidgetManager.ActionAppwidgetUpdate:
                    var ids = intent.GetIntArrayExtra(AppWidgetManager.ExtraAppwidgetIds);
                    if (ids != null && ids.Length > 0) OnUpdate(context, m, ids);
                    break;
                case AppWidgetManager.ActionAppwidgetDeleted:
                    var id = intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, AppWidgetManager.InvalidAppwidgetId);
                    if (id != AppWidgetManager.InvalidAppwidgetId) OnDeleted(context, new[] { id });
                    break;
                case AppWidgetManager.ActionAppwidgetOptionsChanged:
                    var oid = intent.GetIntExtra(AppWidgetManager.ExtraAppwidgetId, AppWidgetManager.InvalidAppwidgetId);
                    // The platform calls this only when the extras hold both the widget id and the
                    // options, but here it runs even without them, passing InvalidAppwidgetId (0)
                    // and an empty bundle.
                    OnAppWidgetOptionsChanged(context, m, oid, intent.GetBundleExtra(AppWidgetManager.ExtraAppwidgetOptions) ?? new Bundle());
                    break;
                case AppWidgetManager.ActionAppwidgetEnabled: OnEnabled(context); break;
                case AppWidgetManager.ActionAppwidgetDisabled: OnDisabled(context); break;
            }
        }

        public virtual void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds) { }
        public virtual void OnDeleted(Context context, int[] appWidgetIds) { }
        public virtual void OnEnabled(Context context) { }
        public virtual void OnDisabled(Context context) { }
        public virtual void OnAppWidgetOptionsChanged(Context context, AppWidgetManager appWidgetManager, int appWidgetId, Bundle newOptions) { }
    }
}

namespace Android.App.Backup
{
    public abstract class BackupAgent : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual void OnRestoreFinished() { }
    }

    public class BackupAgentHelper : BackupAgent
    {
        /// <summary>
        /// The platform class registers helpers through AddHelper, but nothing fills this
        /// dictionary, so no helper takes part in any backup.
        /// </summary>
        readonly Dictionary<string, Java.Lang.Object> helpers = new();
    }

    public class SharedPreferencesBackupHelper : Java.Lang.Object
    {
        public SharedPreferencesBackupHelper(Context context, params string[] prefGroups) { PrefGroups = prefGroups; }
        public string[] PrefGroups { get; }
    }

    public class FileBackupHelper : Java.Lang.Object
    {
        public FileBackupHelper(Context context, params string[] files) { Files = files; }
        public string[] Files { get; }
    }
}

namespace Android.Icu.Util
{
    /// <summary>A calendar in the host's local time zone with Java's field numbering (months from 0).</summary>
    public class Calendar : Java.Lang.Object
    {
        DateTime local = DateTime.Now;
        public static Calendar GetInstance(Java.Util.Locale locale) => new Calendar();
        public static Calendar Instance => new Calendar();
        /// <summary>
        /// Java's set(year, month, date) keeps the time of day already set, but this one resets it
        /// to midnight. Overflow rolls on as in Java's lenient calendar: in 2023, month 1 and date
        /// 30 give Feb 1 plus 29 days, which is March 2.
        /// </summary>
        public void Set(int year, int month, int date) => local = new DateTime(year, 1, 1).AddMonths(month).AddDays(date - 1);
        /// <summary>
        /// Java keeps the seconds and milliseconds already set, but here both become 0.
        /// </summary>
        public void Set(int year, int month, int date, int hourOfDay, int minute) => Set(year, month, date, hourOfDay, minute, 0);
        /// <summary>
        /// Milliseconds always become 0 here, whereas Java's calendar keeps them.
        /// </summary>
        public void Set(int year, int month, int date, int hourOfDay, int minute, int second) => local = new DateTime(year, 1, 1).AddMonths(month).AddDays(date - 1).AddHours(hourOfDay).AddMinutes(minute).AddSeconds(second);
        public long TimeInMillis
        {
            get => new DateTimeOffset(local, TimeZoneInfo.Local.GetUtcOffset(local)).ToUnixTimeMilliseconds();
            set => local = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime;
        }
    }
}

namespace Android.Util
{
    public sealed class Size : Java.Lang.Object
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
        public override bool Equals(object obj) => obj is Size s && s.Width == Width && s.Height == Height;
        public override int GetHashCode() => Width * 31 + Height;
        public override string ToString() => Width + "x" + Height;
    }

    /// <summary>Integer keys to objects, in key order.</summary>
    public class SparseArray : Java.Lang.Object, IParcelable
    {
        readonly SortedList<int, Java.Lang.Object> items = new();
        public SparseArray() { }
        public SparseArray(int initialCapacity) { }
        public int Size() => items.Count;
        public Java.Lang.Object Get(int key) => items.TryGetValue(key, out var v) ? v : null;
        public Java.Lang.Object Get(int key, Java.Lang.Object valueIfKeyNotFound) => items.TryGetValue(key, out var v) ? v : valueIfKeyNotFound;
        public void Put(int key, Java.Lang.Object value) => items[key] = value;
        public void Append(int key, Java.Lang.Object value) => items[key] = value;
        public void Remove(int key) => items.Remove(key);
        public void Delete(int key) => items.Remove(key);
        public void Clear() => items.Clear();
        public int KeyAt(int index) => items.Keys[index];
        public int IndexOfKey(int key) => items.IndexOfKey(key);
    }
}

namespace Android.Text
{
    public interface INoCopySpan : IJavaObject { }
    public class NoCopySpanConcrete : Java.Lang.Object, INoCopySpan { }
}

namespace Java.Lang
{
    /// <summary>A runnable over a delegate.</summary>
    public class Runnable : Object, IRunnable
    {
        readonly System.Action action;
        public Runnable(System.Action action) { this.action = action; }
        protected Runnable() { }
        public virtual void Run() => action?.Invoke();
    }

    public class Thread : Object
    {
        /// <summary>
        /// Java returns the same object for the same thread, but here each call makes a new one, so
        /// comparing results by reference fails.
        /// </summary>
        public static Thread CurrentThread() => new Thread();
        /// <summary>
        /// This is the .NET thread's name, which is null when none was set, whereas a Java thread
        /// always has a name.
        /// </summary>
        public string Name => System.Threading.Thread.CurrentThread.Name;
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }
}

namespace Xamarin.Google.Android.Play.Core.Tasks
{
    /// <summary>A Play Core task, already complete (no Play store on the host).</summary>
    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result, Java.Lang.Exception exception) { result_ = result; Exception = exception; }
        readonly Java.Lang.Object result_;
        /// <summary>
        /// A platform task can still be pending, but here every task is complete from the moment it
        /// is constructed.
        /// </summary>
        public bool IsComplete => true;
        public bool IsSuccessful => Exception == null;
        public Java.Lang.Exception Exception { get; }
        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => IsSuccessful ? result_ : throw Exception;
        public Task AddOnCompleteListener(IOnCompleteListener listener) { new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this)); return this; }
    }

    public interface IOnCompleteListener : IJavaObject { void OnComplete(Task task); }
}
