/*
 * Finds a text color for a date by asking each provider in list order and keeping the first
 * non-null answer, then caches that result per date. Refresh refreshes every provider and then
 * clears the cache. Dispose empties the list and disposes the providers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class DayColor : IDisposable
    {
        private readonly List<IDayColorProvider> _providers;
        private readonly ConcurrentDictionary<UserDate, Color?> _resultCache;

        public DayColor()
        {
            _resultCache = new ConcurrentDictionary<UserDate, Color?>();
            _providers = new List<IDayColorProvider>
            {
                new HolidayDayColorProvider(),
            };
        }

        public Color? GetTextColorFor(UserDate date)
        {
            // Null results are cached as well, so a date asked about before a Refresh keeps its
            // answer until Refresh clears the cache.
            return _resultCache.GetOrAdd(date, x => _providers.Select(y => y.GetTextColorFor(x)).FirstOrDefault(y => y.HasValue));
        }

        public void Refresh()
        {
            foreach (var provider in _providers)
            {
                provider.Refresh();
            }
            // Cleared only after all providers have refreshed, so the next lookup is computed from
            // their new data.
            _resultCache.Clear();
        }

        public void Dispose()
        {
            var p = _providers.ToArray();
            _providers.Clear();
            foreach (var provider in p)
            {
                provider.Dispose();
            }
        }
    }
}
