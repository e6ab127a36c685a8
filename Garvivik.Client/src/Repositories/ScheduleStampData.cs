/*
 * Places one stamp on a schedule within a calendar, keeping the stamp id, a float X and Y position
 * and the time it was placed.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class ScheduleStampData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleId ScheduleId { get; set; }
        [NotNull] public ClientCalendarId CalendarId { get; set; }
        [NotNull] public StampId StampId { get; set; }
        [NotNull] public float PositionX { get; set; }
        [NotNull] public float PositionY { get; set; }
        [NotNull] public JstClientDateTime PlacedAt { get; set; }

        /// <summary>
        /// The label uses ScheduleId because the record has no id property of its own.
        /// </summary>
        public override string ToString() => $"ScheduleStamp({string.Join(", ", ScheduleId)})";

        public ScheduleStampData ShallowClone() => (ScheduleStampData)MemberwiseClone();
    }
}
