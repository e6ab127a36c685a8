/*
 * Persists, for several kinds of entity, a record that pairs the entity's long id with one
 * nullable timestamp per tracked field, each named after the field it times. A null timestamp
 * means no time has been stored for that field yet. Every property carries DoNotNotify, so
 * PropertyChanged weaving raises no change events for these records, and Preserve(AllMembers =
 * true) keeps all members through linking. The classes share no state and call nothing; each is
 * plain Realm storage exposed through IUserDataRealmStateObject.
 */
using System;
using PropertyChanged;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    /// <summary>
    /// Holds the per-field timestamps of one schedule, keyed by its ScheduleId.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// As a Realm primary key, ScheduleId allows at most one row per schedule in this class,
        /// and adding a second object with the same key fails unless it is added in update mode.
        /// </summary>
        [PrimaryKey, DoNotNotify] public long ScheduleId { get; set; }
        [DoNotNotify] public DateTimeOffset? CalendarIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? CreatorUserIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? TitleUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? StartsAtUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? EndsAtUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? IsAllDayUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? TimeZoneUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? ColorUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? CommentUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? LocationUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? AttributesUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? AttachmentFileSetIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? StampVisibilityUpdatedAt { get; set; }
    }

    /// <summary>
    /// Keyed by the reminder's own id rather than by a schedule id, so each reminder gets its own
    /// row of timestamps.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleReminderRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey, DoNotNotify] public long ScheduleReminderId { get; set; }
        [DoNotNotify] public DateTimeOffset? UserIdUpdatedAt { get; set; }
        /// <summary>
        /// The link from a reminder to its schedule is timed separately from the margin, so each
        /// can carry its own time.
        /// </summary>
        [DoNotNotify] public DateTimeOffset? ScheduleIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
    }

    /// <summary>
    /// Keyed by ScheduleId, not by a stamp id, so this class holds at most one stamp record per
    /// schedule.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey, DoNotNotify] public long ScheduleId { get; set; }
        [DoNotNotify] public DateTimeOffset? CalendarIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? StampIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? PositionXUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? PositionYUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
    }

    /// <summary>
    /// Keyed by the template label's own id; the template link, the label definition link and the
    /// active flag each get separate timestamps.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleTemplateLabelRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey, DoNotNotify] public long ScheduleTemplateLabelId { get; set; }
        [DoNotNotify] public DateTimeOffset? ScheduleTemplateIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? CalendarLabelDefinitionIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? IsActiveUpdatedAt { get; set; }
    }

    /// <summary>
    /// Keeps only the position timestamp of a template, apart from ScheduleTemplateRealmStateV1.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleTemplatePositionRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// This shares its key with ScheduleTemplateRealmStateV1, but Realm primary keys are unique
        /// only within one class, so the same template id can have a row in both.
        /// </summary>
        [PrimaryKey, DoNotNotify] public long ScheduleTemplateId { get; set; }
        [DoNotNotify] public DateTimeOffset? PositionUpdatedAt { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ScheduleTemplateRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        /// <summary>
        /// One row per template, timing each template field on its own.
        /// </summary>
        [PrimaryKey, DoNotNotify] public long ScheduleTemplateId { get; set; }
        [DoNotNotify] public DateTimeOffset? CalendarIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? UserIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? TemplateTitleUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? ScheduleTitleUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? StartTimeUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? EndTimeUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? IsAllDayUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? DefaultColorUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? CommentUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? LocationUpdatedAt { get; set; }
    }

    /// <summary>
    /// Keyed by the template reminder's own id, so several reminders can each carry their own
    /// timestamps.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ScheduleTemplateReminderRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey, DoNotNotify] public long ScheduleTemplateReminderId { get; set; }
        [DoNotNotify] public DateTimeOffset? ScheduleTemplateIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? MarginMinutesUpdatedAt { get; set; }
    }

    /// <summary>
    /// Unlike ScheduleStampRealmStateV1, this is keyed by the stamp's own id rather than a
    /// schedule, and it times an owning user and origin date instead of a calendar.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class StandaloneStampRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey, DoNotNotify] public long StandaloneStampId { get; set; }
        [DoNotNotify] public DateTimeOffset? UserIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? OriginDateUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? StampIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? PositionXUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? PositionYUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? PlacedAtUpdatedAt { get; set; }
    }

    /// <summary>
    /// Keyed by the label's own id; the family type and family id are timed separately, so either
    /// can have a time stored while the other is still null.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class TaskFamilyLabelRealmStateV1 : RealmObject, IUserDataRealmStateObject
    {
        [PrimaryKey, DoNotNotify] public long TaskFamilyLabelId { get; set; }
        [DoNotNotify] public DateTimeOffset? TaskFamilyTypeUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? TaskFamilyIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? LabelTypeUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? ProjectLabelDefinitionIdUpdatedAt { get; set; }
        [DoNotNotify] public DateTimeOffset? IsActiveUpdatedAt { get; set; }
    }
}
