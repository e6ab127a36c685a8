/*
 * Locates positions in ItemSource's flat list and turns index sets into (start, count) runs, and
 * defines the change-notification argument types that ItemSource emits. HandleItemChanged uses the
 * two locators to find where a date's section starts and ends. It uses the range converter to
 * merge single-item inserts and removes into contiguous notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class CalendarSearchViewModel
    {
        public partial class ItemSource
        {
            /// <summary>
            /// Finds a SectionHeader by its Date using the custom IndexOf overload, whose predicate
            /// gets each list item and the requested date.
            /// </summary>
            private int IndexOfSectionHeaderForDate(UserDate date)
            {
                return Items.IndexOf(date, (x, y) => x is Item.SectionHeader sectionHeader && sectionHeader.Date == y);
            }
            
            /// <summary>
            /// Gets the index of the next section header item, of the trailing item indicator, or <see cref="Items"/>.Count.
            /// </summary>
            /// <param name="sectionHeaderIndex">The index of <see cref="Item.SectionHeader"/> to start a finding.</param>
            /// <returns>The index of the next section header item, of the trailing item indicator, or <see cref="Items"/>.Count.</returns>
            private int IndexOfCalendarItemIndicatorOrSectionHeaderImmediatelyBelowOrTail(int sectionHeaderIndex)
            {
                // Searches only past the given header. If there is no later header, the end is the
                // trailing Indicator when there is one, otherwise Count. Example: for [H1, a, b,
                // H2, c, Indicator], index 0 gives 3 and index 3 gives 5.
                return Items
                    .WithIndex()
                    .Skip(sectionHeaderIndex + 1)
                    .Where(x => x.Item is Item.SectionHeader)
                    .FirstOrNull()?.Index ?? (Items.Count >= 1 && Items[Items.Count - 1] is Item.Indicator ? Items.Count - 1 : Items.Count);
            }

            /// <summary>
            /// Consecutive values keep a constant value-minus-position key after sorting, so each
            /// key group is one run; groups come out ascending.
            /// </summary>
            private static IEnumerable<(int start, int count)> ToRangeNotations(IEnumerable<int> indexes)
            {
                // Example: {7,3,4,5,9} sorts to 3,4,5,7,9 with keys 3,3,3,4,5, giving (3,3),
                // (7,1), (9,1).
                return indexes
                    .OrderBy(x => x)
                    .WithIndex()
                    .GroupBy(x => x.Item - x.Index, x => x.Item)
                    .Select(x => (x.First(), x.Count()));
            }
        }

        /// <summary>
        /// Count items were inserted starting at Index.
        /// </summary>
        public class ItemsInsertedArgs : IItemsChangedArgs
        {
            public int Index { get; }
            public int Count { get; }
            public ItemsInsertedArgs(int index, int count)
            {
                Index = index;
                Count = count;
            }
        }

        /// <summary>
        /// Count items were removed starting at Index.
        /// </summary>
        public class ItemsRemovedArgs : IItemsChangedArgs
        {
            public int Index { get; }
            public int Count { get; }
            public ItemsRemovedArgs(int index, int count)
            {
                Index = index;
                Count = count;
            }
        }

        /// <summary>
        /// The whole list was replaced, so consumers must rebind everything.
        /// </summary>
        public class ItemsResetArgs : IItemsChangedArgs
        {
        }
    }
}
