/*
 * Bundles the display texts and external schedule creators that CalendarItemEditor.Create hands to
 * both the schedule and the task editor. Both sets of texts are exposed through explicit interface
 * implementations, so each editor reads its own DisplayTexts through the same member name.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains
{
    public class CalendarItemCreationParameters : CalendarItemEditor.ICreationParameters
    {
        /// <summary>
        /// Always true for this parameter set.
        /// </summary>
        public bool CallFromCalendar => true;
        [NotNull] private readonly ScheduleDisplayTexts _scheduleDisplayTexts;
        ScheduleDisplayTexts ScheduleEditor.IParameters.DisplayTexts => _scheduleDisplayTexts;
        [NotNull] private readonly TaskDisplayTexts _taskDisplayTexts;
        TaskDisplayTexts TaskEditor.IParameters.DisplayTexts => _taskDisplayTexts;
        /// <summary>
        /// Keyed by external calendar type; the constructor stores the caller's dictionary as
        /// given.
        /// </summary>
        [NotNull] public IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> ExternalScheduleEditors { get; }

        public CalendarItemCreationParameters(
            [NotNull] ScheduleDisplayTexts scheduleDisplayTexts,
            [NotNull] TaskDisplayTexts taskDisplayTexts,
            [NotNull] IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> externalScheduleEditors)
        {
            _scheduleDisplayTexts = scheduleDisplayTexts;
            _taskDisplayTexts = taskDisplayTexts;
            ExternalScheduleEditors = externalScheduleEditors;
        }
    }
}
