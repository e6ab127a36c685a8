/*
 * Provides diary entries for a date range through the shared calendar object pool. It keeps no
 * per-set state, so it has nothing to reload.
 */
using System.Collections.Generic;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 日報を取得する。
    /// </summary>
    internal class GarvivikDiaryItemProvider : ICalendarItemProvider
    {
        private readonly CalendarObjectPool _pool;

        public GarvivikDiaryItemProvider(CalendarObjectPool pool)
        {
            _pool = pool;
        }

        /// <summary>
        /// Nothing is cached here, so the calendar set id is ignored.
        /// </summary>
        public void Reload(ClientCalendarSetId calendarSetId)
        {
        }

        public IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession)
        {
            using (profilerSession?.Profile("Diary.GetCalendarItems", ProfilerCategory.Logics))
            {
                // Every call queries afresh through the pool. No filtering by calendar set or
                // source happens here.
                return Diary.GetMany(fromDate, toDate, _pool, true, profilerSession);
            }
        }
    }
}
