/*
 * Shared base for schedule and task reminder entries: it puts them on the reminder channel and
 * builds their detail lines. EnumerateBodyLines lazily yields a time-range line, then the
 * location, then each non-empty comment line.
 */
using System;
using System.Collections.Generic;
using Android.App;
using AndroidX.Core.App;
using Java.Util;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Notifications
{
    public abstract class ReminderNotificationEntry
        : PlatformNotificationEntry
    {
        public override NotificationChannelFactory ChannelFactory => NotificationChannelFactory.Reminder;

        protected static IEnumerable<string> EnumerateBodyLines(UserDateTime? startsAt, UserDateTime? endsAt, bool isAllday, string location, string comment)
        {
            // The time line is emitted only when both start and end are known; with either one
            // missing, only the location and comment lines follow.
            if (startsAt != null && endsAt != null)
            {
                var (start, end) = (startsAt.Value, endsAt.Value);
                // A single-date range is written as the date once, followed by either the all-day
                // marker or start and end times. A range across dates repeats the date on each
                // side.
                if (start.Date == end.Date)
                {
                    yield return
                        start.Date.ToShortWithDayString() +
                        (isAllday ? " 終日" : " " + start.ToTimeString() + "〜" + end.ToTimeString());
                }
                else
                {
                    yield return
                        isAllday ?
                            start.Date.ToShortWithDayString() + "～" + end.Date.ToShortWithDayString() + " 終日" :
                            start.Date.ToShortWithDayString() + " " + start.ToTimeString() + "～" + end.Date.ToShortWithDayString() + " " + end.ToTimeString();
                }
            }
            if (!String.IsNullOrEmpty(location))
            {
                yield return location;
            }
            if (!String.IsNullOrEmpty(comment))
            {
                // Splitting on '\n' with RemoveEmptyEntries drops blank lines, so a comment of
                // "a\n\nb" yields two lines.
                foreach (var line in comment.Split('\n', StringSplitOptions.RemoveEmptyEntries))
                {
                    yield return line;
                }
            }
        }
    }
}
