/*
 * Reads and deletes two separate kinds of schedule history, calendar and external. Each kind has
 * its own id type, data type, single lookup, full listing and timestamped delete.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IScheduleHistoryRepository : IDbRepository, IDisposable
    {
        [NotNull]
        CalendarScheduleHistoryDataBundle GetHistory(ClientUserScheduleHistoryId id);

        /// <summary>
        /// External histories do not come as a bundle, unlike calendar histories.
        /// </summary>
        [NotNull]
        UserExternalScheduleHistoryData GetExternalHistory(ClientUserExternalScheduleHistoryId id);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<CalendarScheduleHistoryDataBundle> GetHistories();

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserExternalScheduleHistoryData> GetExternalHistories();

        void Delete(ClientUserScheduleHistoryId id, JstClientDateTime now);

        void Delete(ClientUserExternalScheduleHistoryId id, JstClientDateTime now);
    }
}
