/*
 * Gives holiday dates the Sunday text color and returns null for all other dates. Refresh rebuilds
 * the holiday set from every schedule in holiday-type read-only calendars. It then subscribes to
 * the read-only schedule repository so the set is rebuilt on the task pool whenever that
 * repository emits. Until Refresh runs, the set is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Realms;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class HolidayDayColorProvider : IDayColorProvider
    {
        /// <summary>
        /// Each new subscription assigned here disposes the previous one, so calling Refresh
        /// repeatedly leaves only one listener.
        /// </summary>
        private readonly SerialDisposable _listener = new SerialDisposable();
        /// <summary>
        /// Replaced as a whole set, never changed in place, so lookups see either the old set or
        /// the new one.
        /// </summary>
        private HashSet<UserDate> _holidays = new HashSet<UserDate>();

        public Color? GetTextColorFor(UserDate date)
        {
            if (!_holidays.Contains(date)) return null;
            return KnownColors.Sunday;
        }

        public void Refresh()
        {
            RefreshCore();
            // Runs RefreshCore once synchronously, then again on TaskPoolScheduler after each
            // emission that the subscription lets through.
            _listener.Disposable = GarvivikApplication.Current.Repositories.Master.ReadOnlySchedulesById
                .SkipLatestValueOnSubscribe().ObserveOn(TaskPoolScheduler.Default).Subscribe(_ => RefreshCore());
            return;

            void RefreshCore()
            {
                var h = GarvivikApplication.Current.Calendar.CalendarSetItems.GetSources<ReadOnlyCalendarId, GarvivikReadOnlyCalendarInfo>().Values.Where(x => x.CalendarType == ReadOnlyCalendarType.Holiday).SelectMany(x => ReadOnlySchedule.GetAll(x.Id)).ToList();
                // Every date in each holiday's term is added, so a holiday spanning three days
                // marks all three.
                var holidays = h.SelectMany(x => x.Term.Dates).ToHashSet();
                // use Interlocked to preserve avoiding the instance was created and initialized at the same time of assignment.
                Interlocked.Exchange(ref _holidays, holidays);
            }
        }

        /// <summary>
        /// Ends the repository subscription. The current holiday set is kept.
        /// </summary>
        public void Dispose()
        {
            _listener.Dispose();
        }
    }
}
