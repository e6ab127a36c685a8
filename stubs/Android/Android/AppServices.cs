// Stands in for the Android host: notifications, alarms, pending intents, dialogs and other
// system services of Mono.Android's Android.App. Notifications and alarms are recorded, not shown
// or fired; the host runner may fire due alarms.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>Registers the system services the host answers to Context.GetSystemService.</summary>
    public static class HostServiceRegistry
    {
        static bool done;
        public static void EnsureRegistered()
        {
            lock (HostServices.Factories)
            {
                if (done) return;
                done = true;
                HostServices.Factories[Context.NotificationService] = c => new NotificationManager();
                HostServices.Factories[Context.AlarmService] = c => new AlarmManager();
                HostServices.Factories[Context.WindowService] = c => new HostWindowManager();
                HostServices.Factories[Context.InputMethodService] = c => new Android.Views.InputMethods.InputMethodManager();
                HostServices.Factories[Context.ClipboardService] = c => new Android.Content.ClipboardManager();
                HostServices.Factories[Context.ActivityService] = c => new ActivityManager();
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000, Mutable = 0x02000000 }

    public enum PendingIntentKind { Activity, Broadcast, Service, ForegroundService }

    /// <summary>A recorded intent to deliver later; equal requests answer the same pending intent.</summary>
    public sealed class PendingIntent : Java.Lang.Object, IParcelable
    {
        static readonly List<PendingIntent> all = new();
        PendingIntent(Context context, PendingIntentKind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        { Context = context; Kind = kind; RequestCode = requestCode; Intent = intent; Flags = flags; }

        public Context Context { get; }
        public PendingIntentKind Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; private set; }
        public PendingIntentFlags Flags { get; }
        public bool Canceled { get; private set; }

        static PendingIntent Get(Context context, PendingIntentKind kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (all)
            {
                var existing = all.Find(p => p.Kind == kind && p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.CancelCurrent) != 0) { existing.Cancel(); existing = null; }
                    else if ((flags & PendingIntentFlags.UpdateCurrent) != 0) { existing.Intent = new Intent(intent); return existing; }
                    else return existing;
                }
                if ((flags & PendingIntentFlags.NoCreate) != 0) return null;
                var p = new PendingIntent(context, kind, requestCode, new Intent(intent), flags);
                all.Add(p);
                return p;
            }
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, PendingIntentKind.Activity, requestCode, intent, flags);
        /// <summary>
        /// The options bundle is ignored in this stub.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags, Bundle options) => GetActivity(context, requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get(context, PendingIntentKind.Broadcast, requestCode, intent, flags);

        public void Cancel() { Canceled = true; lock (all) all.Remove(this); }

        /// <summary>Hands the intent to the host as its kind says.</summary>
        public void Send()
        {
            if (Canceled) throw new CanceledException();
            switch (Kind)
            {
                case PendingIntentKind.Activity: Context.StartActivity(Intent); break;
                case PendingIntentKind.Broadcast: Context.SendBroadcast(Intent); break;
                default: Context.StartService(Intent); break;
            }
            if ((Flags & PendingIntentFlags.OneShot) != 0) Cancel();
        }

        public class CanceledException : Android.Util.AndroidException { }
    }

    public enum AlarmType { RtcWakeup = 0, Rtc = 1, ElapsedRealtimeWakeup = 2, ElapsedRealtime = 3 }

    /// <summary>Keeps the alarms set; the host runner fires those that are due.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        public static readonly List<Alarm> Alarms = new();

        public sealed class Alarm
        {
            public AlarmType Type; public long TriggerAtMillis; public long IntervalMillis; public PendingIntent Operation; public bool Exact; public bool AllowWhileIdle;
        }

        void Put(Alarm a) { lock (Alarms) { Alarms.RemoveAll(x => x.Operation == a.Operation); Alarms.Add(a); } }
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Put(new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, Operation = operation });
        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Put(new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, Operation = operation, Exact = true, AllowWhileIdle = true });
        public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Put(new Alarm { Type = type, TriggerAtMillis = triggerAtMillis, IntervalMillis = intervalMillis, Operation = operation });
        public void Cancel(PendingIntent operation) { lock (Alarms) Alarms.RemoveAll(x => x.Operation == operation || (x.Operation != null && operation != null && x.Operation.Intent.FilterEquals(operation.Intent))); }

        public sealed class AlarmClockInfo : Java.Lang.Object
        {
            public AlarmClockInfo(long triggerTime, PendingIntent showIntent) { TriggerTime = triggerTime; ShowIntent = showIntent; }
            public long TriggerTime { get; }
            public PendingIntent ShowIntent { get; }
        }
    }

    public enum NotificationImportance { Unspecified = -1000, None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }
    public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }
    [Flags] public enum NotificationFlags { ShowLights = 1, OngoingEvent = 2, Insistent = 4, OnlyAlertOnce = 8, AutoCancel = 16, NoClear = 32, ForegroundService = 64, GroupSummary = 512 }
    [Flags] public enum NotificationDefaults { All = -1, Sound = 1, Vibrate = 2, Lights = 4 }

    /// <summary>A built notification: what it would show.</summary>
    public class Notification : Java.Lang.Object, IParcelable
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string SubText { get; set; }
        public string Ticker { get; set; }
        public string Group { get; set; }
        public string Category { get; set; }
        public int SmallIconResource { get; set; }
        public Graphics.Bitmap LargeIcon { get; set; }
        public PendingIntent ContentIntent { get; set; }
        public PendingIntent DeleteIntent { get; set; }
        public NotificationFlags Flags { get; set; }
        public NotificationPriority Priority { get; set; }
        public NotificationVisibility Visibility { get; set; }
        public NotificationDefaults Defaults { get; set; }
        public Graphics.Color Color { get; set; }
        public long When { get; set; }
        public int Number { get; set; }
        public Bundle Extras { get; } = new Bundle();
        public Widget.RemoteViews ContentView { get; set; }
        public List<Action> Actions { get; } = new();
        public List<string> Lines { get; } = new();
        public string BigText { get; set; }

        public class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent) { Icon = icon; Title = title; ActionIntent = intent; }
            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance) : this(id, name?.ToString(), importance) { }
        public string Id { get; }
        public string Name { get; set; }
        public NotificationImportance Importance { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public bool ShowBadge { get; private set; } = true;
        public bool ShouldVibrate { get; private set; }
        public bool ShouldShowLights { get; private set; }
        public Android.Net.Uri Sound { get; private set; }
        public void SetShowBadge(bool showBadge) => ShowBadge = showBadge;
        /// <summary>
        /// The audio attributes argument is ignored in this stub.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
    }

    public class NotificationChannelGroup : Java.Lang.Object
    {
        public NotificationChannelGroup(string id, string name) { Id = id; Name = name; }
        public NotificationChannelGroup(string id, Java.Lang.ICharSequence name) : this(id, name?.ToString()) { }
        public string Id { get; }
        public string Name { get; }
    }

    /// <summary>Keeps the posted notifications and the channels.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);
        public static readonly Dictionary<(string Tag, int Id), Notification> Posted = new();
        public static readonly Dictionary<string, NotificationChannel> Channels = new();
        public static readonly Dictionary<string, NotificationChannelGroup> ChannelGroups = new();

        public void Notify(int id, Notification notification) => Notify(null, id, notification);
        /// <summary>
        /// Recorded whether or not the channel exists; on Android 8 and later a notification naming
        /// a channel that was never created is not posted.
        /// </summary>
        public void Notify(string tag, int id, Notification notification) { lock (Posted) Posted[(tag, id)] = notification; }
        public void Cancel(int id) => Cancel(null, id);
        public void Cancel(string tag, int id) { lock (Posted) Posted.Remove((tag, id)); }
        public void CancelAll() { lock (Posted) Posted.Clear(); }
        /// <summary>
        /// Replaces the whole channel here, while Android, for an id that already exists, updates
        /// only the name, description and group and can only lower the importance.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (Channels) Channels[channel.Id] = channel; }
        public void DeleteNotificationChannel(string channelId) { lock (Channels) Channels.Remove(channelId); }
        public NotificationChannel GetNotificationChannel(string channelId) { lock (Channels) return Channels.TryGetValue(channelId, out var c) ? c : null; }
        public IList<NotificationChannel> NotificationChannels { get { lock (Channels) return new List<NotificationChannel>(Channels.Values); } }
        /// <summary>
        /// Always true in this stub; Android returns false when the user has blocked the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
        /// <summary>
        /// A fixed Default here; Android reports the importance the user has set for the app's
        /// notifications.
        /// </summary>
        public NotificationImportance Importance => NotificationImportance.Default;
        public Android.Service.Notification.StatusBarNotification[] GetActiveNotifications()
        {
            lock (Posted)
            {
                var r = new List<Android.Service.Notification.StatusBarNotification>();
                foreach (var kv in Posted) r.Add(new Android.Service.Notification.StatusBarNotification(kv.Key.Id, kv.Key.Tag, kv.Value));
                return r.ToArray();
            }
        }
    }

    public class ActivityManager : Java.Lang.Object
    {
        /// <summary>
        /// One fixed entry here, always Foreground and with no process name; Android lists the
        /// app's processes with their names and current importance.
        /// </summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses => new List<RunningAppProcessInfo> { new RunningAppProcessInfo { Pid = Process.MyPid(), Importance = Importance.Foreground } };

        public IList<AppTask> AppTasks => HostActivities.Running.Count == 0 ? new List<AppTask>() : new List<AppTask> { new AppTask() };
        public static ActivityManager FromContext(Context context) => (ActivityManager)context.GetSystemService(Context.ActivityService);

        /// <summary>The app's one task on the host.</summary>
        public class AppTask : Java.Lang.Object
        {
            public void FinishAndRemoveTask() { foreach (var a in HostActivities.Running.ToArray()) a.Finish(); }

            /// <summary>The task's bottom and top activities, from the activities the host runs.</summary>
            public RecentTaskInfo TaskInfo
            {
                get
                {
                    var running = HostActivities.Running.FindAll(a => !a.IsFinishing && !a.IsDestroyed);
                    return new RecentTaskInfo
                    {
                        BaseActivity = running.Count == 0 ? null : running[0].ComponentName,
                        TopActivity = running.Count == 0 ? null : running[running.Count - 1].ComponentName,
                        NumActivities = running.Count,
                    };
                }
            }

            public void StartActivity(Context context, Intent intent, Android.OS.Bundle options) => context.StartActivity(intent, options);
        }

        public class RecentTaskInfo : Java.Lang.Object
        {
            public ComponentName BaseActivity { get; set; }
            public ComponentName TopActivity { get; set; }
            public int NumActivities { get; set; }
        }

        public class RunningAppProcessInfo : Java.Lang.Object { public int Pid; public string ProcessName; public Importance Importance; }
        public enum Importance { Foreground = 100, Visible = 200, Service = 300, Cached = 400, Gone = 1000 }
    }

    /// <summary>A dialog: its window, content and listeners; Show/Dismiss change its state.</summary>
    [Register("android/app/Dialog", DoNotGenerateAcw = true)]
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        IDialogInterfaceOnCancelListener cancelListener;
        IDialogInterfaceOnDismissListener dismissListener;
        IDialogInterfaceOnShowListener showListener;
        IDialogInterfaceOnKeyListener keyListener;

        public Dialog(Context context) : this(context, 0) { }
        /// <summary>
        /// The theme resource id is ignored in this stub.
        /// </summary>
        public Dialog(Context context, int themeResId) { Context = context; Window = new Window(context); }
        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The dialogs showing now, oldest first (read by the host runner).</summary>
        public static readonly List<Dialog> Showing = new();
        public Context Context { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public View CurrentFocus => Window.CurrentFocus;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;
        public event EventHandler ShowEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public View FindViewById(int id) => Window.FindViewById<View>(id);
        public virtual void SetTitle(int titleId) => Title = Context.GetString(titleId);
        public virtual void SetTitle(string title) => Title = title;
        public string Title { get; private set; }
        public void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener l) => cancelListener = l;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener l) => dismissListener = l;
        public void SetOnKeyListener(IDialogInterfaceOnKeyListener l) => keyListener = l;
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev);
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        bool created;

        public virtual void Show()
        {
            if (IsShowing) { Window.DecorView.Visibility = ViewStates.Visible; return; } // shown again after Hide, as Android's
            if (!created) { created = true; OnCreate(null); }
            IsShowing = true;
            lock (Showing) Showing.Add(this);
            OnStart();
            Window.DecorView.DispatchAttachedToWindow(true);
            showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Showing) Showing.Remove(this);
            Window.DecorView.DispatchAttachedToWindow(false);
            OnStop();
            dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public void Hide() => Window.DecorView.Visibility = ViewStates.Gone;

        /// <summary>A key the host runner delivers to the dialog.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            // The key never reaches the dialog's views in this stub; Android hands it to the
            // window's view hierarchy after the key listener and before the dialog's own key
            // handling.
            if (keyListener != null && keyListener.OnKey(this, e.KeyCode, e)) return true;
            if (KeyPress != null) { var a = new DialogKeyEventArgs(true, e.KeyCode, e); KeyPress(this, a); if (a.Handled) return true; }
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up) { OnBackPressed(); return true; }
            return false;
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
        public string Text { get => PrimaryClip?.GetItemAt(0).Text; set => PrimaryClip = ClipData.NewPlainText("", value); }
    }
}

namespace Android.Content
{
    public class ClipboardManager : Android.App.ClipboardManager { }
}

namespace Android.Service.Notification
{
    public class StatusBarNotification : Java.Lang.Object
    {
        public StatusBarNotification(int id, string tag, Android.App.Notification notification) { Id = id; Tag = tag; Notification = notification; }
        public int Id { get; }
        public string Tag { get; }
        public Android.App.Notification Notification { get; }
    }
}

namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException() { }
        public AndroidException(string message) : base(message) { }
    }

    /// <summary>Log lines go to the standard error stream of the host.</summary>
    public static class Log
    {
        /// <summary>
        /// Always returns 0 here, while Android's Log methods return the number of bytes written.
        /// </summary>
        static int Write(string level, string tag, string msg) { Console.Error.WriteLine($"{level}/{tag}: {msg}"); return 0; }
        public static int Verbose(string tag, string msg) => Write("V", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, string.Format(format, args));
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, string.Format(format, args));
        public static int Warn(string tag, string format, params object[] args) => Write("W", tag, string.Format(format, args));
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, string.Format(format, args));
    }

}

namespace Android.Media
{
    public class AudioAttributes : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public AudioAttributes Build() => new AudioAttributes();
        }
    }

}
