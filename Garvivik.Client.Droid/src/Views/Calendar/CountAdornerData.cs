/*
 * Holds per-date stamp counts for a set of weeks, with how to apply them and whether the update is
 * urgent; unlike BandAdornerData, its single constructor accepts any event.
 */
using System.Collections.Generic;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Calendar
{
    /// <summary>
    /// スタンプ数の表示に必要な情報を保持する<see cref="IAdornerSource"/>の実装です。
    /// </summary>
    public class CountAdornerData : IAdornerSource
    {
        public IReadOnlyList<UserWeek> Weeks { get; }

        public CalendarAdornerContainerEvent Event { get; }

        public IReadOnlyDictionary<UserDate, int> Counts { get; }

        public bool IsUrgent { get; }

        public CountAdornerData(IReadOnlyList<UserWeek> weeks, CalendarAdornerContainerEvent @event, IReadOnlyDictionary<UserDate, int> counts, bool isUrgent)
        {
            Weeks = weeks;
            Event = @event;
            Counts = counts;
            IsUrgent = isUrgent;
        }
    }
}
