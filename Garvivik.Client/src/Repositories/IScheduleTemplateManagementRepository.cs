/*
 * Manages the set of schedule templates: reading them, keeping their ordering positions, and
 * deleting a template or its position, label or reminder, each delete stamped with the caller's
 * time.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IScheduleTemplateManagementRepository : IDbRepository, IDisposable
    {
        [NotNull]
        ScheduleTemplateDataBundle GetTemplateById(ClientScheduleTemplateId id);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<ScheduleTemplateDataBundle> GetTemplates();

        /// <summary>
        /// This may return null, so callers decide between Insert and Update based on whether a
        /// position came back.
        /// </summary>
        [CanBeNull]
        ScheduleTemplatePositionData ForceGetPositionOrNull(ClientScheduleTemplateId id);

        int? GetMaxPosition();

        void Insert([NotNull] ScheduleTemplatePositionData data);

        void Update([NotNull] ScheduleTemplatePositionData data);

        void Delete(ClientScheduleTemplateId id, JstClientDateTime now);

        /// <summary>
        /// Removes only the position record and leaves the template itself in place.
        /// </summary>
        void DeletePosition(ClientScheduleTemplateId id, JstClientDateTime now);

        void Delete(ClientScheduleTemplateLabelId id, JstClientDateTime now);

        void Delete(ClientScheduleTemplateReminderId id, JstClientDateTime now);
    }
}
