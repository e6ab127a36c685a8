/*
 * Handles Firebase Cloud Messaging for the Android client. It keeps the device token registered
 * with the server, turns the announcement and promotion preferences into topic subscriptions, and
 * shows incoming messages as system notifications. While the app runs, the nested Service builds
 * each notification through GetNotificationAsync, which picks a channel, loads an optional large
 * icon and attaches a tap action. When a notification tap launches the app, HandleLauncherIntent
 * reads the Type and Argument extras and runs the action once launch completes. Both paths share
 * CreateActionIntentFromNotificationData, and the last registered token is kept in preferences
 * storage so an unchanged token is not sent again.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text;
using System.Threading.Tasks;
using Android;
using AndroidX.Core.App;
using AndroidX.Core.Graphics.Drawable;
using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Lifecycle;
using Firebase.Messaging;
using Java.Interop;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.Services;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using NotificationCompat = AndroidX.Core.App.NotificationCompat;

namespace Garvivik.Client.Droid.Notifications;

public static class FirebaseMessaging
{
    /// <summary>
    /// Expression-bodied, so each access reads the Firebase singleton again instead of caching it.
    /// </summary>
    private static Firebase.Messaging.FirebaseMessaging MessagingInstance =>
        Firebase.Messaging.FirebaseMessaging.Instance;

    /// <summary>
    /// Registering FCM device notification token
    /// </summary>
    /// <returns>Task</returns>
    public static async Task UpdateNotificationTokenAsync()
    {
        // This catch covers GetToken and the Java cast; TryUpdateNotificationTokenAsync already
        // logs its own failures.
        try
        {
            var token = await MessagingInstance.GetToken();
            // GetToken yields a Java object, so it is cast to Java.Lang.String before it becomes a
            // .NET string.
            await TryUpdateNotificationTokenAsync(token.JavaCast<Java.Lang.String>().ToString());
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to update notification token");
        }
    }

    /// <summary>
    /// Subscribe for notification updates (announcement, promotion etc.)
    /// </summary>
    /// <returns>A disposable subscription object (removing this will unsubcribe)</returns>
    public static IDisposable HandleNotificationPreferenceUpdates()
    {
        // Disposing the returned object ends both subscriptions together. Every value either
        // preference emits is applied as a subscribe or unsubscribe on its topic.
        return StableCompositeDisposable.Create(
            GarvivikApplication.Current.UserContext.UserClientPreference.AnnouncementEnabled.Subscribe(isEnabled =>
            {
                UpdateTopicSubscription("announcement", isEnabled);
            }),
            GarvivikApplication.Current.UserContext.UserClientPreference.PromotionEnabled.Subscribe(isEnabled =>
            {
                UpdateTopicSubscription("promotion", isEnabled);
            })
        );
    }

    /// <summary>
    /// Called from UpdateNotificationTokenAsync and Service.OnNewToken. The server call comes
    /// before the token is stored, so a failed registration keeps the old stored value and the next
    /// call retries.
    /// </summary>
    private static async Task TryUpdateNotificationTokenAsync(string token)
    {
        try
        {
            // Skip if user is not logged in yet (when the app is freshly installed)
            if (GarvivikApplication.Current == null ||
                !GarvivikApplication.Current.HasUserContextInitialized)
            {
                return;
            }

            // When nothing is stored yet this is null, so any non-null token counts as changed and
            // gets registered.
            var previousToken = GarvivikApplication.Current.PreferencesStorage
                .GetString(PreferencesStorage.Key.LatestPushNotificationToken);

            // Skip if token is unchanged
            if (previousToken == token)
            {
                return;
            }

            var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext).UserAuthentication;
            await api.RegisterPushNotificationTokenAsync(new RegisterPushNotificationTokenRequest
            {
                PushNotificationToken = token
            });
            GarvivikApplication.Current.PreferencesStorage
                .Set(PreferencesStorage.Key.LatestPushNotificationToken, token);
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
    }

    /// <summary>
    /// The Firebase tasks returned by subscribe and unsubscribe are not awaited, so their outcome
    /// is not observed here.
    /// </summary>
    private static void UpdateTopicSubscription(string topic, bool isEnabled)
    {
        if (isEnabled)
        {
            MessagingInstance.SubscribeToTopic(topic);
        }
        else
        {
            MessagingInstance.UnsubscribeFromTopic(topic);
        }
    }

    /// <summary>
    /// Actual notification handling logic when app is launched via a notification
    /// </summary>
    /// <param name="launcherIntent">MainActivity's intent for starting the app</param>
    public static void HandleLauncherIntent(Intent launcherIntent)
    {
        if (launcherIntent == null)
        {
            return;
        }

        // Only intents with a message id, Type and Argument are treated as notification launches;
        // an ordinary launcher start returns here.
        if (!launcherIntent.HasExtra("google.message_id") ||
            !launcherIntent.HasExtra("Type") ||
            !launcherIntent.HasExtra("Argument"))
        {
            return;
        }

        var type = launcherIntent.GetStringExtra("Type");
        var argument = launcherIntent.GetStringExtra("Argument");

        // The extras are read now, but the action is deferred until launch completes, because
        // delivering it needs a live activity.
        GarvivikApplication.Current.Initialization.RegisterHandlerOnLaunched(() =>
        {
            var data = CreateActionIntentFromNotificationData(type, argument);

            // IntentActionType.None matches no case, so an unusable Type or Argument makes the tap
            // do nothing.
            switch (data.actionType)
            {
                case IntentActionType.BroadCast:
                    ForwardBroadCastIntentAsync(data.intent).Forget();
                    break;
                case IntentActionType.Activity:
                    OpenActivityIntentAsync(data.intent).Forget();
                    break;
            }
        });
    }

    /// <summary>
    /// Returns (None, null) for blank input, DoNothing, unresolved links, non-https InAppWeb
    /// targets and unknown type strings.
    /// </summary>
    private static (IntentActionType actionType, Intent intent) CreateActionIntentFromNotificationData(
        string type,
        string argument
    )
    {
        var nothingTuple = (actionType: IntentActionType.None, intent: (Intent)null);

        if (string.IsNullOrWhiteSpace(type))
        {
            return nothingTuple;
        }

        if (string.IsNullOrWhiteSpace(argument))
        {
            return nothingTuple;
        }

        // This overload matches names case-sensitively and also accepts numeric strings: "2" gives
        // InAppWeb, while "9" parses to an undefined value that no case matches and ends at the
        // warning below.
        var hasActionType = Enum.TryParse(typeof(ActionType), type, out var actionTypeObj);
        var actionType = hasActionType ? (ActionType?)actionTypeObj : null;
        if (actionType.HasValue)
        {
            switch (actionType)
            {
                case ActionType.DoNothing:
                    return nothingTuple;

                case ActionType.DeepLink:
                {
                    var intent = ToOutsiderTransitionIntent(argument);

                    // A link the app does not know gives no intent, and the tap does nothing.
                    return intent == null ? nothingTuple : (actionType: IntentActionType.BroadCast, intent);
                }

                case ActionType.InAppWeb:
                {
                    if (!argument.StartsWith("https://"))
                    {
                        Logger.Warn($"Invalid url target: {argument} -- ignored");
                        return nothingTuple;
                    }

                    var uriString = $"https://app.example/L/inappweb/{argument.Substring("https://".Length)}";
                    var intent = ToOutsiderTransitionIntent(uriString);

                    return intent == null ? nothingTuple : (actionType: IntentActionType.BroadCast, intent);
                }

                case ActionType.OpenUrl:
                {
                    // Delivered by starting an activity for ACTION_VIEW instead of by broadcast.
                    var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(argument));

                    return (actionType: IntentActionType.Activity, intent);
                }
            }
        }

        Logger.Warn($"Unknown Action Type: {type} -- ignored");
        return nothingTuple;
    }

    internal static Intent ToOutsiderTransitionIntent(string uriString)
    {
        var uri = new System.Uri(uriString);
        // The count of 3 caps the split, so the last segment keeps any further slashes. For
        // example, "/L/inappweb/host/page" gives ["L", "inappweb", "host/page"], because the empty
        // entry before the leading slash is removed.
        var pathSegments = uri.LocalPath.Split('/', 3, StringSplitOptions.RemoveEmptyEntries);
        var transitionArgs = UniversalLinksHandler.GetOutsiderTransitionArgs(pathSegments);
        if (transitionArgs == null)
        {
            return null;
        }

        // The explicit component makes the broadcast reach OutsiderTransitToMainTab directly.
        return transitionArgs.ToIntent()
            .SetComponent(new ComponentName(Application.Context,
                Java.Lang.Class.FromType(typeof(OutsiderTransitToMainTab))));
    }

    private static async Task ForwardBroadCastIntentAsync(Intent broadCastIntent)
    {
        // Waits for the first non-null GarvivikActivityBase, because the broadcast and activity
        // start need a live activity context.
        var activity = await PlatformGarvivikApplication.Current.CurrentActivity.OfType<GarvivikActivityBase>()
            .FirstAsync(x => x != null).ToTask();

        activity.SendBroadcast(broadCastIntent);
    }

    private static async Task OpenActivityIntentAsync(Intent activityIntent)
    {
        // As in ForwardBroadCastIntentAsync, the task stays pending until some
        // GarvivikActivityBase becomes current.
        var activity = await PlatformGarvivikApplication.Current.CurrentActivity.OfType<GarvivikActivityBase>()
            .FirstAsync(x => x != null).ToTask();

        activity.StartActivity(activityIntent);
    }

    /// <summary>
    /// Returns null for messages without a notification payload, or when no channel resolves; the
    /// service then shows nothing.
    /// </summary>
    private static async Task<Android.App.Notification> GetNotificationAsync(
        NotificationManager notificationManager,
        RemoteMessage remoteMessage
    )
    {
        var notification = remoteMessage.GetNotification();
        if (notification == null)
        {
            return null;
        }

        var builder = TryGetNotificationCompatBuilder(notificationManager, remoteMessage.From, notification.ChannelId);
        if (builder == null)
        {
            return null;
        }

        builder
            .SetAutoCancel(true)
            .SetSmallIcon(Resource.Drawable.ic_stat_notification)
            .SetContentTitle(notification.Title)
            .SetContentText(notification.Body)
            .SetWhen(remoteMessage.SentTime)
            .SetStyle(new NotificationCompat.BigTextStyle(builder).BigText(notification.Body));

        // The image URL is read from the message's intent extras. The download is awaited before
        // Build, and a failure only leaves out the large icon.
        await TrySetLargeIconAsync(builder, remoteMessage.ToIntent().GetStringExtra("gcm.notification.image"));

        // A missing data key gives null, which yields no tap action.
        TrySetNotificationTapAction(builder,
            remoteMessage.Data.TryGetValue("Type", out var type) ? type : null,
            remoteMessage.Data.TryGetValue("Argument", out var argument) ? argument : null
        );

        return builder.Build();
    }

    internal static NotificationCompat.Builder TryGetNotificationCompatBuilder(
        NotificationManager notificationManager,
        string from,
        string channelId
    )
    {
        // The channel comes first from the explicit channel id, then from the topic name in the
        // sender. For example, From "/topics/promotion" with no channel id looks up "promotion".
        NotificationChannelFactory notificationChannel = null;

        if (channelId != null)
        {
            notificationChannel = NotificationChannelFactory.GetForRemoteNotification(channelId);
        }

        if (notificationChannel == null && from.StartsWith("/topics/", StringComparison.Ordinal))
        {
            notificationChannel =
                NotificationChannelFactory.GetForRemoteNotification(from.Substring("/topics/".Length));
        }

        if (notificationChannel == null)
        {
            return null;
        }

        // Below Android 8 there are no channels, so priority and defaults are set on the builder.
        // From Android 8 on, the channel is fetched or created and supplies them.
        if (Build.VERSION.SdkInt < BuildVersionCodes.O)
        {
            return new NotificationCompat.Builder(Application.Context)
                .SetPriority(NotificationCompat.PriorityHigh)
                .SetDefaults((int)NotificationDefaults.All);
        }

        var android8Channel = notificationChannel.GetOrCreateChannel(notificationManager);

        return new NotificationCompat.Builder(Application.Context, android8Channel.Id);
    }

    internal static async Task TrySetLargeIconAsync(NotificationCompat.Builder builder, string imageUri)
    {
        if (imageUri == null)
        {
            return;
        }

        try
        {
            // A new client is created for each image download.
            var httpClient = new GarvivikHttpClient();
            var bytes = await httpClient.GetByteArrayAsync(imageUri);
            var bitmap = await BitmapFactory.DecodeByteArrayAsync(bytes, 0, bytes.Length);

            builder.SetLargeIcon(bitmap);
        }
        catch (Exception e)
        {
            Logger.Error(e, "Failed to load image");
        }
    }

    internal static void TrySetNotificationTapAction(NotificationCompat.Builder builder, string type, string argument)
    {
        // With IntentActionType.None the notification gets no content intent.
        var (actionType, intent) = CreateActionIntentFromNotificationData(type, argument);
        switch (actionType)
        {
            case IntentActionType.BroadCast:
                // With request code 0 and CancelCurrent, a PendingIntent matching an earlier one
                // cancels it before the new one is issued. Matching means the same request code
                // and an intent equal in action, data, type and component.
                builder.SetContentIntent(PendingIntent.GetBroadcast(Application.Context, 0, intent,
                    PendingIntentFlags.CancelCurrent));
                break;
            case IntentActionType.Activity:
                builder.SetContentIntent(PendingIntent.GetActivity(Application.Context, 0, intent,
                    PendingIntentFlags.CancelCurrent));
                break;
        }
    }

    /// <summary>
    /// Says how a tap intent is delivered: nothing, sendBroadcast, or startActivity.
    /// </summary>
    private enum IntentActionType
    {
        None,
        BroadCast,
        Activity,
    }

    /// <summary>
    /// Parsed by name from the Type data value, so names must match the sent strings exactly.
    /// </summary>
    private enum ActionType
    {
        DoNothing,
        DeepLink,
        InAppWeb,
        OpenUrl,
    }

    /// <summary>
    /// Exported with the MESSAGING_EVENT filter so Firebase can deliver messages and token
    /// refreshes to this service.
    /// </summary>
    [Service(Name = "jp.co.garvivik.notification.FirebaseMessagingService", Exported = true)]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class Service : FirebaseMessagingService
    {
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);
            // Fire-and-forget; failures are logged inside TryUpdateNotificationTokenAsync.
            TryUpdateNotificationTokenAsync(token).Forget();
        }

        public override void OnMessageReceived(RemoteMessage remoteMessage)
        {
            // OnMessageReceived returns at once while the build, including any image download,
            // goes on in the background.
            ProcessMessageAsync().Forget();

            async Task ProcessMessageAsync()
            {
                var notificationManager = NotificationManager.FromContext(ApplicationContext);

                var notification = await GetNotificationAsync(notificationManager, remoteMessage);
                if (notification == null)
                {
                    return;
                }

                // The tag is the message id and the id is 0, so a repeated message id replaces its
                // notification instead of adding another.
                notificationManager.Notify(remoteMessage.MessageId, 0, notification);
            }
        }
    }
}
