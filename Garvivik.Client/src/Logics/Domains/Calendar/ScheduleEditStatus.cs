/*
 * Holds the editable state of a schedule in the editor as reactive properties, filled by one of
 * several constructors depending on the source: user defaults, a date range, a stamp, an external
 * schedule or an existing Garvivik schedule. It keeps two separate reminder sets, one for timed
 * and one for all-day schedules, and exposes whichever one matches IsAllday through Reminders, so
 * toggling all-day switches sets without losing either. The same state is read through explicit
 * GeneralValidator.ISchedule and ICalendarItemCreationStatus members. CanSave turns true as soon
 * as the title is non-empty or a stamp is attached.
 */
using JetBrains.Annotations;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;

// ReSharper disable ArgumentsStyleNamedExpression
// ReSharper disable ArgumentsStyleStringLiteral
// ReSharper disable InvertIf

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class ScheduleEditStatus : GeneralValidator.ISchedule, ICalendarItemCreationStatus
    {
        [NotNull]
        public ReactiveProperty<string> Title { get; } = new ReactiveProperty<string>("");

        [NotNull]
        public ReactiveProperty<IWritableCalendar> Calendar { get; } = new ReactiveProperty<IWritableCalendar>();

        [NotNull]
        public ReactiveProperty<bool> IsAllday { get; } = new ReactiveProperty<bool>();

        [NotNull]
        public ReactiveProperty<EditorScheduleTerm> DateTimes { get; } = new ReactiveProperty<EditorScheduleTerm>();

        [NotNull]
        public ReactiveProperty<Stamp> Stamp { get; } = new ReactiveProperty<Stamp>();

        [NotNull]
        public ReactiveProperty<CalendarLabel> Label { get; } = new ReactiveProperty<CalendarLabel>();

        [NotNull]
        public ReactiveProperty<RoutineParameters> Routine { get; } = new ReactiveProperty<RoutineParameters>(RoutineParameters.Disable);

        [NotNull]
        public ReactiveProperty<string> Location { get; } = new ReactiveProperty<string>("");

        [NotNull]
        public ReactiveProperty<string> Comment { get; } = new ReactiveProperty<string>("");

        [NotNull]
        public IReadOnlyReactiveProperty<bool> CanSave { get; }

        public IList<IAttachmentFile> AttachmentFiles { get; } = new List<IAttachmentFile>();

        private readonly ReactiveProperty<ImmutableSortedSet<ReminderSelection>> _scheduleReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>();

        private readonly ReactiveProperty<ImmutableSortedSet<ReminderSelection>> _alldayReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>();

        [NotNull]
        public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> Reminders { get; }

        /// <summary>
        /// Falls back to CalendarType.Garvivik whenever Calendar is null, which includes every
        /// constructor that never assigns Calendar.
        /// </summary>
        CalendarType GeneralValidator.ISchedule.CalendarType => Calendar.Value?.CalendarType ?? CalendarType.Garvivik;

        string GeneralValidator.ISchedule.Title => Title.Value;

        bool GeneralValidator.ISchedule.IsAllday => IsAllday.Value;

        UserDateTime GeneralValidator.ISchedule.StartsAt => DateTimes.Value.StartsAt;

        UserDateTime GeneralValidator.ISchedule.EndsAt => DateTimes.Value.EndsAt;

        ClientCalendarLabelDefinitionId? GeneralValidator.ISchedule.Label => Label.Value?.Id;

        IReadOnlyCollection<ReminderSelection> GeneralValidator.ISchedule.Reminders => Reminders.Value;

        RoutineParameters GeneralValidator.ISchedule.Routine => Routine.Value;

        string GeneralValidator.ISchedule.Location => Location.Value;

        string GeneralValidator.ISchedule.Comment => Comment.Value;

        /// <summary>
        /// A stamp counts as content, so the validator can accept an empty title when this is true,
        /// matching CanSave.
        /// </summary>
        bool GeneralValidator.ISchedule.HasStamp => Stamp.Value != null;

        string ICalendarItemCreationStatus.Title => Title.Value;

        string ICalendarItemCreationStatus.Location => Location.Value;

        string ICalendarItemCreationStatus.Comment => Comment.Value;

        bool ICalendarItemCreationStatus.IsAllday => IsAllday.Value;

        UserDateTime ICalendarItemCreationStatus.StartsAt => DateTimes.Value.StartsAt;

        UserDateTime ICalendarItemCreationStatus.EndsAt => DateTimes.Value.EndsAt;

        /// <summary>
        /// Unlike Reminders, creation reads both sets directly, so the inactive set is handed over
        /// too.
        /// </summary>
        ImmutableSortedSet<ReminderSelection> ICalendarItemCreationStatus.ScheduleReminders => _scheduleReminders.Value;

        ImmutableSortedSet<ReminderSelection> ICalendarItemCreationStatus.AlldayReminders => _alldayReminders.Value;

        RoutineParameters ICalendarItemCreationStatus.Routine => Routine.Value;

        public ScheduleEditStatus()
        {
            // Example: Title "" with Stamp null gives false; Title "" with a stamp attached gives
            // true, so a stamp-only schedule can be saved.
            CanSave = Title.CombineLatest(Stamp, (title, stamp) => (title, stamp))
                           .Select(x => !string.IsNullOrEmpty(x.title) || x.stamp != null)
                           .ToReadOnlyReactiveProperty();

            // Seeds the all-day flag from the user's default schedule type; the two-argument and
            // stamp constructors may override it afterwards.
            IsAllday.Value = GarvivikApplication.Current.UserContext.UserPreference.DefaultScheduleType.Value == DefaultScheduleType.AllDay;

            // Both reminder sets start from the user's default margins, so switching all-day later
            // shows that mode's defaults rather than an empty set.
            _scheduleReminders.Value = EditorHelper.ToReminderSelections(GarvivikApplication.Current.UserContext.DefaultReminders.ScheduleMarginMinutes);
            _alldayReminders.Value = EditorHelper.ToReminderSelections(GarvivikApplication.Current.UserContext.DefaultReminders.AlldayMarginMinutes);

            // Switch re-subscribes to whichever set IsAllday picks, so writing to the active set's
            // Value updates Reminders, while writes to the inactive set stay hidden until IsAllday
            // flips.
            Reminders = IsAllday.Select(x => x ? _alldayReminders : _scheduleReminders).Switch().ToReadOnlyReactiveProperty();
        }

        public ScheduleEditStatus(bool isAllday, EditorScheduleTerm term)
            : this()
        {
            IsAllday.Value = isAllday;
            DateTimes.Value = term;
        }

        /// <param name="sourceStamp">新規予定または配置済みスタンプから作成の場合のスタンプ情報</param>
        public ScheduleEditStatus(Stamp sourceStamp)
            : this()
        {
            Stamp.Value = sourceStamp;

            // The term is derived from the stamp's origin date via FromNextHour; DateTimes is
            // otherwise unset on this path.
            DateTimes.Value = EditorScheduleTerm.FromNextHour(sourceStamp.OriginDate);
        }

        public ScheduleEditStatus(IExternalSchedule data)
            : this()
        {
            Title.Value = data.Title;
            // A calendar that is not an IWritableExternalCalendar leaves Calendar null, and the
            // validator then reports CalendarType.Garvivik.
            Calendar.Value = data.GetCalendar() as IWritableExternalCalendar;
            IsAllday.Value = data.IsAllday;
            DateTimes.Value = new EditorScheduleTerm(data.Term.StartsAt, data.Term.EndsAt);
            UpdateReminders(data.Reminders);
            Routine.Value = data.GetRoutineParameters();
            Location.Value = data.Location;
            Comment.Value = data.Comment;
        }

        /// <summary>
        /// Plain schedules carry no routine, so Disable is passed.
        /// </summary>
        public ScheduleEditStatus(Schedule data, Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
            : this(data, data.GetCalendar(), RoutineParameters.Disable, EditorHelper.Convert(attachmentFileFactory, data.Images))
        {
        }

        public ScheduleEditStatus(RoutineScheduleItem data, Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
            : this(data, data.GetCalendar(), data.GetRoutineParameters(), EditorHelper.Convert(attachmentFileFactory, data.Images))
        {
        }

        public ScheduleEditStatus(AnomalySchedule data, Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
            : this(data, data.GetCalendar(), data.GetRoutineParameters(), EditorHelper.Convert(attachmentFileFactory, data.Images))
        {
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so user defaults are not applied here
        /// and CanSave and Reminders must be built again further down.
        /// </summary>
        private ScheduleEditStatus(IGarvivikSchedule data, IWritableCalendar calendar, RoutineParameters routine, IList<IAttachmentFile> attachmentFiles)
        {
            var startsAt = data.Term.StartsAt;
            var endsAt = data.Term.EndsAt;
            // For all-day items the stored term is replaced by NextHourInDay over the start and
            // end dates and the current user time, so the timed term shown if all-day is switched
            // off is based on the current time.
            if (data.IsAllday)
            {
                var now = GarvivikApplication.Current.Clock.Now();
                (startsAt, endsAt) = DateTimeUtil.NextHourInDay(startsAt.Date, endsAt.Date, now.UserTime);

                // Stored reminders go only into the set matching the item's mode; the other set
                // starts empty instead of taking user defaults.
                _scheduleReminders.Value = ImmutableSortedSet.Create<ReminderSelection>();
                _alldayReminders.Value = EditorHelper.ToReminderSelections(data.Reminders);
            }
            else
            {
                _scheduleReminders.Value = EditorHelper.ToReminderSelections(data.Reminders);
                _alldayReminders.Value = ImmutableSortedSet.Create<ReminderSelection>();
            }

            Title.Value = data.Title;
            Calendar.Value = calendar;
            IsAllday.Value = data.IsAllday;
            DateTimes.Value = new EditorScheduleTerm(startsAt, endsAt);
            // Only schedules that implement IStampSchedule carry a stamp; others leave Stamp null.
            Stamp.Value = (data as IStampSchedule)?.Stamp;
            Label.Value = data.GetLabel();
            Routine.Value = routine;
            Location.Value = data.Location;
            Comment.Value = data.Comment;
            // Replaces the empty list the property initializer created.
            AttachmentFiles = attachmentFiles;

            // Same wiring as the parameterless constructor; both copies have to stay identical or
            // loaded and new schedules behave differently.
            CanSave = Title.CombineLatest(Stamp, (title, stamp) => (title, stamp))
                           .Select(x => !string.IsNullOrEmpty(x.title) || x.stamp != null)
                           .ToReadOnlyReactiveProperty();

            Reminders = IsAllday.Select(x => x ? _alldayReminders : _scheduleReminders).Switch().ToReadOnlyReactiveProperty();
        }

        /// <summary>
        /// 全日、非全日の項目に関わらず、通常・全日のどちらかにリマインダーをセットできます
        /// </summary>
        public void UpdateReminders(IEnumerable<MarginMinutes> marginMinutes) => UpdateReminders(marginMinutes.Select(x => new ReminderSelection(x, true)).ToImmutableSortedSet());

        /// <summary>
        /// 全日、非全日の項目に関わらず、通常・全日のどちらかにリマインダーをセットできます
        /// </summary>
        public void UpdateReminders(ImmutableSortedSet<ReminderSelection> reminderSelections)
        {
            (IsAllday.Value ? _alldayReminders : _scheduleReminders).Value = reminderSelections;
        }

        /// <param name="scheduleReminders">通常の予定のリマインダー</param>
        /// <param name="alldayReminders">全日の予定のリマインダー</param>
        public void Refer(ImmutableSortedSet<ReminderSelection> scheduleReminders, ImmutableSortedSet<ReminderSelection> alldayReminders)
        {
            // Overwrites both sets regardless of IsAllday; only the one matching the current mode
            // becomes visible through Reminders.
            _scheduleReminders.Value = scheduleReminders;
            _alldayReminders.Value = alldayReminders;
        }
    }
}
