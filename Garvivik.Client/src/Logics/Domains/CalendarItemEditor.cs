/*
 * Keeps a schedule editor and a task editor for one new item and tracks which kind (schedule, task
 * or stamp) is selected. Create builds the list of targets, picks the starting kind, and builds
 * the task editor from the schedule editor's state. Switch copies the current editor's values into
 * the other editor before changing the selection. The selection is stored in preferences as the
 * latest kind only when every kind is available and saving was allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains
{
    public class CalendarItemEditor
    {
        [NotNull] public ScheduleEditor Schedule { get; }
        [NotNull] public TaskEditor Task { get; }
        [NotNull, ItemNotNull] public IReadOnlyCollection<CalendarItemCreationType> AvailableTargets { get; }

        private readonly ReactiveProperty<CalendarItemCreationType> _current;

        private readonly bool _needsToSaveLatestType;

        private CalendarItemEditor(ScheduleEditor scheduleEditor, TaskEditor taskEditor,
            [NotNull] IReadOnlyCollection<CalendarItemCreationType> availableTargets,
            CalendarItemCreationType initial, bool saveLatestTypeIfPossible = true)
        {
            // Create always meets this precondition, because the starting kind is Schedule or a
            // stored kind already found in the list.
            if (!availableTargets.Contains(initial)) throw new InvalidOperationException();

            Schedule = scheduleEditor;
            Task = taskEditor;
            AvailableTargets = availableTargets;
            _current = new ReactiveProperty<CalendarItemCreationType>(initial);

            // The targets are sorted and compared with the full enum sequence. A list holding only
            // Schedule and Task cannot match a sequence that also contains Stamp, so saving stays
            // off.
            _needsToSaveLatestType = saveLatestTypeIfPossible &&
                                     availableTargets.OrderBy(x => x).SequenceEqual(EnumUtil.GetValues<CalendarItemCreationType>());
            // The starting kind is saved at once, not only after the user switches.
            if (_needsToSaveLatestType) SetLatestCreationItemType(initial);
        }

        public IReadOnlyReactiveProperty<CalendarItemCreationType> Current => _current;

        /// <summary>
        /// Does nothing for a target that is unavailable or already selected. Leaving Stamp copies
        /// nothing; leaving Schedule or Task copies its values into the other editor.
        /// </summary>
        public void Switch(CalendarItemCreationType dst)
        {
            if (!AvailableTargets.Contains(dst)) return;

            var current = _current.Value;
            if (current == dst) return;

            switch (current)
            {
                case CalendarItemCreationType.Schedule:
                    // A missing editor returns before the selection changes, so Current keeps its
                    // old value.
                    if (Schedule == null) return;
                    if (Task == null) return;

                    Task.CopyFrom(Schedule);
                    break;

                case CalendarItemCreationType.Task:
                    if (Schedule == null) return;
                    if (Task == null) return;

                    Schedule.CopyFrom(Task);
                    break;
            }

            _current.Value = dst;

            // Stores the new kind so the next Latest creation reopens on it.
            if (_needsToSaveLatestType) SetLatestCreationItemType(dst);
        }

        private static CalendarItemCreationType GetLatestCreationItemType()
        {
            // Schedule is passed as the default value.
            return PreferencesStorage.GetLatestCreationItemType(GarvivikApplication.Current.PreferencesStorage,
                CalendarItemCreationType.Schedule);
        }

        private static void SetLatestCreationItemType(CalendarItemCreationType latest)
        {
            PreferencesStorage.SetLatestCreationItemType(GarvivikApplication.Current.PreferencesStorage, latest);
        }

        public static CalendarItemEditor Create(CalendarItemCreation creation,
            ICreationParameters parameters)
        {
            var available = new List<CalendarItemCreationType>
            {
                CalendarItemCreationType.Schedule,
                CalendarItemCreationType.Task,
            };
            // Both Available and AvailableWithoutSaving add the Stamp target.
            if (creation.IsStampAvailable != CalendarItemCreation.StampAvailability.Unavailable)
                available.Add(CalendarItemCreationType.Stamp);

            var current = CalendarItemCreationType.Schedule;
            if (creation.Type == CalendarItemCreation.CreationType.Latest)
            {
                var latest = GetLatestCreationItemType();
                // Example: if the stored kind is Stamp but stamps are Unavailable, Stamp is not in
                // the list and the editor starts on Schedule.
                if (available.Contains(latest)) current = latest;
            }

            var schedule = ScheduleEditor.Create(creation.IsAllday, creation.Term, parameters);
            // The task editor's status is built from the schedule editor just created.
            var task = TaskEditor.Create(new TaskEditStatus(schedule), parameters);

            // Only Available allows the chosen kind to be saved; AvailableWithoutSaving passes
            // false.
            return new CalendarItemEditor(schedule, task, available, current, creation.IsStampAvailable == CalendarItemCreation.StampAvailability.Available);
        }

        #region parameters

        /// <summary>
        /// Combines both editors' creation parameters so one object can be passed to both Create
        /// methods.
        /// </summary>
        public interface ICreationParameters : ScheduleEditor.ICreationParameters, TaskEditor.ICreationParameters
        {
        }

        #endregion
    }
}
