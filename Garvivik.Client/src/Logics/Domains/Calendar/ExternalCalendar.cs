/*
 * Calendar domain contracts: schedules and tasks as calendar items, external calendars split into
 * readable and writable views, and the keys and flags used to edit them. A schedule from an
 * external calendar combines ISchedule with IExternalItem, which adds a key, a history identifier,
 * a source and routine parameters. Only IWritableExternalCalendar can create schedules, so code
 * holding just a readable calendar cannot add to it.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Mio;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public enum RoutineItemKeyType
    {
        Normal = 0,

        Anomaly = 1,
    }

    /// <summary>
    /// Crosses normal and anomaly with schedule and task, giving four values from 0 to 3.
    /// </summary>
    public enum RoutineItemType
    {
        NormalSchedule = 0,
        NormalTask = 1,
        AnomalySchedule = 2,
        AnomalyTask = 3,
    }

    /// <summary>
    /// Each flag is one bit; All = 63 is 1+2+4+8+16+32, the union of the six flags, so a new flag
    /// needs All raised to include it.
    /// </summary>
    [System.FlagsAttribute]
    public enum ScheduleEditProperties : int
    {
        None = 0,
        Date = 1,
        Calendar = 2,
        Label = 4,
        Reminder = 8,
        Routine = 16,
        AttachmentFile = 32,

        All = 63,
    }

    public interface IExternalItem : ICalendarItem
    {
        ExternalItemKey Key { get; }
        string HistoryIdentifier { get; }
        ISortableExternalCalendar SortableCalendar { get; }

        IReadableExternalCalendar GetCalendar();
        ICalendarItemSource<ClientExternalCalendarId> GetSource();

        /// <summary>
        /// Annotated NotNull, so callers are meant to use the result without a null check.
        /// </summary>
        [NotNull]
        RoutineParameters GetRoutineParameters();
    }

    public interface ISortableExternalCalendar
    {
        int CalendarTypeOrder { get; }

        /// <summary>
        /// The result is nullable, so callers must handle null separately rather than treat it as
        /// zero, meaning equal.
        /// </summary>
        int? TryCompareTo(ISortableExternalCalendar other);
    }

    public interface IReadableCalendar
    {
        string Name { get; }
        Color Color { get; }
    }

    public interface IWritableCalendar : IReadableCalendar
    {
        CalendarType CalendarType { get; }
    }

    public interface IReadableExternalCalendar : IReadableCalendar
    {
        ClientExternalCalendarId Id { get; }
        string Key { get; }
        ExternalCalendarType ExternalCalendarType { get; }
    }

    public interface IWritableExternalCalendar : IReadableExternalCalendar, IWritableCalendar
    {
        /// <summary>
        /// Takes every field of the new schedule at once, including routine parameters and a sorted
        /// set of reminder margins, and returns it as an IExternalSchedule.
        /// </summary>
        IExternalSchedule CreateSchedule(string title, bool isAllday, UserDateTime startsAt, UserDateTime endsAt, string location, string comment, RoutineParameters routineParameters, ImmutableSortedSet<MarginMinutes> reminderMarginMinutes);
    }

    public interface ISchedule : ICalendarItem
    {
        ScheduleTermBase Term { get; }

        string Title { get; }
        string Comment { get; }
        string Location { get; }
        bool IsAllday { get; }

        /// <summary>
        /// Margins sit in an immutable sorted set, so each margin appears once and iteration
        /// follows the set's order.
        /// </summary>
        ImmutableSortedSet<MarginMinutes> Reminders { get; }
        bool HasReminder { get; }

        IReadOnlyList<AttachmentFile> Images { get; }

        Color GetColor();
        string GetKeyString();
    }

    public interface ITask : IAttachmentEditable
    {
        TaskFamilyId Id { get; }

        string Title { get; }
        string Comment { get; }
        string Location { get; }
        bool IsStarred { get; }
        bool HasFinished { get; }
        bool HasProjectFinished { get; }
        GarvivikProjectInfo Project { get; }

        IReadOnlyList<AttachmentFile> Images { get; }

        Color Color { get; }

        IReadOnlyList<ProjectLabel> GetLabels();
        ITask GetParentTask();
        JstClientDateTime? GetEarliestFinishedAtInAncestors();
        void SetStatus(bool hasFinished);
    }

    /// <summary>
    /// Adds a term and an all-day flag to a task, with start and end reminders kept as two separate
    /// sorted sets.
    /// </summary>
    public interface ITermedTask : ITask, IAttachmentEditable, ICalendarItem
    {
        bool IsAllday { get; }
        ScheduleTermBase Term { get; }
        ImmutableSortedSet<MarginMinutes> StartReminders { get; }
        ImmutableSortedSet<MarginMinutes> EndReminders { get; }
        bool HasReminder { get; }
    }

    public interface IStampSchedule : IGarvivikSchedule, ISchedule, ICalendarItem
    {
        Stamp Stamp { get; }
    }

    /// <summary>
    /// A schedule read from an external calendar.
    /// </summary>
    public interface IExternalSchedule : ISchedule, IExternalItem
    {
    }

    /// <summary>
    /// The app's own schedules, identified by a ScheduleFamilyId and carrying a calendar label,
    /// unlike external ones keyed by ExternalItemKey.
    /// </summary>
    public interface IGarvivikSchedule : ISchedule, ICalendarItem
    {
        ScheduleFamilyId Id { get; }

        CalendarLabel GetLabel();
    }
}
