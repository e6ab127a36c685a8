// Stands in for Firebase (Firebase.*) and the Google Play services task API (Android.Gms.Tasks,
// Android.Gms.Extensions). Analytics events, traces and crash reports are kept in memory and
// logged; nothing is sent. Messaging has no server: no token; a message comes as the
// MESSAGING_EVENT intent Play services would send the app's messaging service.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    /// <summary>A Play services task: already complete with a result or an exception.</summary>
    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result, Java.Lang.Exception exception) { Result = result; Exception = exception; }
        public Java.Lang.Object Result { get; }
        public Java.Lang.Exception Exception { get; }
        /// <summary>
        /// Always true, since every task here is built already complete; a real Play services task
        /// may still be pending when a method returns it, so listeners and awaits here never wait.
        /// </summary>
        public bool IsComplete => true;
        public bool IsSuccessful => Exception == null;
        /// <summary>
        /// Always false here, while a real Play services task can end canceled.
        /// </summary>
        public bool IsCanceled => false;
        public Task AddOnCompleteListener(IOnCompleteListener listener) { new Handler(Looper.MainLooper).Post(() => listener.OnComplete(this)); return this; }
    }

    public interface IOnCompleteListener : IJavaObject { void OnComplete(Task task); }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task) => AsAsync(task).GetAwaiter();

        public static System.Threading.Tasks.Task<Java.Lang.Object> AsAsync(this Android.Gms.Tasks.Task task)
            => task.IsSuccessful ? System.Threading.Tasks.Task.FromResult(task.Result) : System.Threading.Tasks.Task.FromException<Java.Lang.Object>(task.Exception);

        public static async System.Threading.Tasks.Task<T> AsAsync<T>(this Android.Gms.Tasks.Task task) where T : Java.Lang.Object => (T)await AsAsync(task);
    }
}

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        FirebaseApp() { }
        /// <summary>
        /// Null until InitializeApp runs. The real FirebaseApp.getInstance() throws
        /// IllegalStateException when the default app has not been initialized.
        /// </summary>
        public static FirebaseApp Instance { get; private set; }
        public static FirebaseApp InitializeApp(Context context) => Instance ??= new FirebaseApp();
    }
}

namespace Firebase.Analytics
{
    /// <summary>Keeps the logged events and user properties.</summary>
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new();
        public static FirebaseAnalytics GetInstance(Context context) => instance;
        public readonly List<(string Name, Bundle Parameters)> Events = new();
        public readonly Dictionary<string, string> UserProperties = new();
        public string UserId { get; private set; }
        public bool CollectionEnabled { get; private set; } = true;
        /// <summary>
        /// Any name and bundle are kept as given. The real SDK logs an error and drops an event
        /// whose name breaks its rules, such as a name over 40 characters.
        /// </summary>
        public void LogEvent(string name, Bundle parameters) { lock (Events) Events.Add((name, parameters)); }
        public void SetUserProperty(string name, string value) { lock (UserProperties) UserProperties[name] = value; }
        public void SetUserId(string id) => UserId = id;

        public static class Event { public const string ScreenView = "screen_view", Login = "login", SignUp = "sign_up", Purchase = "purchase", SelectContent = "select_content"; }
    }
}

namespace Firebase.Perf
{
    public sealed class FirebasePerformance : Java.Lang.Object
    {
        public static FirebasePerformance Instance { get; } = new FirebasePerformance();
        public bool PerformanceCollectionEnabled { get; set; } = true;
        public static Metrics.Trace StartTrace(string traceName) { var t = new Metrics.Trace(traceName); t.Start(); return t; }
    }
}

namespace Firebase.Perf.Metrics
{
    /// <summary>A named timing with attributes and counters.</summary>
    public class Trace : Java.Lang.Object
    {
        readonly System.Diagnostics.Stopwatch watch = new();
        public Trace(string name) { Name = name; }
        public string Name { get; }
        public readonly Dictionary<string, string> Attributes = new();
        public readonly Dictionary<string, long> Metrics = new();
        public TimeSpan Elapsed => watch.Elapsed;
        public virtual void Start() => watch.Start();
        public virtual void Stop() => watch.Stop();
        public void PutAttribute(string attribute, string value) => Attributes[attribute] = value;
        public string GetAttribute(string attribute) => Attributes.TryGetValue(attribute, out var v) ? v : null;
        public void IncrementMetric(string metricName, long incrementBy) => Metrics[metricName] = GetLongMetric(metricName) + incrementBy;
        public long GetLongMetric(string metricName) => Metrics.TryGetValue(metricName, out var v) ? v : 0;
    }
}

