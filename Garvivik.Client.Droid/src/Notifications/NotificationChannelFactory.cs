/*
 * Defines a fixed set of Android notification channels and keeps them registered. Each static
 * instance carries one channel's id, display text, importance, lock-screen visibility, badge and
 * sound settings. GetOrCreateChannel registers an instance with the NotificationManager, or
 * refreshes the description of a channel that already exists. CreateChannels registers every
 * instance it finds by reflection, and GetForRemoteNotification picks an instance for an incoming
 * remote message by channel id or topic name.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using JetBrains.Annotations;
using Garvivik.Shared.Linq;
using System.Linq;
using System.Reflection;

namespace Garvivik.Client.Droid.Notifications
{
    public class NotificationChannelFactory
    {
        /// <summary>
        /// Maps a channel id, or the name of the topic a remote message came from, to a known
        /// factory; unknown ids and topics give null.
        /// </summary>
        public static NotificationChannelFactory GetForRemoteNotification(string remoteChannelId) => remoteChannelId switch
        {
            "garvivik_announcement" or "announcement" => NotificationChannelFactory.RemoteAnnouncement,
            "garvivik_promotion" or "promotion" => NotificationChannelFactory.RemotePromotion,
            _ => null,
        };

        public static NotificationChannelFactory Reminder { get; } = new NotificationChannelFactory(id: "garvivik_calendar_item", name: "イベント通知", description: "予定やタスクを通知します。", importance: NotificationImportance.Max, lockScreenVisibility: NotificationVisibility.Private);

        public static NotificationChannelFactory Daily { get; } = new NotificationChannelFactory(id: "garvivik_daily", name: "まとめて通知", description: "1日の予定サマリーを通知します。", importance: NotificationImportance.Max, lockScreenVisibility: NotificationVisibility.Private, showBadge: false);

        public static NotificationChannelFactory RemoteAnnouncement { get; } = new NotificationChannelFactory(id: "garvivik_announcement", name: "運営からのお知らせ", description: "運営からのお知らせを通知します。", importance: NotificationImportance.High, lockScreenVisibility: NotificationVisibility.Public, showBadge: false);

        public static NotificationChannelFactory RemotePromotion { get; } = new NotificationChannelFactory(id: "garvivik_promotion", name: "新着アイテムのお知らせ", description: "新着アイテムのお知らせを通知します。", importance: NotificationImportance.High, lockScreenVisibility: NotificationVisibility.Public, showBadge: false);

        /// <summary>
        /// Low importance and hasSound false make this channel silent, and Secret hides its
        /// notifications on a secure lock screen.
        /// </summary>
        public static NotificationChannelFactory StickyBar { get; } = new NotificationChannelFactory(id: "garvivik_sticky_bar", name: "ツールバー", description: "通知領域から予定の確認や作成を行えます。この機能をオフにしても予定の通知がオフになることはありません。", importance: NotificationImportance.Low, lockScreenVisibility: NotificationVisibility.Secret, showBadge: false, hasSound: false);

        #region properties

        public string ChannelId { get; }

        private string ChannelName { get; }

        private string ChannelDescription { get; }

        public NotificationImportance Importance { get; }

        private NotificationVisibility LockScreenVisibility { get; }

        private bool ShowBadge { get; }

        /// <summary>
        /// Unlike the other properties this one can be changed, but a change only affects channels
        /// created afterwards, because GetOrCreateChannel never touches the sound of an existing
        /// channel.
        /// </summary>
        public bool HasSound { get; set; }

        #endregion

        private NotificationChannelFactory(string id, string name, string description, NotificationImportance importance, NotificationVisibility lockScreenVisibility, bool showBadge = true, bool hasSound = true)
        {
            this.ChannelId = id;
            this.ChannelName = name;
            this.ChannelDescription = description;
            this.Importance = importance;
            this.LockScreenVisibility = lockScreenVisibility;
            this.ShowBadge = showBadge;
            this.HasSound = hasSound;
        }

        /// <summary>
        /// Returns the registered channel with ChannelId and creates it from this instance's
        /// settings if it is absent. Channels exist only from API 26, so callers check the SDK
        /// level first, as AlarmHandler and CreateChannels do.
        /// </summary>
        public NotificationChannel GetOrCreateChannel([NotNull] NotificationManager notificationManager)
        {
            var channel = notificationManager.GetNotificationChannel(this.ChannelId);

            if (channel is not null)
            {
                // Only the description is compared and synced. Once a channel exists, Android
                // leaves importance, sound and visibility to the user, so re-creating a channel
                // with the same id only updates its text.
                if (channel.Description != this.ChannelDescription)
                {
                    channel.Description = this.ChannelDescription;
                    notificationManager.CreateNotificationChannel(channel);
                    Logger.Info("Notification channel description was changed: " + this.ChannelId);
                }

                return channel;
            }

            channel = new NotificationChannel(this.ChannelId, this.ChannelName, this.Importance)
            {
                Description = this.ChannelDescription,
                LockscreenVisibility = this.LockScreenVisibility,
            };

            // Badge and sound must be set before CreateNotificationChannel, because the app cannot
            // change a channel's sound after it is created.
            channel.SetShowBadge(this.ShowBadge);

            if (!this.HasSound)
                channel.SetSound(null, null);

            notificationManager.CreateNotificationChannel(channel);
            Logger.Info("Notification channel was created: " + this.ChannelId);

            return channel;
        }

        /// <summary>
        /// NOTE: Android8以降では呼ぶ必要がある
        /// </summary>
        public static void CreateChannels(Context context)
        {
            // Below API 26 there are no channels and nothing is registered.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var nm = NotificationManager.FromContext(context);
                // Reflection picks up every public static property. The five factory properties
                // yield instances; a property of any other type gives null through 'as' and is
                // dropped by WhereNotNull. A newly added static factory property is therefore
                // registered here with no further change.
                foreach (var channel in typeof(NotificationChannelFactory).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Select(x => x.GetValue(null) as NotificationChannelFactory)
                    .WhereNotNull())
                {
                    channel.GetOrCreateChannel(nm);
                }
            }
        }
    }
}
