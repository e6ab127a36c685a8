/*
 * Pairs the item that started a multi-item move with the full list of items being moved together.
 * Both values are fixed at construction.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ViewModels
{
    public class MultiItemReorderingSelection<TItem> where TItem : class
    {
        [NotNull]
        public TItem OriginalSelection { get; }
        [NotNull]
        public IReadOnlyList<TItem> MovingItems { get; }

        public MultiItemReorderingSelection([NotNull] TItem originalSelection, [NotNull] IReadOnlyList<TItem> movingItems)
        {
            OriginalSelection = originalSelection;
            MovingItems = movingItems;
        }
    }
}
