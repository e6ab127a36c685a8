/*
 * Schedules exact wake-up alarms for notification entries through AlarmManager. Each scheduled
 * entry is recorded in a shared preferences file under a slot index, and a stored count tracks how
 * many slots are in use. Each alarm's pending intent uses its slot index as request code, so
 * cancelling rebuilds pending intents for indexes 0 to count minus one. Reregistering cancels the
 * alarms, reloads the stored entries that are not yet due, deletes the file and registers those
 * entries again from slot 0.
 */
using System;
using Garvivik.Shared;
using System.Linq;
using Java.Util;
using System.Collections.Generic;
using Garvivik.Shared.Linq;
using Android.App;
using Android.Content;

namespace Garvivik.Client.Droid.Notifications
{
    public class AlarmNotifier
    {
        /// <summary>
        /// Name of the preferences file, and below it the key holding how many slots are in use.
        /// </summary>
        private const string _sharedPreferenceName = "Garvivik.Alarm";
        private const string _sharedPreferenceCountKey = "AlarmCount";

        private readonly AlarmManager _manager;

        public AlarmNotifier()
        {
            _manager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
        }

        public void ReregisterAll()
        {
            // Passes false so the stored entries are still there to be read back below.
            CancelAll(false);

            var context = Application.Context;
            var registeredCount = GetRegisteredCount(context);
            if (registeredCount == 0) return;

            var sharedPreference = context.GetSharedPreferences(_sharedPreferenceName, FileCreationMode.Append);
            // Unreadable slots are skipped and entries due before now are dropped, so the reloaded
            // list can be shorter than the old count.
            var now = new UserDateTime(DateTime.Now);
            var entries = Enumerable.Range(0, registeredCount)
               .Select(index => PlatformNotificationEntry.FromSharedPreferencesOrNull(sharedPreference, index))
               .WhereNotNull()
               .Where(x => x.RaiseAt >= now)
               .ToArray();
            // Deleting the file resets the stored count to 0, so Register writes the surviving
            // entries into slots starting at 0.
            DeleteSharedPreference(context);
            Register(entries);
        }

        public void CancelAll(bool deleteSharedPreference)
        {
            var context = Application.Context;
            var registeredCount = GetRegisteredCount(context);
            for (var i = 0; i < registeredCount; i++)
            {
                var intent = new Intent(context, typeof(NotificationReceiver));
                var requestCode = i;
                // Rebuilds a broadcast pending intent with request code i so the alarm registered
                // under that slot can be cancelled.
                var pendingIntent = PendingIntent.GetBroadcast(
                    Application.Context,
                    requestCode,
                    intent,
                    PendingIntentFlags.UpdateCurrent);
                pendingIntent?.Cancel();
                _manager.Cancel(pendingIntent);
            }
            if (deleteSharedPreference)
                DeleteSharedPreference(context);
        }

        public void Register(IReadOnlyList<PlatformNotificationEntry> notificationEntries)
        {
            var context = Application.Context;
            var locale = context.Resources.Configuration.Locales.Get(0);
            var sharedPreference = context.GetSharedPreferences(_sharedPreferenceName, FileCreationMode.Append);
            var sharedPreferenceEditor = sharedPreference.Edit();

            // New entries are appended after the slots already in use; with a count of 3 and two
            // entries, they get indexes 3 and 4 and the count becomes 5.
            var registeredCount = GetRegisteredCount(context);
            var registerCountThisTime = 0;
            try
            {
                foreach (var entry in notificationEntries)
                {
                    var index = registeredCount + registerCountThisTime;
                    var intent = entry.ToIntent(context);
                    const PendingIntentFlags intentFlags = PendingIntentFlags.UpdateCurrent;
                    var pendingIntent = PendingIntent.GetBroadcast(Application.Context, index, intent, intentFlags);
                    // RtcWakeup with exact-and-allow-while-idle fires at the wall-clock time even
                    // in idle mode; the raise time is converted to milliseconds using the device's
                    // first locale.
                    _manager.SetExactAndAllowWhileIdle(Android.App.AlarmType.RtcWakeup, entry.RaiseAt.ToMilliseconds(locale), pendingIntent);
                    entry.SaveToSharedPreferences(sharedPreferenceEditor, index);
                    registerCountThisTime++;
                }
            }
            catch (Exception exception)
            {
                // A failure stops the loop but is only logged; entries registered before it stay
                // scheduled.
                Logger.Error(exception, $"{notificationEntries.Count} 件登録しようとして {registerCountThisTime + 1} 件目で失敗しました (indexOrigin = {registeredCount})");
            }
            finally
            {
                // Runs even after a failure, so the stored count covers the earlier slots plus
                // only the entries that succeeded this time.
                sharedPreferenceEditor.PutInt(_sharedPreferenceCountKey, registeredCount + registerCountThisTime);
                sharedPreferenceEditor.Apply();
            }
        }

        private int GetRegisteredCount(Context context)
        {
            var sharedPreference = context.GetSharedPreferences(_sharedPreferenceName, FileCreationMode.Append);
            if (sharedPreference == null) return 0;
            return sharedPreference.GetInt(_sharedPreferenceCountKey, 0);
        }

        private void DeleteSharedPreference(Context context)
        {
            context.DeleteSharedPreferences(_sharedPreferenceName);
        }
    }
}
