/*
 * Supplies display data for a sticky notification bar that shows one calendar item on a given
 * date. PrepareAsync stores the date, the details intent and the remaining count. It also wraps
 * the item in an entry: schedules become ScheduleEventEntry, loading a stamp image when there is
 * one; termed tasks become TaskEventEntry; anything else becomes EmptyEventEntry. Both real entry
 * types clip the item's term to the given date, so days in the middle of a multi-day item show
 * full-day bounds.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using TaskStatus = Garvivik.Shared.TaskStatus;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class StickyNotificationBarViewModel
    {
        // メモ：イベント情報のエンティティを直接公開すると ViewModel が無駄に肥大化するため、別クラスでラップした

        public IEventEntry Entry { get; private set; } = new EmptyEventEntry();

        public UserDate Date { get; private set; }
        public Intent OutsiderIntentForItemDetails { get; private set; }
        /// <summary>
        /// Passed through as given; nothing here counts events.
        /// </summary>
        public int RemainingEventCount { get; private set; }

        public async Task PrepareAsync(UserDate date, ICalendarItem calendarItem, Intent outsiderIntentToShowDetails, int remainingEventCount)
        {
            // Date is updated before the stamp load is awaited. Until it finishes, Date is already
            // new while Entry and the other properties still hold their previous values.
            Date = date;
            // Patterns are tried in order, so an item that is both a schedule and a termed task
            // becomes a schedule entry. A null item falls to EmptyEventEntry.
            Entry = calendarItem switch
            {
                ISchedule schedule => await ScheduleEventEntry.CreateAsync(date, schedule),
                ITermedTask task => new TaskEventEntry(date, task),
                _ => new EmptyEventEntry()
            };
            OutsiderIntentForItemDetails = outsiderIntentToShowDetails;
            RemainingEventCount = remainingEventCount;
        }

        /// <summary>
        /// Has no members; the view tells entries apart by their runtime type.
        /// </summary>
        public class EmptyEventEntry : IEventEntry { }

        public class ScheduleEventEntry : IEventEntry
        {
            public string Title { get; }
            public bool IsAllday { get; }
            public UserTime StartsAt { get; }
            public UserTime EndsAt { get; }
            public Color Color { get; }
            public Bitmap StampImage { get; }

            /// <summary>
            /// Private so that instances come only from CreateAsync, after the stamp image has been
            /// loaded.
            /// </summary>
            private ScheduleEventEntry(UserDate date, ISchedule schedule, Bitmap stampImage)
            {
                Title = schedule.Title;
                IsAllday = schedule.IsAllday;
                // For example, for a schedule running from day 1 at 10:00 to day 3 at 12:00: day 1
                // shows 10:00 to OneDayExclusive, day 2 shows Zero to OneDayExclusive, and day 3
                // shows Zero to 12:00.
                StartsAt = schedule.Term.StartsAt.Date == date ? schedule.Term.StartsAt.TimeOfDay : UserTime.Zero;
                EndsAt = schedule.Term.EndsAt.Date == date ? schedule.Term.EndsAt.TimeOfDay : UserTime.OneDayExclusive;
                Color = schedule.GetColor().ToAndroidColor();
                StampImage = stampImage;
            }

            public static async Task<ScheduleEventEntry> CreateAsync(UserDate date, ISchedule schedule)
            {
                // Only stamp schedules load an image; StampImage stays null for all others.
                var stampImage = schedule is IStampSchedule ss
                    ? await StampHelper.LoadImageAsync(ss.Stamp, StampUsage.StickyNotificationBar)
                    : null;

                return new ScheduleEventEntry(date, schedule, stampImage);
            }
        }

        public class TaskEventEntry : IEventEntry
        {
            public string Title { get; }
            public bool IsAllday { get; }
            public UserTime StartsAt { get; }
            public UserTime EndsAt { get; }
            public Color Color { get; }
            public TaskStatus Status { get; }

            /// <summary>
            /// Uses the same clipping to the shown date as schedules. Status takes one of two
            /// values, based on HasFinished.
            /// </summary>
            public TaskEventEntry(UserDate date, ITermedTask task)
            {
                Title = task.Title;
                IsAllday = task.IsAllday;
                StartsAt = task.Term.StartsAt.Date == date ? task.Term.StartsAt.TimeOfDay : UserTime.Zero;
                EndsAt = task.Term.EndsAt.Date == date ? task.Term.EndsAt.TimeOfDay : UserTime.OneDayExclusive;
                Color = task.Color.ToAndroidColor();
                Status = task.HasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
            }
        }
    }
}
