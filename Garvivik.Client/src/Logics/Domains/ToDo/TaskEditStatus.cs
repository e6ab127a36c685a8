/*
 * Holds the editable state of one task as reactive properties and shows that state to a general
 * validator and to calendar-item creation through explicit interface members that read the current
 * values on each access. Constructors seed the state from a calendar item editor, a date, a
 * project/label/date choice, or existing task data. The three data-based constructors share a
 * private constructor that rebuilds all-day terms. Reminders live in four backing properties split
 * by start/end and scheduled/all-day. StartReminders and EndReminders follow whichever pair
 * IsAllday picks, and the update methods write to the pair chosen at call time, so IsAllday must
 * be set first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.ToDo
{
	class TaskEditStatus :
		GeneralValidator.ITask,
		ICalendarItemCreationStatus
	{
		/// <summary>
		/// Scheduled and all-day selections are kept apart, so toggling IsAllday shows the other
		/// mode's set without losing what was chosen in this one.
		/// </summary>
		readonly ReactiveProperty<ImmutableSortedSet<ReminderSelection>>
			_scheduleStartReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>(),
			_scheduleEndReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>(),
			_alldayStartReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>(),
			_alldayEndReminders = new ReactiveProperty<ImmutableSortedSet<ReminderSelection>>();

		[NotNull] public ReactiveProperty<string> Title { get; } = new ReactiveProperty<string>("");
		[NotNull] public ReactiveProperty<bool> IsStarred { get; } = new ReactiveProperty<bool>();
		[NotNull] public ReactiveProperty<bool> HasFinished { get; } = new ReactiveProperty<bool>();
		[NotNull] public ReactiveProperty<GarvivikProjectInfo> Project { get; } = new ReactiveProperty<GarvivikProjectInfo>();
		[NotNull] public ReactiveProperty<bool> IsAllday { get; } = new ReactiveProperty<bool>();
		[NotNull] public ReactiveProperty<TaskTerm> DateTimes { get; } = new ReactiveProperty<TaskTerm>();

		[NotNull]
		public ReactiveProperty<IReadOnlyCollection<ProjectLabel>> Labels { get; } =
			new ReactiveProperty<IReadOnlyCollection<ProjectLabel>>(Array.Empty<ProjectLabel>());

		/// <summary>
		/// Tracks Title: for example "" gives false and "a" gives true.
		/// </summary>
		[NotNull] public IReadOnlyReactiveProperty<bool> CanSave { get; }
		[NotNull] public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> StartReminders { get; }
		[NotNull] public IReadOnlyReactiveProperty<ImmutableSortedSet<ReminderSelection>> EndReminders { get; }
		/// <summary>
		/// Each of these explicit members reads Value when called, so callers see the state as it
		/// is at that moment, not a copy taken earlier.
		/// </summary>
		string GeneralValidator.ITask.Title => Title.Value;
		bool GeneralValidator.ITask.IsAllday => IsAllday.Value;
		UserDateTime? GeneralValidator.ITask.StartsAt => DateTimes.Value.StartsAt;
		UserDateTime? GeneralValidator.ITask.EndsAt => DateTimes.Value.EndsAt;
		ClientProjectId GeneralValidator.ITask.Project => Project.Value.Id;

		/// <summary>
		/// Projects labels to their ids into a new array on every access.
		/// </summary>
		IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> GeneralValidator.ITask.Labels
			=> Labels.Value.Select(x => x.Id).ToArray();

		IReadOnlyCollection<ReminderSelection> GeneralValidator.ITask.StartReminders => StartReminders.Value;
		IReadOnlyCollection<ReminderSelection> GeneralValidator.ITask.EndReminders => EndReminders.Value;
		RoutineParameters GeneralValidator.ITask.Routine => Routine.Value;
		string GeneralValidator.ITask.Location => Location.Value;
		string GeneralValidator.ITask.Comment => Comment.Value;
		string ICalendarItemCreationStatus.Title => Title.Value;
		string ICalendarItemCreationStatus.Location => Location.Value;
		string ICalendarItemCreationStatus.Comment => Comment.Value;
		bool ICalendarItemCreationStatus.IsAllday => IsAllday.Value;

		/// <summary>
		/// Calendar creation needs both ends of the term, so a missing start or end throws here,
		/// while the validator members above accept null.
		/// </summary>
		UserDateTime ICalendarItemCreationStatus.StartsAt => DateTimes.Value.StartsAt
			?? throw new InvalidOperationException();

		UserDateTime ICalendarItemCreationStatus.EndsAt => DateTimes.Value.EndsAt
			?? throw new InvalidOperationException();

		// ICalendarItemCreationStatus interfaceを提供する上で無駄にreactivepropertyにするのは避けた
		ImmutableSortedSet<ReminderSelection> ICalendarItemCreationStatus.ScheduleReminders =>
			_scheduleStartReminders.Value;

		/// <summary>
		/// Only the start-reminder sets are passed on for calendar creation; the end sets are not
		/// used by this interface.
		/// </summary>
		ImmutableSortedSet<ReminderSelection> ICalendarItemCreationStatus.AlldayReminders =>
			_alldayStartReminders.Value;

		RoutineParameters ICalendarItemCreationStatus.Routine =>
			Routine.Value;

		[NotNull] public ReactiveProperty<RoutineParameters> Routine { get; } =
			new ReactiveProperty<RoutineParameters>(RoutineParameters.Disable);

		[NotNull] public ReactiveProperty<string> Location { get; } = new ReactiveProperty<string>("");
		[NotNull] public ReactiveProperty<string> Comment { get; } = new ReactiveProperty<string>("");
		public IList<IAttachmentFile> AttachmentFiles { get; } = new List<IAttachmentFile>();

		public TaskEditStatus()
		{
			CanSave = Title.Select(x => !string.IsNullOrEmpty(x)).ToReadOnlyReactiveProperty();
			// The backing sets start empty before the Switch pipelines below are built, so each
			// mode begins with an empty selection.
			_scheduleStartReminders.Value =
				ImmutableSortedSet.Create<ReminderSelection>();

			_scheduleEndReminders.Value =
				ImmutableSortedSet.Create<ReminderSelection>();

			_alldayStartReminders.Value =
				ImmutableSortedSet.Create<ReminderSelection>();

			_alldayEndReminders.Value =
				ImmutableSortedSet.Create<ReminderSelection>();

			// Select picks a backing property for each IsAllday value and Switch follows only the
			// latest one; setting IsAllday to true shows the all-day set while the scheduled set
			// keeps its values.
			StartReminders = IsAllday
				.Select(x => x ? _alldayStartReminders : _scheduleStartReminders)
				.Switch()
				.ToReadOnlyReactiveProperty();

			EndReminders = IsAllday
				.Select(x => x ? _alldayEndReminders : _scheduleEndReminders)
				.Switch()
				.ToReadOnlyReactiveProperty();
		}

		public TaskEditStatus(
			[NotNull] ICalendarItemEditor source)
			: this()
		{
			// Copies only start reminders from the editor status, written directly into both
			// backing sets whatever IsAllday is; the end sets stay empty.
			var status = source.Status;
			_scheduleStartReminders.Value = status.ScheduleReminders;
			_alldayStartReminders.Value = status.AlldayReminders;
			Title.Value = status.Title;
			Location.Value = status.Location;
			Comment.Value = status.Comment;
			DateTimes.Value = new TaskTerm(status.StartsAt, status.EndsAt);
			IsAllday.Value = status.IsAllday;
			Routine.Value = status.Routine;
			AttachmentFiles.AddRange(status.AttachmentFiles);
		}

		/// <summary>
		/// Starts a scheduled task on the given date from the next hour, placed in the inbox
		/// project.
		/// </summary>
		public TaskEditStatus([NotNull] UserDate date)
			: this()
		{
			IsAllday.Value = false;
			DateTimes.Value = TaskTerm.FromNextHour(date);
			Project.Value = GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject;
		}

		public TaskEditStatus(
			ClientProjectId? projectId,
			ClientProjectGlobalLabelDefinitionId? labelId,
			UserDate? date,
			bool isStarred)
			: this()
		{
			// An unknown or null project id falls back to the inbox project.
			var projectInfo = projectId == null
				? null
				: GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos
					.GetValueOrDefault(projectId.Value);

			projectInfo ??= GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject;

			// Wraps the single label id in a sequence; a label that cannot be found is dropped,
			// leaving the labels empty.
			var labels = labelId != null
				? EnumerableEx.Return(labelId.Value)
					.Select(x => GarvivikApplication.Current.Calendar.CalendarSetItems.ProjectLabels.GetValueOrDefault(x))
					.WhereNotNull()
					.ToArray()
				: Array.Empty<ProjectLabel>();

			// With no date the task becomes all-day with an empty term; with a date it is
			// scheduled from the next hour.
			IsAllday.Value = date == null;

			DateTimes.Value = date == null ? new TaskTerm(null, null) : TaskTerm.FromNextHour(date.Value);
			IsStarred.Value = isStarred;
			Project.Value = projectInfo;
			Labels.Value = labels;
		}

		/// <summary>
		/// A plain task has no routine, so routine parameters are set to Disable.
		/// </summary>
		public TaskEditStatus(
			[NotNull] TaskBase data,
			[NotNull] Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
			: this(
				data,
				data.IsAllday,
				new TaskTerm(data.StartsAt, data.EndsAt),
				data.StartReminders,
				data.EndReminders,
				RoutineParameters.Disable,
				EditorHelper.Convert(attachmentFileFactory, data.Images))
		{
		}

		public TaskEditStatus(
			[NotNull] RoutineTaskItem data,
			[NotNull] Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
			: this(
				data,
				data.IsAllday,
				new TaskTerm(data.Term.StartsAt, data.Term.EndsAt),
				data.StartReminders,
				data.EndReminders,
				data.GetRoutineParameters(),
				EditorHelper.Convert(attachmentFileFactory, data.Images))
		{
		}

		public TaskEditStatus(
			[NotNull] AnomalyTask data,
			[NotNull] Func<AttachmentFileListItem, IAttachmentFile> attachmentFileFactory)
			: this(
				data,
				data.IsAllday,
				new TaskTerm(data.Term.StartsAt, data.Term.EndsAt),
				data.StartReminders,
				data.EndReminders,
				data.GetRoutineParameters(),
				EditorHelper.Convert(attachmentFileFactory, data.Images))
		{
		}

		/// <summary>
		/// Shared setup for tasks built from existing data; fields are assigned in an order the
		/// reminder updates depend on.
		/// </summary>
		TaskEditStatus(
			[NotNull] ITask data,
			bool isAllday,
			TaskTerm term,
			IEnumerable<MarginMinutes> startReminders,
			IEnumerable<MarginMinutes> endReminders,
			RoutineParameters routineParameters,
			IList<IAttachmentFile> attachmentFiles)
			: this()
		{
			var startsAt = term.StartsAt;
			var endsAt = term.EndsAt;

			// Scheduled terms are used as given; for all-day tasks only the dates are kept and a
			// term is rebuilt around the current user time.
			if (isAllday)
			{
				// documentにはallday-taskはscheduled-taskから日時情報を捨てたものだとあるが一応変換処理を用意する
				var now = GarvivikApplication.Current.Clock.Now();

				(startsAt, endsAt) = DateTimeUtil.NextHourInDay(
					startsAt?.Date,
					endsAt?.Date,
					now.UserTime);
			}

			Title.Value = data.Title;
			IsStarred.Value = data.IsStarred;
			HasFinished.Value = data.HasFinished;
			Project.Value = data.Project;
			// Must come before the reminder updates below, which write into the backing pair that
			// IsAllday selects; moving it after them would put all-day reminders in the scheduled
			// sets.
			IsAllday.Value = isAllday;
			DateTimes.Value = new TaskTerm(startsAt, endsAt);
			Labels.Value = data.GetLabels();
			Location.Value = data.Location;
			Comment.Value = data.Comment;
			UpdateStartReminders(startReminders);
			UpdateEndReminders(endReminders);
			Routine.Value = routineParameters;
			// Replaces the empty list from the property initializer with the caller's list, which
			// is held as passed in.
			AttachmentFiles = attachmentFiles;
		}

		/// <summary>
		/// An id with no matching project is ignored and the current project stays.
		/// </summary>
		public void UpdateProject(ClientProjectId projectId)
		{
			var projectDefinition = GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos
				.GetValueOrDefault(projectId);

			if (projectDefinition == null)
				return;

			Project.Value = projectDefinition;
		}

		/// <summary>
		/// Ids without a matching label are dropped; an empty input clears the labels.
		/// </summary>
		public void UpdateLabels(IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> labelDefinitionIds)
		{
			Labels.Value = labelDefinitionIds
				.Select(x => GarvivikApplication.Current.Calendar.CalendarSetItems.ProjectLabels.GetValueOrDefault(x))
				.WhereNotNull()
				.ToArray();
		}

		/// <summary>
		/// Each margin becomes a selection flagged true; entries the set's ordering treats as equal
		/// collapse into one.
		/// </summary>
		public void UpdateStartReminders(IEnumerable<MarginMinutes> marginMinutes)
		{
			UpdateStartReminders(marginMinutes.Select(x => new ReminderSelection(x, true)).ToImmutableSortedSet());
		}

		public void UpdateStartReminders(ImmutableSortedSet<ReminderSelection> reminderSelections)
		{
			// The target depends on IsAllday at call time; changing IsAllday later does not move
			// entries already written.
			var target = IsAllday.Value ? _alldayStartReminders : _scheduleStartReminders;
			target.Value = reminderSelections;
		}

		public void UpdateEndReminders(IEnumerable<MarginMinutes> marginMinutes)
		{
			UpdateEndReminders(marginMinutes.Select(x => new ReminderSelection(x, true)).ToImmutableSortedSet());
		}

		public void UpdateEndReminders(ImmutableSortedSet<ReminderSelection> reminderSelections)
		{
			var target = IsAllday.Value ? _alldayEndReminders : _scheduleEndReminders;
			target.Value = reminderSelections;
		}

		/// <summary>
		/// Overwrites both start-reminder sets at once, whatever IsAllday is; the end-reminder sets
		/// are left unchanged.
		/// </summary>
		public void Refer(
			ImmutableSortedSet<ReminderSelection> scheduleReminders,
			ImmutableSortedSet<ReminderSelection> alldayReminders)
		{
			_scheduleStartReminders.Value = scheduleReminders;
			_alldayStartReminders.Value = alldayReminders;
		}
	}
}
