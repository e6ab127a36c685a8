/*
 * Makes a copy of an indexed lookup and keeps it in step with the source by replaying each change
 * event from the source onto the copy. Key additions and removals, item range adds and removes,
 * single replacements, moves between keys, per-key clears and full resets are all forwarded. The
 * copy and the subscription handle are returned together, so the caller can stop the mirroring by
 * disposing the handle.
 */
using System;
using System.Linq;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics.Domains;

namespace Garvivik.Client.Droid
{
    public static class IndexedLookupExtensions
    {
        public static IndexedLookupCloneResult<TKey, TItem> MakeMainThreadClone<TKey, TItem>(
            this IndexedLookupBase<TKey, TItem> source)
        {
            // The copy is taken first and the subscription attached after, so the copy starts from
            // the source's state at clone time.
            var cloned = source.Clone();
            var bindListener = BindIndexedLookup(source, cloned);

            return new IndexedLookupCloneResult<TKey, TItem>(cloned, bindListener);
        }

        private static IDisposable BindIndexedLookup<TKey, TItem>(IndexedLookupBase<TKey, TItem> source,
            IndexedLookupBase<TKey, TItem> destination)
        {
            return source.SubscribeWeakWithLogging(args =>
            {
                args.Proceed(
                    addKeyEvent =>
                    {
                        // The indexer for the new key is read solely for its effect on the
                        // destination, and the value is discarded.
                        var unused = destination[addKeyEvent.Key.Value];
                    }, removeKeyEvent => { destination.Remove(removeKeyEvent.Key.Value); },
                    addItemsEvent =>
                        destination.AddRange(addItemsEvent.Key.Value, addItemsEvent.Items.Select(x => x.Value)),
                    removeItemsEvent =>
                    {
                        // Groups the removed indices into contiguous runs, because after sorting,
                        // consecutive indices share the same value minus position. For example,
                        // indices 2,3,4,7,8 give differences 2,2,2,4,4, which yields the runs
                        // (2,3) and (7,2).
                        var rangeItems = removeItemsEvent.Items
                            .Select(x => x.Index)
                            .OrderBy(x => x)
                            .WithIndex()
                            .GroupBy(x => x.Item - x.Index, x => x.Item)
                            .Select(x => (index: x.First(), count: x.Count()))
                            .OrderByDescending(x => x.index);

                        // Runs are removed from the highest index down, so earlier removals do not
                        // shift the positions of runs still pending. With the example above, (7,2)
                        // is removed before (2,3).
                        foreach (var (index, count) in rangeItems) destination.RemoveRange(removeItemsEvent.Key.Value, index, count);
                    },
                    replaceItemsEvent =>
                        destination[replaceItemsEvent.Key.Value]
                            .Replace(replaceItemsEvent.ItemIndex, replaceItemsEvent.NewItem),
                    moveItemsEvent => destination.MoveAt(moveItemsEvent.OldKey.Value, moveItemsEvent.OldItemIndex,
                        moveItemsEvent.NewKey.Value, moveItemsEvent.NewItemIndex),
                    resetItemsEvent => destination[resetItemsEvent.Key.Value].Clear(),
                    resetEvent => destination.Clear());
            });
        }
    }

    /// <summary>
    /// Pairs the mirrored copy with the subscription that feeds it. Disposing BindListener ends the
    /// forwarding of source changes.
    /// </summary>
    public class IndexedLookupCloneResult<TKey, TItem>
    {
        public IndexedLookupBase<TKey, TItem> Cloned { get; }
        public IDisposable BindListener { get; }

        public IndexedLookupCloneResult(IndexedLookupBase<TKey, TItem> cloned, IDisposable bindListener)
        {
            Cloned = cloned;
            BindListener = bindListener;
        }

        /// <summary>
        /// Lets callers write var (cloned, listener) = source.MakeMainThreadClone().
        /// </summary>
        public void Deconstruct(out IndexedLookupBase<TKey, TItem> cloned, out IDisposable bindListener)
        {
            cloned = Cloned;
            bindListener = BindListener;
        }
    }
}
