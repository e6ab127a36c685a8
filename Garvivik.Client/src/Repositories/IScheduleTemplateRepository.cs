/*
 * Offers read-only access to schedule templates: one by id, all of them, and the highest stored
 * position, which may be null.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IScheduleTemplateRepository : IDbRepository, IDisposable
    {
        [NotNull]
        ScheduleTemplateDataBundle GetTemplate(ClientScheduleTemplateId id);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<ScheduleTemplateDataBundle> GetTemplates();

        int? GetMaxPosition();
    }
}
