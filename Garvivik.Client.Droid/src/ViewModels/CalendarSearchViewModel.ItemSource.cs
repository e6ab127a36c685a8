/*
 * Keeps a flat list mirroring the model's search results. An optional backward Indicator comes
 * first, then each date's SectionHeader followed by its content items in ascending date order,
 * then an optional forward Indicator. Model change events arrive on the main thread and are
 * applied to _items in order by HandleItemChanged. Each mutation is recorded as an
 * IItemsChangedArgs, and the batch is published through ItemsChanged. The CanExtendBackward and
 * CanExtendForward flags decide, through ProcessEntry and ProcessLeave, whether the edge
 * indicators are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class CalendarSearchViewModel
    {
        public partial class ItemSource : IDisposable
        {
            /// <summary>
            /// Each batch lists the mutations of one pass in an order that a consumer can apply one
            /// after another to stay in step with Items.
            /// </summary>
            public IObservable<IReadOnlyList<IItemsChangedArgs>> ItemsChanged => _itemsChanged;

            /// <summary>
            /// A live read-only view of _items; it changes only inside the subscription callbacks.
            /// </summary>
            public IReadOnlyList<IItem> Items => _items;

            private readonly CalendarSearch _model;
            /// <summary>
            /// Holds the three model subscriptions so Dispose can release them together.
            /// </summary>
            private readonly CompositeDisposable _listeners = new CompositeDisposable();
            private readonly List<IItem> _items = new List<IItem>();
            private readonly Subject<IReadOnlyList<IItemsChangedArgs>> _itemsChanged = new Subject<IReadOnlyList<IItemsChangedArgs>>();

            public ItemSource(CalendarSearch model)
            {
                _model = model;

                // Events are moved to the main thread before _items is touched. Groups delivered
                // by BufferCalm arrive as a sequence of event sequences, which SelectMany flattens
                // in order.
                _model.ItemChanged
                    .ObserveOnMainThread()
                    .BufferCalm(TimeSpan.FromMilliseconds(1))
                    .SubscribeWeakWithLogging(argsList =>
                    {
                        var itemsChangedArgs = HandleItemChanged(argsList.SelectMany(x => x));

                        // The indicators are rechecked after content changes. ProcessEntry and
                        // ProcessLeave do nothing on an empty list, so the first content must
                        // trigger them here, and Clear removes any indicators that were present.
                        var canExtendBackward = _model.CanExtendBackward.Value;
                        var canExtendForward = _model.CanExtendForward.Value;

                        // The head is handled before the tail, so the tail index reported by
                        // ProcessLeave already accounts for a head insert or removal.
                        var entryResult = ProcessEntry(canExtendBackward);
                        if (entryResult.propagate)
                        {
                            itemsChangedArgs.Add(entryResult.notifyItemsChangedArgs);
                        }

                        var leaveResult = ProcessLeave(canExtendForward);
                        if (leaveResult.propagate)
                        {
                            itemsChangedArgs.Add(leaveResult.notifyItemsChangedArgs);
                        }

                        // A pass that changed nothing publishes no batch.
                        if (itemsChangedArgs.Any())
                        {
                            _itemsChanged.OnNext(itemsChangedArgs);
                        }
                    })
                    .AddTo(_listeners);

                // A flag change alone can add or remove the head indicator; it is sent as a
                // one-element batch.
                _model.CanExtendBackward
                    .SubscribeWeakWithLogging(x =>
                    {
                        var processResult = ProcessEntry(x);
                        
                        if (processResult.propagate)
                        {
                            _itemsChanged.OnNext(new [] { processResult.notifyItemsChangedArgs });
                        }
                    })
                    .AddTo(_listeners);

                _model.CanExtendForward
                    .SubscribeWeakWithLogging(x =>
                    {
                        var processResult = ProcessLeave(x);
                        
                        if (processResult.propagate)
                        {
                            _itemsChanged.OnNext(new [] { processResult.notifyItemsChangedArgs });
                        }
                    })
                    .AddTo(_listeners);
            }

            /// <summary>
            /// Dispatches each event to the handler for its kind through Proceed and mutates _items
            /// immediately. Later events therefore see the positions left by earlier ones, and the
            /// returned args follow the same order.
            /// </summary>
            private List<IItemsChangedArgs> HandleItemChanged(IEnumerable<IndexedLookupChangedEvent<UserDate, ICalendarItem>> indexChangedEvents)
            {
                var itemsChangedArgs = new List<IItemsChangedArgs>();

                foreach (var calendarItemToIndexChangedEvent in indexChangedEvents)
                {
                    calendarItemToIndexChangedEvent.Proceed(
                        addedKeyEvent =>
                        {
                            // The new header goes before the first header with a later date, else
                            // before the trailing Indicator, else at the end. Example: with
                            // headers for the 3rd and the 10th, a 5th header takes the 10th's
                            // index.
                            var sectionHeaderIndex = Items
                                .WithIndex()
                                .Where(x => x.Item is Item.SectionHeader sectionHeaderItem && sectionHeaderItem.Date > addedKeyEvent.Key.Value)
                                .Select(x => x.Index)
                                .FirstOrNull() ?? (Items.Count >= 1 && Items[Items.Count - 1] is Item.Indicator ? Items.Count - 1 : Items.Count);

                            var assertedIndex = sectionHeaderIndex;

                            // The title is fixed when the header is created, using today's date
                            // and the rokuyo preference at that moment; content items come later
                            // through addedItemsEvent.
                            _items.Insert(assertedIndex, new Item.SectionHeader(
                                addedKeyEvent.Key.Value,
                                _model.Today.Value,
                                GarvivikApplication.Current.UserContext.UserPreference.ShowRokuyo.Value));

                            itemsChangedArgs.Add(new ItemsInsertedArgs(assertedIndex, 1));
                        },
                        removedKeyEvent =>
                        {
                            // Removes the header and its whole section. Example: in [Ind, H1, a,
                            // b, H2], removing H1 at 1 finds H2 at 4, so 3 items are removed.
                            var sectionHeaderIndex = IndexOfSectionHeaderForDate(removedKeyEvent.Key.Value);
                            var indicatorIndexOrItemsCount = IndexOfCalendarItemIndicatorOrSectionHeaderImmediatelyBelowOrTail(sectionHeaderIndex);
                            
                            var removeCount = indicatorIndexOrItemsCount - sectionHeaderIndex;
                            
                            _items.RemoveRange(sectionHeaderIndex, removeCount);
                            itemsChangedArgs.Add(new ItemsRemovedArgs(sectionHeaderIndex, removeCount));
                        },
                        addedItemsEvent =>
                        {
                            // Event indexes are positions within the date's section, so the list
                            // position is header + 1 + index. Example: with the header at 4, index
                            // 0 goes to 5.
                            var sectionHeaderIndex = IndexOfSectionHeaderForDate(addedItemsEvent.Key.Value);

                            HashSet<int> assertedIndexes = new HashSet<int>();
                            foreach (var (calendarItem, index) in addedItemsEvent.Items)
                            {
                                var contentItem = Item.CreateContentItem(calendarItem, addedItemsEvent.Key.Value);
                                
                                // CreateContentItem returns null for unknown item types. Ignore it.
                                if (contentItem == null) continue;
                                
                                var assertedIndex = index + sectionHeaderIndex + 1;
                                _items.Insert(assertedIndex, contentItem);
                                assertedIndexes.Add(assertedIndex);
                            }
                            
                            // Positions are merged into contiguous runs so a block of new items is
                            // reported as one insert.
                            foreach (var notator in ToRangeNotations(assertedIndexes))
                            {
                                itemsChangedArgs.Add(new ItemsInsertedArgs(notator.start, notator.count));
                            }
                        },
                        removedItemsEvent =>
                        {
                            var sectionHeaderIndex = IndexOfSectionHeaderForDate(removedItemsEvent.Key.Value);
                            
                            HashSet<int> assertedIndexes = new HashSet<int>();
                            // Removal goes from the highest index down so earlier removals don't
                            // shift the positions still to be removed. Example: indexes 0 and 2
                            // under a header at 4 remove 7 and then 5.
                            foreach (var index in removedItemsEvent.Items.Select(x => x.Index).OrderByDescending(x => x))
                            {
                                var assertedIndex = index + sectionHeaderIndex + 1;
                                _items.RemoveAt(assertedIndex);
                                assertedIndexes.Add(assertedIndex);
                            }
                            
                            // Runs are reported from the highest start down, matching the removal
                            // order, so each start is still valid when the notifications are
                            // applied in sequence.
                            foreach (var notator in ToRangeNotations(assertedIndexes).OrderByDescending(x => x.start))
                            {
                                itemsChangedArgs.Add(new ItemsRemovedArgs(notator.start, notator.count));
                            }
                        },
                        (Action<IndexedLookupReplaceItemEvent<UserDate, ICalendarItem>>) (replaceItemsEvent => { }),
                        (Action<IndexedLookupMoveItemEvent<UserDate, ICalendarItem>>) (moveItemsEvent => { }),
                        resetItemsEvent =>
                        {
                            // Empties one date's section but keeps its header. Example: H1 at 1
                            // with the next header at 4 removes 2 items starting at 2.
                            var sectionHeaderIndex = IndexOfSectionHeaderForDate(resetItemsEvent.Key.Value);

                            var nextItemIndexOrIndicatorIndex = IndexOfCalendarItemIndicatorOrSectionHeaderImmediatelyBelowOrTail(sectionHeaderIndex);

                            // SectionHeader を消したい訳じゃない
                            sectionHeaderIndex += 1;
                            
                            var removeCount = nextItemIndexOrIndicatorIndex - sectionHeaderIndex;

                            _items.RemoveRange(sectionHeaderIndex, removeCount);
                            itemsChangedArgs.Add(new ItemsRemovedArgs(sectionHeaderIndex, removeCount));
                        },
                        resetEvent =>
                        {
                            // Clear also drops both indicators; one reset arg stands for all of
                            // it, and the indicators are re-added by the caller's ProcessEntry and
                            // ProcessLeave.
                            _items.Clear();
                            itemsChangedArgs.Add(new ItemsResetArgs());
                        }
                        );
                }

                return itemsChangedArgs;
            }

            /// <summary>
            /// Makes a leading backward Indicator present exactly when backward extension is
            /// allowed and at least one non-indicator item exists. It returns propagate false when
            /// the list is already in that state or empty.
            /// </summary>
            private (bool propagate, IItemsChangedArgs notifyItemsChangedArgs) ProcessEntry(bool canExtendBackward)
            {
                if (Items.Count <= 0) return (false, null);
                
                var headIsIndicator = Items[0] is Item.Indicator;
                var enterBackward = canExtendBackward && Items.Any(x => !(x is Item.Indicator));

                if (enterBackward == headIsIndicator) return (false, null);

                if (enterBackward)
                {
                    // Each Indicator subscribes to CurrentRange, so it has to be disposed when
                    // taken out of the list.
                    _items.Insert(0, new Item.Indicator(Item.Indicator.IndicatorDirection.Backward, _model.CurrentRange));
                    
                    return (true, new ItemsInsertedArgs(0, 1));
                }
                else
                {
                    var head = _items[0];
                    // Removed before disposal; the head may not be an Indicator, so the cast
                    // guards Dispose.
                    _items.RemoveAt(0);
                    (head as Item.Indicator)?.Dispose();
                    
                    return (true, new ItemsRemovedArgs(0, 1));
                }
            }

            /// <summary>
            /// Mirrors ProcessEntry for the trailing forward Indicator.
            /// </summary>
            private (bool propagate, IItemsChangedArgs notifyItemsChangedArgs) ProcessLeave(bool canExtendForward)
            {
                if (Items.Count <= 0) return (false, null);
                
                var tailIsIndicator = Items[Items.Count - 1] is Item.Indicator;
                var enterForward = canExtendForward && Items.Any(x => !(x is Item.Indicator));

                if (enterForward == tailIsIndicator) return (false, null);

                if (enterForward)
                {
                    // Inserting at Count appends, so the reported index is the old Count.
                    int tail = _items.Count;
                    _items.Insert(tail, new Item.Indicator(Item.Indicator.IndicatorDirection.Forward, _model.CurrentRange));
                    
                    return (true, new ItemsInsertedArgs(tail, 1));
                }
                else
                {
                    // Removes the last item and disposes it when it is an Indicator, reporting the
                    // old last index.
                    var tail = _items.Count - 1;
                    var tailPreviously = Items[tail];
                    _items.RemoveAt(tail);
                    (tailPreviously as Item.Indicator)?.Dispose();
                    
                    return (true, new ItemsRemovedArgs(tail, 1));
                }
            }
            
            /// <summary>
            /// Releases the three model subscriptions taken in the constructor.
            /// </summary>
            public void Dispose()
            {
                _listeners.Dispose();
            }
        }
    }
}
