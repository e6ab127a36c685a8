/*
 * Base for Android notification entries, which store an entry as an integer type tag plus the
 * subclass's serialized bytes. ToIntent puts both into intent extras aimed at
 * NotificationReceiver. SaveToSharedPreferences writes them under index-suffixed keys, with the
 * bytes as Base64. The two FromXOrNull factories read the tag back and hand the bytes to the
 * matching subclass's Deserialize. Subclasses supply AlarmType, Serialize and GetNotification.
 */
using System;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using JetBrains.Annotations;
using Java.Util;
using Garvivik.Client.Notifications;

namespace Garvivik.Client.Droid.Notifications
{
    public abstract class PlatformNotificationEntry
        : NotificationEntry
    {
        private const string _alarmTypeKey = "AlarmType";
        private const string _serializedDataKey = "SerializedData";

        protected abstract AlarmType AlarmType { get; }

        public abstract NotificationChannelFactory ChannelFactory { get; }

        public static PlatformNotificationEntry FromIntentOrNull(Intent intent)
        {
            // Also covers intents without extras: the null-conditional yields null, which is not
            // true, so null is returned.
            if ((intent.Extras as BaseBundle)?.ContainsKey(_alarmTypeKey) != true)
            {
                return null;
            }

            // An unknown tag value falls through to the default case below and gives null.
            var alarmType = (AlarmType)intent.Extras.GetInt(_alarmTypeKey);
            var serializedData = intent.Extras.GetByteArray(_serializedDataKey);
            if (serializedData == null)
            {
                return null;
            }

            switch (alarmType)
            {
                case AlarmType.ScheduleReminder:
                    return ScheduleReminderNotificationEntry.Deserialize(serializedData);

                case AlarmType.TaskReminder:
                    return TaskReminderNotificationEntry.Deserialize(serializedData);

                case AlarmType.Daily:
                    return DailyNotificationEntry.Deserialize(serializedData);

                default:
                    return null;
            }
        }

        public static PlatformNotificationEntry FromSharedPreferencesOrNull(ISharedPreferences sharedPreferences, int index)
        {
            // A missing type key reads as default(AlarmType). A slot counts as absent only when
            // its serialized string is missing.
            var alarmType = (AlarmType)sharedPreferences.GetInt(GetSharedPreferencesKey(_alarmTypeKey, index), (int)default(AlarmType));
            var serializedDataString = sharedPreferences.GetString(GetSharedPreferencesKey(_serializedDataKey, index), null);

            if (serializedDataString == null)
            {
                return null;
            }

            // Throws FormatException if the stored string is not valid Base64.
            var serializedData = Convert.FromBase64String(serializedDataString);
            switch (alarmType)
            {
                case AlarmType.ScheduleReminder:
                    return ScheduleReminderNotificationEntry.Deserialize(serializedData);

                case AlarmType.TaskReminder:
                    return TaskReminderNotificationEntry.Deserialize(serializedData);

                case AlarmType.Daily:
                    return DailyNotificationEntry.Deserialize(serializedData);

                default:
                    return null;
            }
        }

        [NotNull]
        public Intent ToIntent(Context context)
        {
            var intent = new Intent(context, typeof(NotificationReceiver));
            intent.PutExtra(_alarmTypeKey, (int)AlarmType);

            var serializedData = Serialize();
            intent.PutExtra(_serializedDataKey, serializedData);

            return intent;
        }

        /// <summary>
        /// Only stages values on the editor; the caller must apply or commit it for them to
        /// persist. The same index must be used when reading back.
        /// </summary>
        public void SaveToSharedPreferences(ISharedPreferencesEditor preferencesEditor, int index)
        {
            preferencesEditor.PutInt(GetSharedPreferencesKey(_alarmTypeKey, index), (int)AlarmType);

            var serializedData = Serialize();
            var serializedDataString = Convert.ToBase64String(serializedData);
            preferencesEditor.PutString(GetSharedPreferencesKey(_serializedDataKey, index), serializedDataString);
        }

        /// <summary>
        /// For example, key "SerializedData" with index 2 gives "SerializedData_2".
        /// </summary>
        private static string GetSharedPreferencesKey(string key, int index)
        {
            return $"{key}_{index}";
        }

        public abstract global::Android.App.Notification GetNotification(NotificationCompat.Builder builder, Locale locale);

        protected abstract byte[] Serialize();
    }
}
