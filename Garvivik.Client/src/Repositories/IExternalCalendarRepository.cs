/*
 * Lists the external calendars of a given type and inserts new ones, under the transaction and
 * disposal contract of IDbRepository.
 */
using System.Collections.Generic;
using Garvivik.Client.Data;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public interface IExternalCalendarRepository : IDbRepository
    {
        IReadOnlyList<ExternalCalendarData> GetExternalCalendars(ExternalCalendarType type);

        void Insert(ExternalCalendarData data);
    }
}
