/*
 * Holds the label shown for each schedule field, with Japanese defaults; any argument left null
 * takes the matching value from Default.
 */
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client
{
    public class ScheduleDisplayTexts
    {
        public string Title { get; }
        public string StartsAt { get; }
        public string EndsAt { get; }
        public string Label { get; }
        public string Reminder { get; }
        public string Location { get; }
        public string Comment { get; }

        /// <summary>
        /// Each null argument builds a fresh Default instance; Default passes no nulls itself, so
        /// the constructor never recurses.
        /// </summary>
        public ScheduleDisplayTexts(string title = null, string startsAt = null, string endsAt = null, string label = null,
            string reminder = null, string location = null, string comment = null)
        {
            Title = title ?? Default.Title;
            StartsAt = startsAt ?? Default.StartsAt;
            EndsAt = endsAt ?? Default.EndsAt;
            Label = label ?? Default.Label;
            Reminder = reminder ?? Default.Reminder;
            Location = location ?? Default.Location;
            Comment = comment ?? Default.Comment;
        }

        /// <summary>
        /// Returns a new instance on every read.
        /// </summary>
        public static ScheduleDisplayTexts Default => new ScheduleDisplayTexts("タイトル", "開始日時", "終了日時", "色", "通知", "場所", "メモ");
    }
}
