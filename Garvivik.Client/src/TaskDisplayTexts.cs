/*
 * Holds the label shown for each task field, including Project; Default supplies the Japanese
 * labels.
 */
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client
{
    public class TaskDisplayTexts
    {
        public string Title { get; }
        public string StartsAt { get; }
        public string EndsAt { get; }
        public string Project { get; }
        public string Label { get; }
        public string Reminder { get; }
        public string Location { get; }
        public string Comment { get; }

        /// <summary>
        /// Stores every argument as given, null included; unlike ScheduleDisplayTexts, nothing
        /// falls back to Default.
        /// </summary>
        public TaskDisplayTexts(string title, string startsAt, string endsAt, string project, string label, string reminder, string location, string comment)
        {
            Title = title;
            StartsAt = startsAt;
            EndsAt = endsAt;
            Project = project;
            Label = label;
            Reminder = reminder;
            Location = location;
            Comment = comment;
        }

        public static TaskDisplayTexts Default => new TaskDisplayTexts("タイトル", "開始日時", "終了日時", "プロジェクト", "ラベル", "通知", "場所", "メモ");
    }
}
