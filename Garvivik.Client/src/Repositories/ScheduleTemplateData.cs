/*
 * Stores a reusable schedule template per calendar and user: a required template title plus
 * optional defaults for a schedule's title, start and end time, all-day flag, color, comment and
 * location.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Repositories
{
    public class ScheduleTemplateData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleTemplateId ScheduleTemplateId { get; set; }
        [NotNull] public ClientCalendarId CalendarId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public string TemplateTitle { get; set; }
        public string ScheduleTitle { get; set; }
        /// <summary>
        /// These are time-only values, and like the other defaults they are nullable, so a template
        /// can leave any of them unset.
        /// </summary>
        public Garvivik.Shared.UserTime? StartTime { get; set; }
        public Garvivik.Shared.UserTime? EndTime { get; set; }
        public bool? IsAllDay { get; set; }
        public Garvivik.Shared.Media.Color? DefaultColor { get; set; }
        public string Comment { get; set; }
        public string Location { get; set; }

        public override string ToString() => $"ScheduleTemplate({string.Join(", ", ScheduleTemplateId)})";

        public ScheduleTemplateData ShallowClone() => (ScheduleTemplateData)MemberwiseClone();
    }
}