namespace Firebase.Crashlytics
{
    /// <summary>Keeps recorded exceptions, log lines and keys; nothing is uploaded.</summary>
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();
        public readonly List<Java.Lang.Throwable> Recorded = new();
        public readonly List<string> LogLines = new();
        public readonly Dictionary<string, string> Keys = new();
        public string UserId { get; private set; }
        public bool CollectionEnabled { get; private set; } = true;
        /// <summary>
        /// A null throwable is still added to Recorded here. The real Crashlytics logs a warning
        /// and ignores it.
        /// </summary>
        public void RecordException(Java.Lang.Throwable throwable) { lock (Recorded) Recorded.Add(throwable); Android.Util.Log.Error("Crashlytics", throwable?.ToString()); }
        public void Log(string message) { lock (LogLines) LogLines.Add(message); }
        public void SetUserId(string identifier) => UserId = identifier;
        public void SetCustomKey(string key, string value) { lock (Keys) Keys[key] = value; }
        public void SetCustomKey(string key, bool value) => SetCustomKey(key, value ? "true" : "false");
        public void SetCustomKey(string key, int value) => SetCustomKey(key, value.ToString());
        public void SetCustomKey(string key, long value) => SetCustomKey(key, value.ToString());
        public void SetCrashlyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;
    }
}

namespace Firebase.Messaging
{
    /// <summary>No messaging server on the host: no token, topics are kept.</summary>
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();
        public readonly HashSet<string> Topics = new();
        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(null, new Java.IO.IOException("SERVICE_NOT_AVAILABLE"));
        public Android.Gms.Tasks.Task SubscribeToTopic(string topic) { lock (Topics) Topics.Add(topic); return new Android.Gms.Tasks.Task(null, null); }
        public Android.Gms.Tasks.Task UnsubscribeFromTopic(string topic) { lock (Topics) Topics.Remove(topic); return new Android.Gms.Tasks.Task(null, null); }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        /// <summary>A MESSAGING_EVENT intent's extras are the message handed to OnMessageReceived, on a worker thread as Firebase does.</summary>
        public override Android.App.StartCommandResult OnStartCommand(Intent intent, Android.App.StartCommandFlags flags, int startId)
        {
            if (intent?.Action == "com.google.firebase.MESSAGING_EVENT")
                new System.Threading.Thread(() => { OnMessageReceived(new RemoteMessage(intent.Extras ?? new Bundle())); StopSelf(startId); }) { IsBackground = true }.Start();
            return Android.App.StartCommandResult.NotSticky;
        }

        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
        public override IBinder OnBind(Intent intent) => null;
    }

    /// <summary>A message over the extras it came with: the sender's data, and Firebase's own google.* and gcm.* keys.</summary>
    public sealed class RemoteMessage : Java.Lang.Object
    {
        readonly Bundle bundle;
        public RemoteMessage(Bundle bundle) { this.bundle = bundle; }
        public IDictionary<string, string> Data
        {
            get
            {
                var data = new Dictionary<string, string>();
                foreach (var k in bundle.KeySet())
                    if (!k.StartsWith("google.") && !k.StartsWith("gcm.") && k is not ("from" or "message_type" or "collapse_key") && bundle.GetString(k) is string v) data[k] = v;
                return data;
            }
        }
        public string From => bundle.GetString("from");
        public string MessageId => bundle.GetString("google.message_id") ?? bundle.GetString("message_id");
        public long SentTime => bundle.GetLong("google.sent_time", long.TryParse(bundle.GetString("google.sent_time"), out var t) ? t : 0);
        /// <summary>The notification part of a notification message (gcm.n.e = 1), from its gcm.n.* (or gcm.notification.*) keys.</summary>
        public Notification GetNotification() => N("e") != "1" ? null : new Notification
        {
            Title = N("title"), Body = N("body"), Icon = N("icon"), ClickAction = N("click_action"), ChannelId = N("android_channel_id"),
            ImageUrl = N("image") is string image ? Android.Net.Uri.Parse(image) : null,
        };
        string N(string key) => bundle.GetString("gcm.n." + key) ?? bundle.GetString("gcm.notification." + key);

        /// <summary>The message as an intent: all its extras.</summary>
        public Intent ToIntent() => new Intent().PutExtras(bundle);

        public sealed class Notification : Java.Lang.Object
        {
            public string Title { get; init; }
            public string Body { get; init; }
            public string Icon { get; init; }
            public string ClickAction { get; init; }
            public Android.Net.Uri ImageUrl { get; init; }
            public string ChannelId { get; init; }
        }
    }
}

namespace Firebase.InAppMessaging
{
    public interface IFirebaseInAppMessagingDisplay : IJavaObject
    {
        void DisplayMessage(Model.InAppMessage inAppMessage, IFirebaseInAppMessagingDisplayCallbacks callbacks);
    }

    public interface IFirebaseInAppMessagingDisplayCallbacks : IJavaObject
    {
        Android.Gms.Tasks.Task ImpressionDetected();
        Android.Gms.Tasks.Task MessageDismissed(FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType dismissType);
        Android.Gms.Tasks.Task MessageClicked(Model.Action action);
        Android.Gms.Tasks.Task DisplayErrorEncountered(FirebaseInAppMessagingDisplayCallbacksInAppMessagingErrorReason errorReason);
    }

