/*
 * Checks user-entered schedules and tasks before they are saved. Each check returns a LogicResult:
 * either success, or failure with a Japanese message built from display names the caller supplies.
 * ValidateSchedule and ValidateTask run their checks in a fixed order and return the first
 * failure, so only one message appears at a time. Both use ValidateText for length and line-break
 * rules and ValidateRoutine for repeat end dates. ValidateTask also opens a project repository to
 * check the project and labels against stored data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Logics;

namespace Garvivik.Client.Logics
{
    internal static class GeneralValidator
    {
        /// <summary>
        /// Applies the length rule of the chosen type, and only the Text type also forbids line
        /// breaks. A validation type with no case here passes unchecked. This method has no
        /// emptiness check of its own; ValidateRequiredText adds one.
        /// </summary>
        public static LogicResult ValidateText(string value, [NotNull] string displayName, TextValidationType validationType)
        {
            switch (validationType)
            {
                case TextValidationType.Text:

                    if (!InputValidator.FitAsText(value))
                    {
                        return LogicResult.Failure($"{displayName}が長すぎます。");
                    }

                    // A value that changes when passed through Singlize is taken to contain a line
                    // break, which single-line fields refuse.
                    if (value != value.Singlize())
                    {
                        return LogicResult.Failure($"{displayName}では改行できません。");
                    }

                    break;

                case TextValidationType.MediumText:

                    if (!InputValidator.FitAsMediumText(value))
                    {
                        return LogicResult.Failure($"{displayName}が長すぎます。");
                    }

                    break;

                case TextValidationType.LongText:

                    if (!InputValidator.FitAsLongText(value))
                    {
                        return LogicResult.Failure($"{displayName}が長すぎます。");
                    }

                    break;
            }

            return LogicResult.Success();
        }

        /// <summary>
        /// Null or empty input fails first with a "please enter" message; otherwise the same rules
        /// as ValidateText apply.
        /// </summary>
        public static LogicResult ValidateRequiredText(string value, [NotNull] string displayName, TextValidationType validationType)
        {
            if (string.IsNullOrEmpty(value))
            {
                return LogicResult.Failure($"{displayName}を入力してください。");
            }

            return ValidateText(value, displayName, validationType);
        }

        /// <summary>
        /// Runs the repeat end date check and passes its failure through unchanged; if that check
        /// passes, the routine is accepted.
        /// </summary>
        public static LogicResult ValidateRoutine(RoutineParameters routine, UserDateTime? EndsAt)
        {
            var repeatResult = ValidateRepeatEndsOn(routine, EndsAt);
            if (!repeatResult.IsSucceeded)
            {
                return repeatResult;
            }

            return LogicResult.Success();
        }

        /// <summary>
        /// Succeeds when either the repeat end date or the event end is unset, since there is
        /// nothing to compare. Otherwise it builds a date provider from the repeat settings,
        /// starting at the event's end date and bounded by the routine's finish settings, and asks
        /// for its first valid date. Getting none means the repeat end falls before the event, so
        /// the check fails. Missing repeat settings also yield no date and fail.
        /// </summary>
        public static LogicResult ValidateRepeatEndsOn(RoutineParameters routine, UserDateTime? scheduleEndsAt)
        {
            if (!routine.RepeatEndsOn.HasValue || !scheduleEndsAt.HasValue)
            {
                return LogicResult.Success();
            }

            var firstRepeatDate = routine.GetRepeatSettings()?.ToDateProvider(scheduleEndsAt.Value.Date, routine.GetFinishSettings).FirstValidDate;
            if (firstRepeatDate.HasValue)
            {
                return LogicResult.Success();
            }

            return LogicResult.Failure("繰り返し終了日をイベントより前に設定することはできません。");
        }

        /// <summary>
        /// Stops at the first failure. The order is: text rules for title, location and comment; a
        /// title unless there is a stamp; start not after end; a 20000-character comment cap;
        /// unique and valid selected reminders; routine rules when repeating; and a label for the
        /// app's own calendar type.
        /// </summary>
        public static LogicResult ValidateSchedule(ISchedule schedule, ScheduleDisplayTexts displayTexts)
        {
            var titleResult = ValidateText(schedule.Title, displayTexts.Title, TextValidationType.Text);
            if (!titleResult.IsSucceeded)
            {
                return titleResult;
            }

            var locationResult = ValidateText(schedule.Location, displayTexts.Location, TextValidationType.Text);
            if (!locationResult.IsSucceeded)
            {
                return locationResult;
            }

            var commentResult = ValidateText(schedule.Comment, displayTexts.Comment, TextValidationType.MediumText);
            if (!commentResult.IsSucceeded)
            {
                return commentResult;
            }

            // A stamp can stand in for the title, so an untitled schedule passes only when
            // HasStamp is true.
            if (!schedule.HasStamp && string.IsNullOrEmpty(schedule.Title))
            {
                return LogicResult.Failure($"{displayTexts.Title}を入力してください。");
            }
            if (schedule.StartsAt > schedule.EndsAt)
            {
                return LogicResult.Failure($"{displayTexts.StartsAt}は{displayTexts.EndsAt}より後にはできません。");
            }
            if (20000 < schedule.Comment.Length)
            {
                return LogicResult.Failure($"{displayTexts.Comment}が文字数制限を超えています。");
            }

            // Only selected reminders count. For example, selected margins 10, 10 and 30 give 3
            // items but 2 distinct values, so the schedule is rejected.
            MarginMinutes[] reminders = schedule.Reminders.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray();
            if (reminders.Length != reminders.Distinct().Count())
            {
                return LogicResult.Failure($"同じ時間に複数の{displayTexts.Reminder}は設定できません。");
            }

            // Each margin's own Validate decides, given whether the event is all-day; a single
            // failing margin rejects the whole list.
            if (reminders.Any(x => !x.Validate(schedule.IsAllday).IsSucceeded))
            {
                return LogicResult.Failure($"{displayTexts.Reminder}に使用できない値が含まれています。");
            }

            if (schedule.Routine.IsEnabled)
            {
                // For the app's own calendars a repeating event must start and end on the same day.
                if (schedule.StartsAt.Date != schedule.EndsAt.Date && schedule.CalendarType == CalendarType.Garvivik)
                {
                    return LogicResult.Failure("日付をまたぐ行動を繰り返すことはできません。");
                }

                var routineAutoReminderResult = ValidateRoutine(schedule.Routine,
                    new UserDateTime?(schedule.EndsAt));
                if (!routineAutoReminderResult.IsSucceeded)
                {
                    return routineAutoReminderResult;
                }
            }

            // Events of the app's own calendars must carry a label; other calendar types may leave it unset.
            if (schedule.CalendarType == CalendarType.Garvivik)
            {
                if (!schedule.Label.HasValue)
                {
                    return LogicResult.Failure($"{displayTexts.Label}が設定されていません。");
                }
            }

            return LogicResult.Success();
        }

        /// <summary>
        /// Follows the schedule checks with these differences: the title is always required, start
        /// and end are compared only when both are set, labels must be unique, start and end
        /// reminders are deduplicated separately, and a repeating task needs both dates on one day.
        /// The database is read only after every in-memory check has passed.
        /// </summary>
        public static LogicResult ValidateTask(ITask task, TaskDisplayTexts displayTexts)
        {
            var titleResult = ValidateText(task.Title, displayTexts.Title, TextValidationType.Text);
            if (!titleResult.IsSucceeded)
            {
                return titleResult;
            }

            var locationResult = ValidateText(task.Location, displayTexts.Location, TextValidationType.Text);
            if (!locationResult.IsSucceeded)
            {
                return locationResult;
            }

            var commentResult = ValidateText(task.Comment, displayTexts.Comment, TextValidationType.MediumText);
            if (!commentResult.IsSucceeded)
            {
                return commentResult;
            }

            if (string.IsNullOrEmpty(task.Title))
            {
                return LogicResult.Failure($"{displayTexts.Title}を入力してください。");
            }
            if (20000 < task.Comment.Length)
            {
                return LogicResult.Failure($"{displayTexts.Comment}が文字数制限を超えています。");
            }

            // A task may lack either date, so an open-ended task skips the ordering check.
            if (task.StartsAt != null && task.EndsAt != null && task.StartsAt > task.EndsAt)
            {
                return LogicResult.Failure($"{displayTexts.StartsAt}は{displayTexts.EndsAt}より後にはできません。");
            }

            if (task.Labels.Count != task.Labels.Distinct().Count())
            {
                return LogicResult.Failure($"同じ{displayTexts.Label}は複数設定できません。");
            }

            MarginMinutes[] startReminders = task.StartReminders.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray();
            MarginMinutes[] endReminders = task.EndReminders.Where(x => x.IsSelected).Select(x => x.MarginMinutes).ToArray();
            // Each list is checked on its own, so the same margin may appear once among start
            // reminders and once among end reminders.
            if (startReminders.Length != startReminders.Distinct().Count() || endReminders.Length != endReminders.Distinct().Count())
            {
                return LogicResult.Failure($"同じ時間に複数の{displayTexts.Reminder}は設定できません。");
            }

            if (startReminders.Any(x => !x.Validate(task.IsAllday).IsSucceeded)
                || endReminders.Any(x => !x.Validate(task.IsAllday).IsSucceeded))
            {
                return LogicResult.Failure($"{displayTexts.Reminder}に使用できない値が含まれています。");
            }

            if (task.Routine.IsEnabled)
            {
                // Repeating requires both dates; this guard is what lets the .Value reads below
                // proceed without null.
                if (task.StartsAt == null || task.EndsAt == null)
                {
                    return LogicResult.Failure("日付のない行動を繰り返すことはできません。");
                }

                if (task.StartsAt.Value.Date != task.EndsAt.Value.Date)
                {
                    return LogicResult.Failure("日付をまたぐ行動を繰り返すことはできません。");
                }

                var routineAutoReminderResult = ValidateRoutine(task.Routine, task.EndsAt);
                if (!routineAutoReminderResult.IsSucceeded)
                {
                    return routineAutoReminderResult;
                }
            }

            // The using block disposes the repository on every exit, including the early failure
            // returns inside it.
            using (var repository = DbRepositories.ProjectList())
            {
                var project = repository.GetProjectByIdOrNull(task.Project);
                // An unknown project id, or a project that has a finish time, is refused.
                if (project == null || project.FinishedAt != null)
                {
                    return LogicResult.Failure($"この{displayTexts.Project}は設定できません。");
                }

                // Collects into a set the global label ids of every label returned by
                // GetProjectLabels; each label on the task must be among them.
                var labels = repository.GetProjectLabels()
                    .Select(x => x.LabelDefinition.ProjectGlobalLabelDefinitionId)
                    .ToHashSet();
                if (task.Labels.Any(x => !labels.Contains(x)))
                {
                    return LogicResult.Failure($"この{displayTexts.Label}は設定できません。");
                }
            }
            return LogicResult.Success();
        }

        public interface ISchedule
        {
            CalendarType CalendarType { get; }
            string Title { get; }
            bool IsAllday { get; }
            UserDateTime StartsAt { get; }
            UserDateTime EndsAt { get; }
            ClientCalendarLabelDefinitionId? Label { get; }
            IReadOnlyCollection<ReminderSelection> Reminders { get; }
            RoutineParameters Routine { get; }
            string Location { get; }
            string Comment { get; }
            bool HasStamp { get; }
        }

        /// <summary>
        /// StartsAt and EndsAt are nullable here, unlike on ISchedule, because a task may have no
        /// dates.
        /// </summary>
        public interface ITask
        {
            string Title { get; }
            bool IsAllday { get; }
            UserDateTime? StartsAt { get; }
            UserDateTime? EndsAt { get; }
            ClientProjectId Project { get; }
            IReadOnlyCollection<ClientProjectGlobalLabelDefinitionId> Labels { get; }
            IReadOnlyCollection<ReminderSelection> StartReminders { get; }
            IReadOnlyCollection<ReminderSelection> EndReminders { get; }
            RoutineParameters Routine { get; }
            string Location { get; }
            string Comment { get; }
        }
    }
}
