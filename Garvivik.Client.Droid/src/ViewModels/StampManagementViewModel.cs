/*
 * Keeps a flat, notification-driven list of stamp sets for a management screen, fed by a
 * StampManager, with deletions that can be undone and a reordering mode. ItemSource mirrors the
 * manager's grouped items onto the main thread and rebuilds its list whenever the manager's state
 * or the reordering flag changes. It turns the manager's add, remove and move events into
 * index-based inserted, removed, moved and reset notifications for a list view. Items marked for
 * deletion are kept in an id set: outside reordering, the ones that are not disabled stay listed
 * at the tail flagged as deleted, while in reordering only unmarked InUse sets are listed. The
 * view model forwards marking, undo and commit calls to ItemSource, removes committed sets from
 * the model on a pool thread, and maps drag positions to the model's InUse indexes for moves.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.Graphics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Exposes IsReordering and State for binding; ItemSource is created once in the constructor
    /// and disposed with the view model's Disposables.
    /// </summary>
    public class StampManagementViewModel : MessagePackViewModelBase<StampManagementViewModel.SerializableData>
    {
        /// <summary>
        /// Persisted state; GetSerializableData fills in only the reordering flag.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public bool IsReordering { get; set; }
        }

        /// <summary>
        /// Owns the displayed list; each mutation of _items is followed by notifications whose
        /// indexes describe the change in the order it was applied, so a list adapter replaying
        /// them stays in step.
        /// </summary>
        public class ItemSource : IDisposable
        {
            private readonly CompositeDisposable _listeners = new CompositeDisposable();
            /// <summary>
            /// Holds the subscription to raw item events; assigning a new one disposes the previous
            /// one, so only the handlers built for the latest state and reordering flag are live.
            /// </summary>
            private readonly SerialDisposable _itemsListener = new SerialDisposable();
            /// <summary>
            /// Displayed list. Outside reordering it holds the unmarked items in raw order followed
            /// by deleted placeholders; in reordering it holds only unmarked InUse items.
            /// </summary>
            private readonly List<StampItem> _items = new List<StampItem>();
            /// <summary>
            /// Ids marked for deletion but not yet removed from the model. Entries leave it only
            /// through UnmarkAsDeleted or RemoveIdsToDelete.
            /// </summary>
            private readonly HashSet<StampSetId> _idsToDelete = new HashSet<StampSetId>();

            private readonly IReadOnlyReactiveProperty<bool> _isReordering;
            private readonly IStringResourceResolver _resolver;
            /// <summary>
            /// Main-thread copy of the manager's items grouped by state; the list and all raw index
            /// lookups are derived from this copy.
            /// </summary>
            private readonly IndexedLookupBase<StampState, StampManagerItem> _rawItems;

            private readonly Subject<ItemsInsertedArgs> _itemsInserted = new Subject<ItemsInsertedArgs>();
            private readonly Subject<ItemsRemovedArgs> _itemsRemoved = new Subject<ItemsRemovedArgs>();
            private readonly Subject<ItemChangedArgs> _itemChanged = new Subject<ItemChangedArgs>();
            private readonly Subject<ItemMovedArgs> _itemMoved = new Subject<ItemMovedArgs>();
            private readonly Subject<ItemsResetArgs> _itemsReset = new Subject<ItemsResetArgs>();

            public IObservable<ItemsInsertedArgs> ItemsInserted => _itemsInserted;
            public IObservable<ItemsRemovedArgs> ItemsRemoved => _itemsRemoved;
            public IObservable<ItemChangedArgs> ItemChanged => _itemChanged;
            public IObservable<ItemMovedArgs> ItemMoved => _itemMoved;
            public IObservable<ItemsResetArgs> ItemsReset => _itemsReset;

            public IReadOnlyList<StampItem> Items => _items;

            public ItemSource(StampManager source, IReadOnlyReactiveProperty<bool> isReordering,
                IStringResourceResolver resolver)
            {
                _isReordering = isReordering;
                _resolver = resolver;
                (_rawItems, var itemsListenerDisposable) = source.Items.MakeMainThreadClone();

                _listeners.Add(itemsListenerDisposable);

                source
                    .State
                    .CombineLatest(isReordering, (state, reordering) => (state, reordering))
                    .SubscribeWeakWithLogging(tuple =>
                    {
                        // Items are rebuilt only when the manager reports Loaded. Any other
                        // state empties the list.
                        if (tuple.state != StampManagerState.Loaded)
                        {
                            if (_items.Any())
                            {
                                _items.Clear();
                                _itemsReset.OnNext(default);
                            }

                            return;
                        }

                        // Full rebuild: clear, insert every raw item through a filter that accepts
                        // all of them, then send one reset instead of per-item inserts.
                        _items.Clear();
                        InitializeItems(_ => true, tuple.reordering);
                        _itemsReset.OnNext(default);
                        // Resubscribed on every state or reordering change; the handlers capture
                        // tuple.reordering, so they always use the flag the list was built with.
                        // Proceed matches handlers by position, and the empty lambdas ignore their
                        // event kinds.
                        _itemsListener.Disposable = _rawItems.SubscribeWeakWithLogging(args =>
                            args.Proceed
                            (
                                _ => { },
                                _ => { },
                                addItemsEvent => { HandleAddedItems(addItemsEvent, tuple.reordering); },
                                removeItemsEvent =>
                                {
                                    // Walking backwards keeps each recorded index equal to the
                                    // item's position before any removal. Runs are then sent
                                    // highest first, so each ItemsRemovedArgs stays valid after
                                    // the earlier ones are applied: removed indexes {1, 2, 5} send
                                    // (5, 1) and then (1, 2).
                                    var indexesToDelete = new HashSet<int>();
                                    var idsToDelete = removeItemsEvent
                                        .Items
                                        .Select(x => x.Value.Id)
                                        .ToHashSet();
                                    for (var i = _items.Count - 1; i >= 0; i--)
                                    {
                                        var item = _items[i];
                                        if (idsToDelete.Contains(item.Id))
                                        {
                                            _items.RemoveAt(i);
                                            indexesToDelete.Add(i);
                                        }
                                    }

                                    foreach (var (index, count) in GroupByNeighbourhood(indexesToDelete)
                                        .OrderByDescending(x => x.Index))
                                    {
                                        _itemsRemoved
                                            .OnNext(new ItemsRemovedArgs(index, count));
                                    }
                                },
                                replaceItemsEvent => { },
                                moveItemsEvent =>
                                {
                                    // In reordering only the InUse group is listed, so moves into
                                    // or out of another group are ignored.
                                    if (tuple.reordering)
                                    {
                                        if (moveItemsEvent.OldKey.Value != StampState.InUse)
                                            return;
                                        if (moveItemsEvent.NewKey.Value != StampState.InUse)
                                            return;
                                    }

                                    // The entry is found by id rather than by position; if it is
                                    // not listed, nothing happens.
                                    var fromIndex = _items.IndexOf(moveItemsEvent.Item,
                                        (x, y) => x.Id == y.Id);
                                    if (fromIndex < 0)
                                        return;
                                    // The target position counts the destination group's entries
                                    // ahead of NewItemIndex that are not marked for deletion,
                                    // because marked entries are not at their raw positions in
                                    // _items.
                                    var toIndex = _rawItems[moveItemsEvent.NewKey.Value]
                                        .Take(moveItemsEvent.NewItemIndex)
                                        .Count(x => !_idsToDelete.Contains(x.Id));
                                    var item = _items[fromIndex];
                                    _items.RemoveAt(fromIndex);
                                    _items.Insert(toIndex, item);
                                    _itemMoved.OnNext(new ItemMovedArgs(fromIndex, toIndex));
                                },
                                resetItemsEvent => { },
                                resetEvent =>
                                {
                                    // A full reset of the source empties the list; this handler
                                    // does not refill it.
                                    _items.Clear();
                                    _itemsReset.OnNext(default);
                                }
                            ));
                    })
                    .AddTo(_listeners);
            }

            /// <summary>
            /// Marks the InUse items in the displayed range [position, position + count). Items in
            /// other states, such as the Hidden placeholders, are skipped, so marking them again
            /// has no effect. The returned items feed a later UnmarkAsDeleted or
            /// CommitDeletionAsync.
            /// </summary>
            public IReadOnlyList<ItemWithIndex<StampItem>> MarkAsDeleted(int position, int count)
            {
                var removedItems = Items
                    .Skip(position)
                    .Take(count)
                    .Where(x => x.State == StampState.InUse)
                    .WithIndex()
                    .ToArray();

                var ids = removedItems
                    .Select(x => x.Item.Id)
                    .ToImmutableHashSet();

                // Read before the notifications below, which run subscriber code synchronously, so
                // the removal and the re-append follow the same mode.
                var wasReordering = _isReordering.Value;
                _idsToDelete.UnionWith(ids);

                var indexesToDelete = new HashSet<int>();
                var disabledItems = new List<StampItem>();

                // Same backward walk as the remove handler; setting IsDeleted switches each
                // matched item's valid-through text and color.
                for (var i = _items.Count - 1; i >= 0; i--)
                {
                    var item = _items[i];
                    if (ids.Contains(item.Id))
                    {
                        item.IsDeleted.Value = true;
                        _items.RemoveAt(i);
                        indexesToDelete.Add(i);

                        // Only items that are not disabled are kept for the re-append; disabled
                        // ones simply leave the list.
                        if (!item.IsDisabled)
                        {
                            disabledItems.Add(item);
                        }
                    }
                }

                foreach (var (index, count2) in GroupByNeighbourhood(indexesToDelete)
                    .OrderByDescending(x => x.Index))
                {
                    _itemsRemoved
                        .OnNext(new ItemsRemovedArgs(index, count2));
                }

                // In reordering the marked items stay out of the list.
                if (wasReordering)
                    return removedItems;

                // Outside reordering the kept items are appended at the end, in reverse of their
                // former order because of the backward walk. The appended indexes are contiguous,
                // so one notification covers them: with 10 items left and 2 appended, it is (10,
                // 2).
                var indexesToInsert = new HashSet<int>();
                foreach (var item in disabledItems)
                {
                    _items.Add(item);
                    indexesToInsert.Add(_items.Count - 1);
                }

                foreach (var (index, count2) in GroupByNeighbourhood(indexesToInsert))
                {
                    _itemsInserted
                        .OnNext(new ItemsInsertedArgs(index, count2));
                }

                return removedItems;
            }

            /// <summary>
            /// Undoes MarkAsDeleted. The entries are first taken out wherever they sit, then fresh
            /// StampItem objects are inserted at the positions their raw order gives.
            /// </summary>
            public void UnmarkAsDeleted(IReadOnlyList<ItemWithIndex<StampItem>> items)
            {
                var ids = items
                    .Select(x => x.Item.Id)
                    .ToImmutableHashSet();
                _idsToDelete.ExceptWith(ids);

                var indexesToInitialize = new HashSet<int>();
                var indexesToDelete = new HashSet<int>();

                // Removes the placeholders with the same backward walk and descending notification
                // order, and clears their IsDeleted.
                for (var i = _items.Count - 1; i >= 0; i--)
                {
                    var item = _items[i];
                    if (ids.Contains(item.Id))
                    {
                        item.IsDeleted.Value = false;
                        _items.RemoveAt(i);
                        indexesToDelete.Add(i);
                    }
                }

                foreach (var (index, count) in GroupByNeighbourhood(indexesToDelete)
                    .OrderByDescending(x => x.Index))
                {
                    _itemsRemoved
                        .OnNext(new ItemsRemovedArgs(index, count));
                }

                // Initialize the added items
                var number = 0;
                var reordering = _isReordering.Value;
                // number is the position in _items of the next unmarked raw item. It advances for
                // every such item, including the ones inserted here, so each insert lands in raw
                // order ahead of the remaining tail.
                foreach (var g in _rawItems)
                {
                    if (reordering)
                    {
                        if (g.Key != StampState.InUse)
                            continue;
                    }

                    foreach (var item in g)
                    {
                        if (_idsToDelete.Contains(item.Id))
                            continue;
                        if (ids.Contains(item.Id))
                        {
                            _items.Insert(number,
                                new StampItem(item, g.Key, _isReordering, _resolver));
                            indexesToInitialize.Add(number);
                        }

                        number++;
                    }
                }

                // The inserted indexes are final positions, so the runs are sent in ascending
                // order.
                foreach (var (index, count) in GroupByNeighbourhood(indexesToInitialize))
                {
                    _itemsInserted
                        .OnNext(new ItemsInsertedArgs(index, count));
                }
            }

            /// <summary>
            /// Clears marks without touching the list; the placeholders stay until the model's
            /// remove event drops them by id.
            /// </summary>
            public void RemoveIdsToDelete(IEnumerable<StampSetId> removeIds)
            {
                _idsToDelete.ExceptWith(removeIds);
            }

            public bool IsMarkedAsDeleted(StampSetId id)
            {
                return _idsToDelete.Contains(id);
            }

            /// <summary>
            /// Positions within the raw InUse group. Items marked for deletion are counted too, so
            /// the positions match the model's indexes rather than the displayed ones. The result
            /// is ascending, and an id that is not found adds nothing.
            /// </summary>
            public SortedSet<int> GetRawIndexesForStateInUse(ImmutableHashSet<StampSetId> ids)
            {
                var indexes = new SortedSet<int>();
                var itemIndex = 0;
                foreach (var item in _rawItems[StampState.InUse])
                {
                    if (ids.Contains(item.Id))
                    {
                        indexes.Add(itemIndex);
                    }

                    itemIndex++;
                }

                return indexes;
            }

            /// <summary>
            /// Marked ids are filtered out first, so added items that are marked get neither an
            /// entry nor a placeholder.
            /// </summary>
            private void HandleAddedItems(IndexedLookupAddItemsEvent<StampState, StampManagerItem> addItemsEvent,
                bool reordering)
            {
                var addedIds = addItemsEvent
                    .Items
                    .Select(x => x.Value.Id)
                    .Where(x => !_idsToDelete.Contains(x))
                    .ToHashSet();
                var indexesToInsert = InitializeItems(x => addedIds.Contains(x.Id), reordering);
                foreach (var (index, count) in GroupByNeighbourhood(indexesToInsert))
                {
                    _itemsInserted
                        .OnNext(new ItemsInsertedArgs(index, count));
                }
            }

            /// <summary>
            /// Walks the raw groups in order, skipping every group except InUse when reordering.
            /// index counts unmarked items, so an accepted item is inserted exactly where the raw
            /// order puts it and existing entries are stepped over. Returns the inserted positions.
            /// </summary>
            private IReadOnlyCollection<int> InitializeItems(Func<StampManagerItem, bool> isAddTarget, bool reordering)
            {
                var tempIdsToDelete = new HashSet<int>();
                var index = 0;
                var disabledItems = new List<StampManagerItem>();
                foreach (var g in _rawItems)
                {
                    if (reordering)
                    {
                        if (g.Key != StampState.InUse)
                            continue;
                    }

                    foreach (var item in g)
                    {
                        var isTarget = isAddTarget(item);
                        if (_idsToDelete.Contains(item.Id))
                        {
                            if (isTarget && !item.IsDisabled)
                            {
                                disabledItems.Add(item);
                            }
                        }
                        else
                        {
                            if (isTarget)
                            {
                                _items.Insert(index,
                                    new StampItem(item, g.Key, _isReordering, _resolver));
                                tempIdsToDelete.Add(index);
                            }

                            index++;
                        }
                    }
                }

                // Outside reordering, accepted marked items that are not disabled go in right
                // after the unmarked items as deleted placeholders with state Hidden. That state
                // keeps them out of MarkAsDeleted and out of drag selection.
                if (!reordering)
                {
                    foreach (var item in disabledItems)
                    {
                        var stampItem = new StampItem(item, StampState.Hidden, _isReordering, _resolver);
                        stampItem.IsDeleted.Value = true;
                        _items.Insert(index, stampItem);
                        tempIdsToDelete.Add(index);
                        index++;
                    }
                }

                return tempIdsToDelete;
            }

            /// <summary>
            /// Turns indexes into runs of consecutive values. After sorting, value minus position
            /// is constant within a run: {2, 3, 4, 7, 8} gives keys 2, 2, 2, 4, 4 and so the runs
            /// (2, 3) and (7, 2). Runs come out in ascending order.
            /// </summary>
            private static IEnumerable<(int Index, int Count)> GroupByNeighbourhood(IEnumerable<int> source)
            {
                return source
                    .OrderBy(x => x)
                    .WithIndex()
                    .GroupBy(x => x.Item - x.Index, x => x.Item)
                    .Select(x => (Index: x.First(), Count: x.Count()));
            }

            /// <summary>
            /// Disposing _listeners ends the state subscription and the clone's sync; disposing
            /// _itemsListener ends the raw event handlers.
            /// </summary>
            public void Dispose()
            {
                _listeners.Dispose();
                _itemsListener.Dispose();
            }
        }

        /// <summary>
        /// Display wrapper around one StampManagerItem. State is the group the item was listed
        /// under, which is Hidden for placeholders. IsDeleted starts from the item's own flag, and
        /// ItemSource toggles it after that.
        /// </summary>
        public class StampItem
        {
            private readonly StampManagerItem _item;

            public StampState State { get; }

            public StampSetId Id => _item.Id;

            public StampSetCommodityId? CommodityId => _item.CommodityId;

            public StampSetCommoditySKUId? CommoditySKUId => _item.CommoditySKUId;

            public string Name => _item.Name;

            /// <summary>
            /// Disabled items are drawn at 40% opacity.
            /// </summary>
            public float Alpha
            {
                get
                {
                    if (!_item.IsDisabled)
                        return 1;
                    return 0.4f;
                }
            }

            public ReactiveProperty<bool> IsDeleted { get; }

            public IReadOnlyReactiveProperty<Shared.Media.Color> ValidThroughColor { get; }

            public IReadOnlyReactiveProperty<string> ValidThroughText { get; }

            public bool IsDisabled => _item.IsDisabled;

            public IReadOnlyReactiveProperty<bool> IsReordering { get; }

            /// <summary>
            /// GetReorderingSelection sets this when a drag starts.
            /// </summary>
            public ReactiveProperty<bool> IsMoving { get; } = new ReactiveProperty<bool>(false);

            public StampItem(StampManagerItem item, StampState state, IReadOnlyReactiveProperty<bool> isReordering,
                IStringResourceResolver resolver)
            {
                _item = item;
                State = state;
                IsReordering = isReordering;

                IsDeleted = new ReactiveProperty<bool>(item.IsDeleted);
                // A deleted item uses a fixed RGB color; any other item uses the secondary black.
                ValidThroughColor = IsDeleted
                    .Select(x => x ? Shared.Media.Color.FromRgb(237, 28, 2) : Shared.Media.KnownColors.SecondaryBlack)
                    .ToReadOnlyReactiveProperty();
                // Precedence is disabled, then deleted, then no expiry, then the expiry date
                // placed into the format resource as year/month/day without zero padding. Only
                // IsDeleted drives updates; the disabled flag and the expiry are read from the
                // wrapped item.
                ValidThroughText = IsDeleted
                    .Select(isDeleted => item.IsDisabled
                        ? resolver.Resolve(Resource.String.stamp_management__valid_through__disabled_reason)
                        : isDeleted
                            ? resolver.Resolve(Resource.String.stamp_management__valid_through__deleted)
                            : !item.ExpiringDateTime.HasValue
                                ? resolver.Resolve(Resource.String.stamp_management__valid_through__unlimited)
                                : string.Format(resolver.Resolve(Resource.String.stamp_management__valid_through),
                                    item.ExpiringDateTime.Value.ToString("yyyy/M/d")))
                    .ToReadOnlyReactiveProperty();
            }

            /// <summary>
            /// Returns null when the thumbnail file does not exist, without trying to load it.
            /// </summary>
            public async Task<Bitmap?> GetThumbnailAsync()
            {
                var thumbnailPath = await _item.GetThumbnailAsync();
                if (!thumbnailPath.Exists())
                    return null;

                return await thumbnailPath.LoadBitmapAsync(true);
            }

            public StampShopDetailViewModel.IParameters GetShopDetailParameters()
            {
                return StampShopDetailViewModel.Parameters.Create(_item);
            }
        }

        public readonly struct ItemsInsertedArgs
        {
            public int Index { get; }
            public int Count { get; }

            public ItemsInsertedArgs(int index, int count)
            {
                Index = index;
                Count = count;
            }
        }

        public readonly struct ItemsRemovedArgs
        {
            public int Index { get; }
            public int Count { get; }

            public ItemsRemovedArgs(int index, int count)
            {
                Index = index;
                Count = count;
            }
        }

        public readonly struct ItemChangedArgs
        {
            public int Index { get; }

            public ItemChangedArgs(int index)
            {
                Index = index;
            }
        }

        public readonly struct ItemMovedArgs
        {
            public int FromIndex { get; }
            public int ToIndex { get; }

            public ItemMovedArgs(int fromIndex, int toIndex)
            {
                FromIndex = fromIndex;
                ToIndex = toIndex;
            }
        }

        /// <summary>
        /// Carries no data; a reset means the whole list must be reread.
        /// </summary>
        public readonly struct ItemsResetArgs
        {
            public static readonly ItemsResetArgs Default = default;
        }

        public ItemSource Item { get; }

        public IReadOnlyReactiveProperty<bool> IsReordering => _isReordering;
        public IReadOnlyReactiveProperty<StampManagerState> State => _model.State;

        /// <summary>
        /// The view model owns its StampManager: ItemSource reads from it, while commits and moves
        /// write to it.
        /// </summary>
        private readonly StampManager _model = new StampManager();
        /// <summary>
        /// Serializes the pool-thread removals started by CommitDeletionAsync.
        /// </summary>
        private readonly object _commitDeletionLockObject = new object();

        private readonly ReactiveProperty<bool> _isReordering = new ReactiveProperty<bool>(false);

        public StampManagementViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            // lifecycle also serves as the string resolver for the item texts.
            Item = new ItemSource(_model, IsReordering, lifecycle).AddTo(Disposables);
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(new SerializableData());
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData
            {
                IsReordering = IsReordering.Value
            };
        }

        /// <summary>
        /// Refreshes the whole model, timed under the profiler session; ItemSource rebuilds once
        /// the model's state becomes Loaded.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
        {
            return ProfilerHelper.Run(() => { _model.RefreshAll(); }, ProfilerSession);
        }

        /// <summary>
        /// Toggling the flag rebuilds the list, because it is part of ItemSource's combined
        /// subscription.
        /// </summary>
        public void SetReordering(bool isReordering)
        {
            _isReordering.Value = isReordering;
        }

        public IReadOnlyList<ItemWithIndex<StampItem>> MarkAsDeleted(int position, int count)
        {
            return Item.MarkAsDeleted(position, count);
        }

        public void UnmarkAsDeleted(IReadOnlyList<ItemWithIndex<StampItem>> removedItems)
        {
            Item.UnmarkAsDeleted(removedItems);
        }

        /// <summary>
        /// Checks by id rather than by StampItem object, so the answer also holds for placeholders
        /// rebuilt from the same set.
        /// </summary>
        public bool IsMarkedAsDeleted(StampItem item)
        {
            return Item.IsMarkedAsDeleted(item.Id);
        }

        /// <summary>
        /// The ids are captured and their marks cleared on the calling (main) thread, which alone
        /// reads and writes the marks; then work moves off it. The lock makes overlapping commits
        /// run one after another. The sets are removed from the model, whose remove event drops
        /// any matching entries from the list.
        /// </summary>
        public Task CommitDeletionAsync(IReadOnlyList<ItemWithIndex<StampItem>> removedItems)
        {
            // Ids are taken from the items, so lists from MarkAsDeleted still apply after rebuilds
            // have replaced the StampItem objects.
            var targetIds = removedItems.Select(x => x.Item.Id).ToImmutableHashSet();
            Item.RemoveIdsToDelete(targetIds);
            return Task.Run(() =>
            {
                lock (_commitDeletionLockObject)
                {
                    _model.RemoveAll(targetIds);
                }
            });
        }

        /// <summary>
        /// Starts a drag only in reordering mode, on an in-range InUse row, and flags that row as
        /// moving; no other items are selected with it.
        /// </summary>
        public MultiItemReorderingSelection<StampItem>? GetReorderingSelection(int fromIndex)
        {
            if (!IsReordering.Value)
                return null;
            if (fromIndex < 0)
                return null;
            if (fromIndex >= Item.Items.Count)
                return null;

            var fromItem = Item.Items[fromIndex];
            if (fromItem.State != StampState.InUse)
                return null;

            fromItem.IsMoving.Value = true;
            return new MultiItemReorderingSelection<StampItem>(fromItem, Array.Empty<StampItem>());
        }

        /// <summary>
        /// Validates the drop target, then moves it in the model using raw InUse indexes, because
        /// displayed indexes skip items marked for deletion. The displayed list is not changed
        /// here; it follows through ItemSource's move handler when the model reports the move.
        /// </summary>
        public MultiItemReorderingResult<StampItem> MoveItemsAndGetActualTarget(
            MultiItemReorderingSelection<StampItem> selection, int toIndex)
        {
            if (!IsReordering.Value)
                return MultiItemReorderingResult.Failure<StampItem>();

            if (toIndex < 0)
                return MultiItemReorderingResult.Failure<StampItem>();
            if (toIndex >= Item.Items.Count)
                return MultiItemReorderingResult.Failure<StampItem>();

            var toItem = Item.Items[toIndex];
            if (toItem.State != StampState.InUse)
                return MultiItemReorderingResult.Failure<StampItem>();

            // Dropping an item onto itself counts as a failure, not as an empty move.
            if (toItem.Id == selection.OriginalSelection.Id)
                return MultiItemReorderingResult.Failure<StampItem>();

            var oldIndexes =
                Item.GetRawIndexesForStateInUse(new[] {selection.OriginalSelection.Id}.ToImmutableHashSet());
            var newIndexes = Item.GetRawIndexesForStateInUse(new[] {toItem.Id}.ToImmutableHashSet());
            // Each id must appear exactly once in the raw InUse group; otherwise no move is made.
            if (oldIndexes.Count != 1)
                return MultiItemReorderingResult.Failure<StampItem>();
            if (newIndexes.Count != 1)
                return MultiItemReorderingResult.Failure<StampItem>();

            _model.MoveTo(oldIndexes.First(), newIndexes.First());

            // The direction follows the raw positions. Moving from 2 to 5 is Down, and from 5 to 2
            // is Up.
            return new MultiItemReorderingResult<StampItem>(toItem,
                oldIndexes.First() <= newIndexes.First()
                    ? ReorderingDirection.Down
                    : ReorderingDirection.Up);
        }
    }
}