    public sealed class FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType : Java.Lang.Enum
    {
        FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType(string name) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { name_ = name; }
        readonly string name_;
        public override string Name() => name_;
        public static FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType Auto { get; } = new("AUTO");
        public static FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType Click { get; } = new("CLICK");
        public static FirebaseInAppMessagingDisplayCallbacksInAppMessagingDismissType Swipe { get; } = new("SWIPE");
    }

    public sealed class FirebaseInAppMessagingDisplayCallbacksInAppMessagingErrorReason : Java.Lang.Enum
    {
        FirebaseInAppMessagingDisplayCallbacksInAppMessagingErrorReason(string name) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { name_ = name; }
        readonly string name_;
        public override string Name() => name_;
        public static FirebaseInAppMessagingDisplayCallbacksInAppMessagingErrorReason UnspecifiedRenderError { get; } = new("UNSPECIFIED_RENDER_ERROR");
    }

    /// <summary>No campaigns reach the host, so the display component is kept and never called.</summary>
    public sealed class FirebaseInAppMessaging : Java.Lang.Object
    {
        public static FirebaseInAppMessaging Instance { get; } = new FirebaseInAppMessaging();
        public IFirebaseInAppMessagingDisplay DisplayComponent { get; private set; }
    }
}

namespace Firebase.InAppMessaging.Model
{
    public sealed class MessageType : Java.Lang.Enum
    {
        MessageType(string name) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { name_ = name; }
        readonly string name_;
        public override string Name() => name_;
        public static MessageType Unsupported { get; } = new("UNSUPPORTED");
        public static MessageType Modal { get; } = new("MODAL");
        public static MessageType Banner { get; } = new("BANNER");
        public static MessageType Card { get; } = new("CARD");
    }

    public sealed class Text : Java.Lang.Object
    {
        public Text(string text, string hexColor) { text_ = text; HexColor = hexColor; }
        readonly string text_;
        public string GetText() => text_;
        public string HexColor { get; }
    }

    public sealed class ImageData : Java.Lang.Object
    {
        public ImageData(string imageUrl) { ImageUrl = imageUrl; }
        public string ImageUrl { get; }
    }

    public sealed class Button : Java.Lang.Object
    {
        public Button(Text text, string buttonHexColor) { Text = text; ButtonHexColor = buttonHexColor; }
        public Text Text { get; }
        public string ButtonHexColor { get; }
    }

    public sealed class Action : Java.Lang.Object
    {
        public Action(string actionUrl, Button button) { ActionUrl = actionUrl; Button = button; }
        public string ActionUrl { get; }
        public Button Button { get; }
    }

    public sealed class CampaignMetadata : Java.Lang.Object
    {
        public CampaignMetadata(string campaignId, string campaignName, bool isTestMessage) { CampaignId = campaignId; CampaignName = campaignName; IsTestMessage = isTestMessage; }
        public string CampaignId { get; }
        public string CampaignName { get; }
        public bool IsTestMessage { get; }
    }

    public abstract class InAppMessage : Java.Lang.Object
    {
        protected InAppMessage(CampaignMetadata campaignMetadata, MessageType messageType, IDictionary<string, string> data) { CampaignMetadata = campaignMetadata; MessageType = messageType; Data = data; }
        public CampaignMetadata CampaignMetadata { get; }
        public MessageType MessageType { get; }
        public IDictionary<string, string> Data { get; }
        public virtual Text Title => null;
        public virtual Text Body => null;
        public virtual ImageData ImageData => null;
        public virtual Action Action => null;
    }

    public sealed class CardMessage : InAppMessage
    {
        public CardMessage(CampaignMetadata campaignMetadata, Text title, Text body, ImageData portraitImageData, ImageData landscapeImageData, string backgroundHexColor, Action primaryAction, Action secondaryAction, IDictionary<string, string> data)
            : base(campaignMetadata, MessageType.Card, data)
        { title_ = title; body_ = body; PortraitImageData = portraitImageData; LandscapeImageData = landscapeImageData; BackgroundHexColor = backgroundHexColor; PrimaryAction = primaryAction; SecondaryAction = secondaryAction; }
        readonly Text title_, body_;
        public override Text Title => title_;
        public override Text Body => body_;
        public ImageData PortraitImageData { get; }
        public ImageData LandscapeImageData { get; }
        public string BackgroundHexColor { get; }
        public Action PrimaryAction { get; }
        public Action SecondaryAction { get; }
    }

    public sealed class ModalMessage : InAppMessage
    {
        public ModalMessage(CampaignMetadata campaignMetadata, Text title, Text body, ImageData imageData, Action action, string backgroundHexColor, IDictionary<string, string> data)
            : base(campaignMetadata, MessageType.Modal, data)
        { title_ = title; body_ = body; imageData_ = imageData; action_ = action; BackgroundHexColor = backgroundHexColor; }
        readonly Text title_, body_;
        readonly ImageData imageData_;
        readonly Action action_;
        public override Text Title => title_;
        public override Text Body => body_;
        public override ImageData ImageData => imageData_;
        public override Action Action => action_;
        public string BackgroundHexColor { get; }
    }
}
