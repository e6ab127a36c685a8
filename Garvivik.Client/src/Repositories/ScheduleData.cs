/*
 * Holds one calendar schedule entry as a mutable record on UserDataObjectBase: calendar, creator,
 * title, start and end, optional time zone, color, comment, location and attachment set, plus
 * attributes and a stamp visibility flag.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Repositories
{
    public class ScheduleData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleId ScheduleId { get; set; }
        [NotNull] public ClientCalendarId CalendarId { get; set; }
        [NotNull] public UserId CreatorUserId { get; set; }
        [NotNull] public string Title { get; set; }
        [NotNull] public Garvivik.Shared.UserDateTime StartsAt { get; set; }
        [NotNull] public Garvivik.Shared.UserDateTime EndsAt { get; set; }
        /// <summary>
        /// [NotNull] is only a JetBrains analyzer hint with no runtime check; on a bool, which can
        /// never be null, it has no effect.
        /// </summary>
        [NotNull] public bool IsAllDay { get; set; }
        /// <summary>
        /// Declared nullable, unlike StartsAt and EndsAt, so a schedule may carry no time zone
        /// value.
        /// </summary>
        public int? TimeZone { get; set; }
        public Garvivik.Shared.Media.Color? Color { get; set; }
        public string Comment { get; set; }
        public string Location { get; set; }
        [NotNull] public Garvivik.Shared.ScheduleAttributes Attributes { get; set; }
        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }
        [NotNull] public bool StampVisibility { get; set; }

        public override string ToString() => $"Schedule({string.Join(", ", ScheduleId)})";

        public ScheduleData ShallowClone() => (ScheduleData)MemberwiseClone();
    }
}
