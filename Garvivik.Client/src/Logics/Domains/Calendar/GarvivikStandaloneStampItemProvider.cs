/*
 * Provides standalone stamps for a date range through the shared calendar object pool. It keeps no
 * per-set state.
 */
using System.Collections.Generic;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 単体のスタンプの一覧を提供する。
    /// </summary>
    internal class GarvivikStandaloneStampItemProvider : ICalendarItemProvider
    {
        private readonly CalendarObjectPool _pool;

        public GarvivikStandaloneStampItemProvider(CalendarObjectPool pool)
        {
            _pool = pool;
        }

        /// <summary>
        /// Nothing is cached here, so the calendar set id is unused.
        /// </summary>
        public void Reload(ClientCalendarSetId calendarSetId)
        {
        }

        public IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession)
        {
            using (profilerSession?.Profile("StandaloneStamp.GetCalendarItems", ProfilerCategory.Logics))
            {
                // The stamps are queried afresh on every call. No filtering by calendar set
                // happens here.
                return StandaloneStamp.GetMany(fromDate, toDate, _pool, true, profilerSession);
            }
        }
    }
}
