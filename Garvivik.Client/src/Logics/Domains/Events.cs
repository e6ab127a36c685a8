/*
 * Internal contracts for the state a calendar item editor works on, and the keys of a time
 * keyboard. The creation status holds text fields, all-day flag, start, end, routine and
 * attachments, with timed and all-day reminders kept as separate sorted sets.
 */
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains
{
    internal interface ICalendarItemCreationStatus
    {
        string Title { get; }
        string Location { get; }
        string Comment { get; }
        bool IsAllday { get; }
        UserDateTime StartsAt { get; }
        UserDateTime EndsAt { get; }

        ImmutableSortedSet<ReminderSelection> ScheduleReminders { get; }
        ImmutableSortedSet<ReminderSelection> AlldayReminders { get; }

        RoutineParameters Routine { get; }

        System.Collections.Generic.IList<IAttachmentFile> AttachmentFiles { get; }
    }

    internal interface ICalendarItemEditor
    {
        ICalendarItemCreationStatus Status { get; }
        bool ShowDetail { get; }
    }

    public enum TimeKeyboardInput
    {
        /// <summary>
        /// Digit keys equal their digit, so the digit is the enum's numeric value; None is -1 so it
        /// cannot be mistaken for Input0.
        /// </summary>
        None = -1,
        Input0 = 0,
        Input1 = 1,
        Input2 = 2,
        Input3 = 3,
        Input4 = 4,
        Input5 = 5,
        Input6 = 6,
        Input7 = 7,
        Input8 = 8,
        Input9 = 9,
        Input30 = 30,
        Input00 = 60,
    }
}
