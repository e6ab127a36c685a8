/*
 * Backs editing a schedule template. It loads a template bundle, reads the highest stored
 * position, and inserts or updates the template with its label, reminder and position parts.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IScheduleTemplateEditRepository : IDbRepository, IDisposable
    {
        [NotNull]
        ScheduleTemplateDataBundle GetTemplateFromId(ClientScheduleTemplateId id);

        /// <summary>
        /// The result is nullable, so callers must handle null before deriving a new position from
        /// it.
        /// </summary>
        int? GetMaxPosition();

        /// <summary>
        /// Only this insert returns an id, so the template must be inserted before the parts that
        /// refer to it.
        /// </summary>
        [NotNull]
        ClientScheduleTemplateId Insert([NotNull] ScheduleTemplateData data);

        void Insert([NotNull] ScheduleTemplatePositionData data);

        void Insert([NotNull] ScheduleTemplateLabelData data);

        void Insert([NotNull] ScheduleTemplateReminderData data);

        void Update([NotNull] ScheduleTemplateData data);

        void Update([NotNull] ScheduleTemplateLabelData data);

        void Update([NotNull] ScheduleTemplateReminderData data);

        void Delete(ClientScheduleTemplateReminderId id, JstClientDateTime now);
    }
}
