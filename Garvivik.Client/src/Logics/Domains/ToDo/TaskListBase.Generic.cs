/*
 * Keeps a keyed, grouped list of task items in step with edits. Initialize loads Items from
 * GetInitialData. Delete, SetStar and SetStatus pass each edit to the item's
 * ITaskListItemOperation, then patch Items from the returned ids instead of reloading. When an
 * edit touches a routine, UpdateRoutineItems asks the subclass for that routine's data bundle and
 * keys, rebuilds each key's routine items with GetRoutineItemGroup, replaces or inserts them in
 * place, and removes the ones no longer produced. Subclasses decide how keys are compared and
 * matched, and share a per-routine set of kept repeat orders that each refresh prunes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    public abstract class TaskListBase<TKey> : TaskListBase
    {
        /// <summary>
        /// For each routine, the repeat orders a subclass has marked to keep. UpdateRoutineItems
        /// drops any of them that a refresh of that routine no longer yields.
        /// </summary>
        private readonly Dictionary<ClientRoutineId, HashSet<RepeatOrder>> _keepRepeatOrdersByRoutineId = new Dictionary<ClientRoutineId, HashSet<RepeatOrder>>();

        /// <summary>
        /// Used in UpdateRoutineItems to merge existing group keys with keys derived from the
        /// bundle, without duplicates.
        /// </summary>
        public abstract IEqualityComparer<TKey> KeyComparer { get; }

        /// <summary>
        /// The listed items grouped by key; null until Initialize.
        /// </summary>
        public IndexedLookupBase<TKey, ITaskListItem> Items { get; private set; }

        protected abstract IndexedLookupBase<TKey, ITaskListItem> GetInitialData();

        public void Initialize()
        {
            Items = GetInitialData();
        }

        public ImmutableHashSet<TaskFamilyId> GetDeleteAffectedIds(ITaskListItem item)
        {
            // Items that do not implement ITaskListItemOperation report an empty set instead of
            // null.
            return (item as ITaskListItemOperation)?.GetDeleteAffectedIds() ?? ImmutableHashSet<TaskFamilyId>.Empty;
        }

        public void Delete(ITaskListItem item)
        {
            // Items without the operation interface are ignored, and NotifyEdited is not called
            // for them.
            if (!(item is ITaskListItemOperation itemOp)) return;

            var result = itemOp.Delete();
            if (result.DeletedTaskIds != null && result.DeletedTaskIds.Any())
            {
                var deletedTaskFamilyIds = result.DeletedTaskIds.Select(x => new TaskFamilyId(x)).ToHashSet();

                // The (group, index) pairs are sorted descending by group and then by index, so
                // removing one never shifts the index of a pair still waiting to be removed.
                var indexes = Items
                    .FindIndexes(x => deletedTaskFamilyIds.Contains(x.Id))
                    .OrderByDescending(x => x.Item1)
                    .ThenByDescending(x => x.Item2)
                    .ToArray();
                if (!indexes.Any()) return;

                var last = indexes.Last();
                // A single group whose indexes form an unbroken run is removed in one call. For
                // example, (2,7),(2,6),(2,5) gives 7 - 5 == 3 - 1, so the call is RemoveRange(5,
                // 3). Any other shape falls back to removing one index at a time.
                if (indexes.Distinct(x => x.Item1).Count() == 1 && indexes.First().Item2 - last.Item2 == indexes.Length - 1)
                {
                    var list = Items[last.Item1];
                    list.RemoveRange(last.Item2, indexes.Length);
                }
                else
                {
                    foreach (var index in indexes)
                    {
                        var list = Items[index.Item1];
                        list.RemoveAt(index.Item2);
                    }
                }
            }
            // The routine is refreshed after the removals, so it sees Items without the deleted
            // tasks.
            if (result.UpdatedRoutineId != null)
            {
                UpdateRoutineItems(result.UpdatedRoutineId.Value);
            }
            NotifyEdited();
        }

        public void SetStar(ITaskListItem item, bool isStarred)
        {
            if (!(item is ITaskListItemOperation itemOp)) return;

            var result = itemOp.SetStar(isStarred);
            // The subclass hook runs after the operation has applied the change and before Items
            // is patched.
            OnSetStar(item, isStarred);
            if (result.UpdatedTaskId != null)
            {
                var updatedTaskFamilyId = new TaskFamilyId(result.UpdatedTaskId.Value);
                // Every listed entry with the updated task's family id is replaced with the edited
                // item, even when it appears under several keys.
                foreach (var index in Items.FindIndexes(x => x.Id == updatedTaskFamilyId))
                {
                    Items[index.Item1].Replace(index.Item2, item);
                }
            }
            if (result.UpdatedRoutineId != null)
            {
                UpdateRoutineItems(result.UpdatedRoutineId.Value);
            }
            NotifyEdited();
        }

        public void SetStatus(ITaskListItem item, bool isFinished)
        {
            if (!(item is ITaskListItemOperation itemOp)) return;

            var result = itemOp.SetStatus(isFinished);
            // Same sequence as SetStar: apply the change, run the hook, replace the matching
            // entries, refresh the routine, then notify.
            OnSetStatus(item, isFinished);
            if (result.UpdatedTaskId != null)
            {
                var updatedTaskFamilyId = new TaskFamilyId(result.UpdatedTaskId.Value);
                foreach (var index in Items.FindIndexes(x => x.Id == updatedTaskFamilyId))
                {
                    Items[index.Item1].Replace(index.Item2, item);
                }
            }
            if (result.UpdatedRoutineId != null)
            {
                UpdateRoutineItems(result.UpdatedRoutineId.Value);
            }
            NotifyEdited();
        }

        protected bool IsKeepRepeatOrder(ClientRoutineId routineId, RepeatOrder repeatOrder)
        {
            // Returns false for a routine that never had a kept order added.
            if (!_keepRepeatOrdersByRoutineId.TryGetValue(routineId, out var list)) return false;
            return list.Contains(repeatOrder);
        }

        protected void AddKeepRepeatOrder(ClientRoutineId routineId, RepeatOrder repeatOrder)
        {
            // The routine's set is created on first use. Adding an order that is already present
            // leaves the set unchanged.
            _keepRepeatOrdersByRoutineId.GetOrAdd(routineId, _ => new HashSet<RepeatOrder>()).Add(repeatOrder);
        }

        protected void RemoveKeepRepeatOrder(ClientRoutineId routineId, RepeatOrder repeatOrder)
        {
            if (!_keepRepeatOrdersByRoutineId.TryGetValue(routineId, out var list)) return;

            list.Remove(repeatOrder);
        }

        protected abstract TaskListRoutineDataBundle GetByRoutineIdOrNull(ClientRoutineId routineId);

        protected abstract IEnumerable<TKey> GetKeys(TaskListRoutineDataBundle bundle);

        protected virtual RoutineItemGroup GetRoutineItemGroup(TaskListRoutineDataBundle bundle, TKey key, JstClientDateTime now)
        {
            // Items are kept ordered by RoutineItemSortCoparer. Because it is a SortedSet, an item
            // that compares equal to one already in the set is not added again.
            var items = new SortedSet<IRoutineTaskListItem>(RoutineItemSortCoparer);
            IRoutineTaskListItem top = null;

            // Only the date part of now is kept, for the overdue check below.
            var today = new UserDate(now.Year, now.Month, now.Day);
            foreach (var anomalyData in bundle.AnomalyTasks)
            {
                // Anomaly tasks are skipped if their routine is cancelled or their project is
                // finished.
                if (anomalyData.AnomalyRoutine.Attributes.HasFlag(AnomalyRoutineAttributes.Cancelled)) continue;
                if (anomalyData.Project.FinishedAt != null) continue;

                var item = new AnomalyTaskListItem(anomalyData, bundle);
                if (!IsMatchForKey(item, key)) continue;

                if (item.IsFinished)
                {
                    // A finished item is listed only if it has a status change time and TaskHelper
                    // still treats it as visible at now.
                    if (item.StatusChangedAt == null) continue;
                    if (!TaskHelper.IsVisibleFinishedTask(now, item.StatusChangedAt.Value)) continue;
                    items.Add(item);
                }
                else if (item.ActualStartsAt.Date < today)
                {
                    // Unfinished items whose actual start date is before today are always listed.
                    items.Add(item);
                }
                else
                {
                    // Of the unfinished items starting today or later, only the one that sorts
                    // first is kept, as top.
                    if (top == null || RoutineItemSortCoparer.Compare(item, top) < 0)
                    {
                        top = item;
                    }
                }
            }
            if (CanGenerateRoutineItem(bundle) && bundle.RoutineTask != null && bundle.Project != null)
            {
                if (bundle.Project.FinishedAt == null && IsMatchForKey(bundle, key))
                {
                    var dateProvider = bundle.DateProvider;
                    // The highest repeat count among finished statuses, ignoring orders that yield
                    // no count. Finished counts 2 and 5 give 5; no finished statuses give 1.
                    var dateRepeatCountMax = bundle.StatusesByRepeatOrder.Values
                        .Where(x => x.Status == TaskStatus.Finished)
                        .Select(x => x.RepeatOrder.ToRepeatCount())
                        .Where(x => x != null)
                        .Select(x => x.Value)
                        .DefaultIfEmpty(new RepeatCount(1))
                        .Max();

                    // Becomes true once a generated, unfinished item starting today or later has
                    // been considered.
                    var items2 = false;
                    foreach (var (date, dateRepeatCount) in dateProvider.EnumerateDates())
                    {
                        // Enumeration stops at the calendar's last date.
                        if (date > Calendar.Calendar.LastDate)
                        {
                            break;
                        }
                        if (items2)
                        {
                            // After that first upcoming item, dates are only followed up to the
                            // highest finished count. With a maximum of 5, enumeration stops at
                            // count 6, so later finished occurrences up to 5 can still be listed.
                            if (dateRepeatCount > dateRepeatCountMax) break;
                        }

                        var repeatOrder = dateRepeatCount.ToRepeatOrder();
                        // Repeat orders that have anomaly tasks were already handled in the
                        // anomaly loop above, so they get no generated item.
                        if (bundle.AnomalyRepeatOrders.Contains(repeatOrder)) continue;

                        var item = new RoutineTaskListItem(repeatOrder, bundle);
                        if (!IsMatchForKey(item, key)) continue;

                        if (item.IsFinished)
                        {
                            if (item.StatusChangedAt == null) continue;
                            if (!TaskHelper.IsVisibleFinishedTask(now, item.StatusChangedAt.Value)) continue;
                            items.Add(item);
                        }
                        else if (item.ActualStartsAt.Date < today)
                        {
                            items.Add(item);
                        }
                        else
                        {
                            // Only the first upcoming unfinished generated item competes for top;
                            // later ones are dropped.
                            if (items2) continue;

                            if (top == null || RoutineItemSortCoparer.Compare(item, top) < 0)
                            {
                                top = item;
                            }
                            items2 = true;
                        }
                    }
                }
            }
            if (top != null)
            {
                // Adding top last means at most one upcoming unfinished item appears in the group.
                items.Add(top);
            }
            // The position is null when the bundle has no position.
            return new RoutineItemGroup(bundle.Routine.RoutineId, items, bundle.Position?.Position);
        }

        protected virtual bool CanGenerateRoutineItem(TaskListRoutineDataBundle bundle)
        {
            return bundle.CanGenerateRoutineItem;
        }

        private void UpdateRoutineItems(ClientRoutineId routineId)
        {
            // A snapshot, per key, of the repeat orders this routine currently shows, taken before
            // anything is changed.
            var currentTaskKeys = Items.ToDictionary(g => g.Key, g =>
                g.OfType<IRoutineTaskListItem>()
                    .Select(x => new { x.RoutineId, x.RepeatOrder })
                    .Where(x => x.RoutineId == routineId)
                    .Select(x => x.RepeatOrder)
                    .ToHashSet()
            );
            var bundle = GetByRoutineIdOrNull(routineId);
            // With no bundle left for the routine, every item of the routine is removed from all
            // groups, using the same descending-index removal as Delete.
            if (bundle == null)
            {
                var removeIndexes = Items
                    .FindIndexes(x => x is IRoutineTaskListItem item && item.RoutineId == routineId)
                    .OrderByDescending(x => x.Item1)
                    .ThenByDescending(x => x.Item2)
                    .ToArray();
                if (!removeIndexes.Any()) return;

                var last = removeIndexes.Last();
                if (removeIndexes.Distinct(x => x.Item1).Count() == 1 && removeIndexes.First().Item2 - last.Item2 == removeIndexes.Length - 1)
                {
                    var list = Items[last.Item1];
                    list.RemoveRange(last.Item2, removeIndexes.Length);
                }
                else
                {
                    foreach (var index in removeIndexes)
                    {
                        var list = Items[index.Item1];
                        list.RemoveAt(index.Item2);
                    }
                }
                // Returns without rebuilding; the public caller still calls NotifyEdited.
                return;
            }
            // Rebuilds every key that already shows this routine, plus every key the bundle maps
            // to, each key once.
            var addKeys = currentTaskKeys.Where(x => x.Value.Count > 0).Select(x => x.Key).Concat(GetKeys(bundle)).Distinct(KeyComparer);
            // A copy, so pruning it here does not touch the stored set until the loop below.
            var keepRepeatOrders = _keepRepeatOrdersByRoutineId.GetValueOrDefault(routineId)?.ToHashSet();
            foreach (var key in addKeys)
            {
                var oldRepeatOrders = currentTaskKeys.GetValueOrDefault(key, () => new HashSet<RepeatOrder>());
                var newItems = GetRoutineItemGroup(bundle, key, Now.ClientDateTime);
                // A key is processed only if it gains routine items or already exists in Items.
                if (!newItems.Items.IsEmpty() || Items.Contains(key))
                {
                    var list = Items[key];
                    foreach (var newItem in newItems)
                    {
                        // An order that is still produced is no longer a candidate for removal
                        // from the kept set.
                        keepRepeatOrders?.Remove(newItem.RepeatOrder);

                        // Remove returns true when the order was already shown; that entry is
                        // replaced in place rather than inserted again.
                        if (oldRepeatOrders.Remove(newItem.RepeatOrder))
                        {
                            list.Replace(
                                x => x is IRoutineTaskListItem item && item.RoutineId == routineId && item.RepeatOrder == newItem.RepeatOrder,
                                newItem
                            );
                        }
                        else
                        {
                            var insertIndex = GetInsertIndex(list.Items, newItem);
                            // Null means there is no slot for the item (see GetInsertIndex), so it
                            // is skipped.
                            if (insertIndex == null) continue;

                            Items.Insert(key, insertIndex.Value, newItem);
                        }
                    }
                    if (oldRepeatOrders.Any())
                    {
                        // The remaining old orders were not produced by the rebuild, so their
                        // items are removed. ToArray avoids changing the list while it is being
                        // enumerated.
                        foreach (var item in list.OfType<IRoutineTaskListItem>().Where(x => x.RoutineId == routineId && oldRepeatOrders.Contains(x.RepeatOrder)).ToArray())
                        {
                            Items.Remove(key, item);
                        }
                    }
                }
            }
            // Kept orders that no rebuilt group produced are dropped from the stored set.
            if (keepRepeatOrders != null && keepRepeatOrders.Any())
            {
                foreach (var r in keepRepeatOrders)
                {
                    RemoveKeepRepeatOrder(routineId, r);
                }
            }
        }

        protected abstract bool IsMatchForKey(IRoutineTaskListItem item, TKey key);

        protected abstract bool IsMatchForKey(TaskListRoutineDataBundle bundle, TKey key);

        protected virtual void OnSetStar(ITaskListItem item, bool isStarred)
        {
        }

        protected virtual void OnSetStatus(ITaskListItem item, bool isFinished)
        {
        }

        /// <summary>
        /// Finds a slot for the item among the list entries that belong to the same routine,
        /// ordered by RoutineItemSortCoparer. Returns null when the routine has no entries in the
        /// list, or when an equal item is met.
        /// </summary>
        private int? GetInsertIndex(IReadOnlyList<ITaskListItem> items, IRoutineTaskListItem insertItem)
        {
            var sameRoutineItems = items.Select((x, i) => (item: x as IRoutineTaskListItem, index: i))
                .Where(x => x.item != null)
                .Select(x => (item: x.item, index: x.index))
                .Where(x => x.item.RoutineId == insertItem.RoutineId)
                .ToArray();
            if (sameRoutineItems.IsEmpty()) return null;

            var compareResult = RoutineItemSortCoparer.Compare(insertItem, sameRoutineItems[0].item);
            if (compareResult == 0) return null;
            if (compareResult < 0) return sameRoutineItems[0].index;
            // With one entry of the routine, a larger item goes directly after it.
            if (sameRoutineItems.Length == 1) return sameRoutineItems[0].index + 1;

            compareResult = RoutineItemSortCoparer.Compare(insertItem, sameRoutineItems[sameRoutineItems.Length - 1].item);
            if (compareResult == 0) return null;
            // A larger item than the routine's last entry goes directly after that entry.
            if (compareResult > 0) return sameRoutineItems[sameRoutineItems.Length - 1].index + 1;

            var first = 0;
            var last = sameRoutineItems.Length - 1;

            // firstの方がlastより小さいものとして探す
            while (last - first > 1)
            {
                var pivotIndex = (first + last) / 2;
                // The pivot is clamped strictly between first and last, so every step narrows the
                // range and the loop ends.
                pivotIndex = Math.Max(Math.Min(pivotIndex, last - 1), first + 1);
                compareResult = RoutineItemSortCoparer.Compare(insertItem, sameRoutineItems[pivotIndex].item);
                if (compareResult == 0) return null;
                if (compareResult > 0)
                {
                    first = pivotIndex;
                }
                else
                {
                    last = pivotIndex;
                }
            }
            // Example: routine entries at list indexes 1, 4 and 9, with the item between the first
            // and the last. Then first=0 and last=2, the pivot is 1 (index 4), and if the item is
            // larger, first becomes 1. The result is 4 + 1 = 5.
            return sameRoutineItems[first].index + 1;
        }
    }
}
