/*
 * Keeps the item sources of one calendar set in a dictionary keyed by source id, guarded by a
 * reader-writer lock, together with a lazily built sorted array of the same sources. Reload swaps
 * in everything that ReloadCore returns and records the calendar set id. UpdateSettings persists
 * through SaveSettings and replaces one entry. Both clear the sorted cache, so the next
 * GetOrderedSources call sorts again. Subclasses supply ReloadCore, SaveSettings and
 * GetCalendarItems. Reload has to run before UpdateSettings can change anything, because only
 * loaded ids are accepted and the stored calendar set id is passed to SaveSettings.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Threading;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public abstract class ComplexCalendarItemProviderBase<TId, TSource> : IComplexCalendarItemProvider
        where TId : struct, IObjectId<long> where TSource : class, ICalendarItemSource<TId>, IComparable<TSource>
    {
        /// <summary>
        /// Keyed by each source's Id. If ReloadCore returns two sources with the same Id, the later
        /// one overwrites the earlier.
        /// </summary>
        private readonly Dictionary<TId, TSource> _sources;
        private readonly ReaderWriterLockSlim _sourceLock = new ReaderWriterLockSlim();
        private ClientCalendarSetId _calendarSetId;
        /// <summary>
        /// Sorted view of the values of _sources. Null means it must be rebuilt on the next
        /// GetOrderedSources call.
        /// </summary>
        private ICalendarItemSource[] _orderedSources;

        protected ComplexCalendarItemProviderBase()
        {
            _sources = new Dictionary<TId, TSource>();
        }

        public void Reload(ClientCalendarSetId calendarSetId)
        {
            using (_sourceLock.WriteLock())
            {
                // The cache is cleared inside the same WriteLock scope that rebuilds the
                // dictionary, so it is emptied before the new sources go in.
                InvalidateOrderedSourceCache();
                _calendarSetId = calendarSetId;
                _sources.Clear();
                foreach (var source in ReloadCore(calendarSetId)) _sources[source.Id] = source;
            }
        }

        /// <summary>
        /// Returns null without saving when the source's Id is not in the loaded set. Otherwise the
        /// source returned by SaveSettings replaces the stored entry and is the one handed back.
        /// </summary>
        public TSource UpdateSettings(TSource source, CalendarItemSourceSettings settings)
        {
            using (_sourceLock.WriteLock())
            {
                if (!_sources.ContainsKey(source.Id)) return null;

                var res = SaveSettings(_calendarSetId, source, settings);
                _sources[source.Id] = res;
                InvalidateOrderedSourceCache();
                return res;
            }
        }

        /// <summary>
        /// Works on the Sources snapshot rather than the live dictionary, then keeps only the
        /// sources whose settings are visible.
        /// </summary>
        protected virtual IReadOnlyList<TSource> GetTargetedSources() =>
            Sources.Values.Where(x => x.Settings.IsVisible).ToArray();

        protected abstract IReadOnlyCollection<TSource> ReloadCore(ClientCalendarSetId calendarSetId);

        protected abstract TSource SaveSettings(ClientCalendarSetId calendarSetId, TSource source,
            CalendarItemSourceSettings settings);

        public abstract IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate,
            IProfilerSession profilerSession);

        /// <summary>
        /// Each read copies the dictionary under the read lock, so callers can iterate the result
        /// after the lock is released.
        /// </summary>
        public IReadOnlyDictionary<TId, TSource> Sources =>
            _sourceLock.WithReadLock(() => _sources.ToDictionary(x => x.Key, x => x.Value));

        Type IComplexCalendarItemProvider.SourceType => typeof(TSource);
        Type IComplexCalendarItemProvider.IdType => typeof(TId);

        /// <summary>
        /// Wraps _sources itself, not a copy. Later Reload or UpdateSettings changes therefore show
        /// through the returned view.
        /// </summary>
        IDictionary IComplexCalendarItemProvider.GetSourcesWithId() => _sourceLock.WithReadLock(() =>
            new ReadOnlyDictionary<TId, TSource>(_sources)
        );

        private void InvalidateOrderedSourceCache()
        {
            _orderedSources = null;
        }

        IReadOnlyList<ICalendarItemSource> IComplexCalendarItemProvider.GetOrderedSources()
        {
            // A non-null cache is returned as is until Reload or UpdateSettings clears it.
            if (_orderedSources != null) return _orderedSources;
            var sources = Sources.Values.Cast<ICalendarItemSource>().ToArray();
            // The casts back to TSource hold because every stored value is a TSource. The order
            // comes from TSource's own CompareTo.
            Array.Sort(sources, (x, y) => ((TSource) x).CompareTo((TSource) y));
            _orderedSources = sources;
            return sources;
        }


        ICalendarItemSource IComplexCalendarItemProvider.UpdateSettings(ICalendarItemSource source,
            CalendarItemSourceSettings settings)
        {
            // Throws InvalidCastException if the source passed in is not a TSource.
            return UpdateSettings((TSource) source, settings);
        }
    }

    /// <summary>
    /// Adds only a CalendarObjectPool, given at construction, for subclasses to use.
    /// </summary>
    internal abstract class InternalComplexCalendarItemProviderBase<TId, TSource> :
        ComplexCalendarItemProviderBase<TId, TSource>
        where TId : struct, IObjectId<long> where TSource : class, ICalendarItemSource<TId>, IComparable<TSource>
    {
        protected InternalComplexCalendarItemProviderBase(CalendarObjectPool pool)
        {
            Pool = pool;
        }

        protected CalendarObjectPool Pool { get; }
    }
}
