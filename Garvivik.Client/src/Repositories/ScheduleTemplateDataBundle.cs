/*
 * Read-only bundle of a schedule template with its position, labels and reminders, all stored by
 * the constructor as passed.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public class ScheduleTemplateDataBundle
    {
        public ScheduleTemplateDataBundle([NotNull] ScheduleTemplateData template, ScheduleTemplatePositionData position, [NotNull] IReadOnlyList<ScheduleTemplateLabelData> labels, [NotNull] IReadOnlyList<ScheduleTemplateReminderData> reminders)
        {
            Template = template;
            Position = position;
            Labels = labels;
            Reminders = reminders;
        }

        [NotNull]
        public ScheduleTemplateData Template { get; }

        /// <summary>
        /// The only member without a NotNull annotation, so a template may come without a position.
        /// </summary>
        public ScheduleTemplatePositionData Position { get; }

        [NotNull]
        public IReadOnlyList<ScheduleTemplateLabelData> Labels { get; }

        [NotNull]
        public IReadOnlyList<ScheduleTemplateReminderData> Reminders { get; }
    }
}
