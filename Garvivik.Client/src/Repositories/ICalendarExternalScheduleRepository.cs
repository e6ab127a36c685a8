/*
 * History records for external schedules, looked up by calendar type, calendar id and identifier
 * string; the lookup may return null, the full list is NotNull, and delete takes a timestamp.
 */
using System;
using System.Collections.Generic;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface ICalendarExternalScheduleRepository : IDbRepository, System.IDisposable
    {
        UserExternalScheduleHistoryData GetHistoryOrNull(ExternalCalendarType calendarType, ClientExternalCalendarId externalCalendarId, string identifier);
        [NotNull] IReadOnlyList<UserExternalScheduleHistoryData> GetHistories();
        void Insert(UserExternalScheduleHistoryData data);
        void Update(UserExternalScheduleHistoryData data);
        void Delete(ClientUserExternalScheduleHistoryId id, JstClientDateTime now);
    }
}
