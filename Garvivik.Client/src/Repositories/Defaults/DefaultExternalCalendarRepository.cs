/*
 * Lists and inserts external calendar records through IExternalCalendarRepository. The list is
 * filtered by calendar type and copied into an array, and inserts are forwarded to InsertData on
 * DefaultDbRepositoryBase.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultExternalCalendarRepository : DefaultDbRepositoryBase, IExternalCalendarRepository
    {
        public DefaultExternalCalendarRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public IReadOnlyList<ExternalCalendarData> GetExternalCalendars(ExternalCalendarType type)
        {
            return (from x in EnumerateExternalCalendarDataByCalendarType(type) select x).ToArray();
        }

        public void Insert(ExternalCalendarData data)
        {
            InsertData(data);
        }
    }
}
