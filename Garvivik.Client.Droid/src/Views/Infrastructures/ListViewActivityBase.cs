/*
 * Base for list screens: a subclass supplies the rows through GetItemsCore, and this class shows
 * them in a vertical RecyclerView, leaving out rows whose IsVisible is false. The row list is
 * built once and cached. While it is cached, each row's IsVisible stream is watched, so the
 * adapter gets an insert or remove notice at the matching visible position. Adapter positions
 * count visible rows only, and GetItemFromVisibleAdapterPosition maps them back to rows for
 * binding, view types, dividers and clicks. A click runs the row's own OnClick and then any action
 * registered for that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// 一覧画面 Activity Base
    /// </summary>
    public abstract partial class ListViewActivityBase<TArgs, TViewModel> : ViewModelActivityBase<TArgs, TViewModel> where TArgs : ActivityArgs where TViewModel : IViewModel
    {
        /// <summary>
        /// Extra click actions per row, run after the row's own OnClick; keys use the row's
        /// equality, and registering again for the same row replaces the earlier action.
        /// </summary>
        private readonly Dictionary<IListViewItem, Func<Task>> _itemClickActionsByItem = new Dictionary<IListViewItem, Func<Task>>();
        /// <summary>
        /// Null means the rows are not built yet; SetupView clears this so the next Items access
        /// rebuilds the list from GetItemsCore.
        /// </summary>
        private IReadOnlyList<IListViewItem> _items;

        protected abstract IEnumerable<IListViewItem> GetItemsCore();

        protected override int LayoutResource => Resource.Layout.activity_emptyview_recyclerview;

        protected ThemeToolbar Toolbar => FindViewById<ThemeToolbar>(Resource.Id.toolbar);

        protected RecyclerView RecyclerView => FindViewById<RecyclerView>(Resource.Id.recyclerView);

        protected virtual IReadOnlyList<IListViewItem> Items
        {
            get
            {
                // Rebuilding replaces the visibility subscription through the SerialDisposable,
                // which disposes the subscription made for the previous rows.
                if (_items == null)
                {
                    // Materialized once so that the index carried in visibility notices stays
                    // stable for this list.
                    _items = GetItemsCore().ToArray();
                    // Each IsVisible emission is tagged with its row's index in the full list,
                    // hidden rows included, and is handled on the main thread, where the adapter
                    // is notified.
                    _itemsVisibilityChanged.Disposable = _items.WithIndex()
                        .Select(x => x.Item.IsVisible.Select(isVisible => (x.Index, isVisible)))
                        .Merge()
                        .ObserveOnMainThread()
                        .SubscribeWeakOnOriginalThread(x => OnVisibilityChanged(x.Item1, x.Item2));
                }

                return _items;
            }
        }

        /// <summary>
        /// True when any row is a hint, whether visible or hidden; the resulting icon visibility is
        /// then applied to every bound row alike.
        /// </summary>
        private bool IsIconVisible => Items.Any(x => x is ListViewItem.Hint);

        protected override void OnViewCreated()
        {
            var recyclerView = RecyclerView;
            var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);

            // The adapter is tied to ViewLifecycleOwner and reads rows through Items, so the row
            // list is built at the first Items access, which may be the RecyclerView's first count
            // request.
            _adapter = new ListViewAdapter(this, ViewLifecycleOwner);

            recyclerView.SetLayoutManager(layoutManager);
            // The divider is chosen per adapter position: a visible row with HasDivider gets a
            // full-bleed divider, and every other row gets none.
            recyclerView.AddItemDecoration(new PositionDividerItemDecoration(recyclerView.Context, (_, i) => GetItemFromVisibleAdapterPosition(i).HasDivider
                ? PositionDividerItemDecoration.DividerKind.FullBleed
                : PositionDividerItemDecoration.DividerKind.None));
            recyclerView.SetAdapter(_adapter);
        }

        protected override void SetupView(TViewModel viewModel)
        {
            // Only drops the cache; the adapter is not notified here, and the old visibility
            // subscription stays until Items is rebuilt.
            _items = null;
        }

        protected virtual async Task OnItemClick(int position)
        {
            // Resolves the row from the position at click time; a position at or beyond the
            // visible count makes ElementAt throw ArgumentOutOfRangeException.
            var item = GetItemFromVisibleAdapterPosition(position);
            // The row's own handler runs and completes before any registered action starts.
            await item.OnClick();
            if (_itemClickActionsByItem.TryGetValue(item, out var action))
            {
                await action();
            }
        }

        protected void OnVisibilityChanged(int index, bool isVisible)
        {
            // Counts the visible rows before the changed one, and that count is its adapter
            // position; Take leaves the row itself out. Example: row 0 visible, row 1 hidden, row
            // 2 visible, and row 3 turns visible: Take(3) counts 2, so the row is inserted at
            // position 2.
            var position = Items.Take(index).Count(x => x.IsVisible.Value);

            if (isVisible)
            {
                _adapter.NotifyItemInserted(position);
            }
            else
            {
                // When a row is hidden, the same count gives the position it held while it was
                // still visible.
                _adapter.NotifyItemRemoved(position);
            }
        }

        /// <summary>
        /// Linear scan over all rows on each call. Example: with A visible, B hidden and C visible,
        /// position 1 skips B and returns C.
        /// </summary>
        protected IListViewItem GetItemFromVisibleAdapterPosition(int position) => Items.WithIndex().Where(x => x.Item.IsVisible.Value).ElementAt(position).Item;

        /// <summary>
        /// Wraps a synchronous action as an already completed Task, so both overloads share the
        /// same click path.
        /// </summary>
        protected void RegisterItemAction(IListViewItem item, Action action)
        {
            _itemClickActionsByItem[item] = () =>
            {
                action();
                return Task.CompletedTask;
            };
        }

        protected void RegisterItemAction(IListViewItem item, Func<Task> action)
        {
            _itemClickActionsByItem[item] = action;
        }

        /// <summary>
        /// Removing a row that has no registered action does nothing.
        /// </summary>
        protected void RemoveItemAction(IListViewItem item)
        {
            _itemClickActionsByItem.Remove(item);
        }

        #region Recycler View

        private ListViewAdapter _adapter;

        /// <summary>
        /// Holds the merged IsVisible subscription for the current row list.
        /// </summary>
        private readonly SerialDisposable _itemsVisibilityChanged = new SerialDisposable();

        /// <summary>
        /// The view type here is the value the adapter got from the row's ViewType, and it is
        /// matched against the hash codes of the five row types; a subclass can override this to
        /// add row kinds. Null means no match, and the adapter then throws.
        /// </summary>
        protected virtual RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int typeHashCode)
        {
            if (typeHashCode == typeof(ListViewItem.Text).GetHashCode()) return new ListViewItemViewHolder.Text(ViewLifecycleOwner, this);
            if (typeHashCode == typeof(ListViewItem.Hint).GetHashCode()) return new ListViewItemViewHolder.Hint(ViewLifecycleOwner, this);
            if (typeHashCode == typeof(ListViewItem.Switch).GetHashCode()) return new ListViewItemViewHolder.Switch(ViewLifecycleOwner, this);
            if (typeHashCode == typeof(ListViewItem.Navigation).GetHashCode()) return new ListViewItemViewHolder.Navigation(ViewLifecycleOwner, this);
            if (typeHashCode == typeof(ListViewItem.SectionHeader).GetHashCode()) return new ListViewItemViewHolder.SectionHeader(ViewLifecycleOwner, this);
            return null;
        }

        /// <summary>
        /// The same icon visibility is passed to every holder; a holder that does not implement
        /// IListViewItemViewHolder is left unbound.
        /// </summary>
        protected virtual void OnBindViewHolder(RecyclerView.ViewHolder holder, IListViewItem item)
        {
            (holder as IListViewItemViewHolder)?.Bind(item, IsIconVisible ? ViewStates.Visible : ViewStates.Gone);
        }

        private class ListViewAdapter : ViewModelRecyclerViewAdapter<TViewModel>
        {
            private readonly ListViewActivityBase<TArgs, TViewModel> _activity;

            public ListViewAdapter(ListViewActivityBase<TArgs, TViewModel> activity, ILifecycleOwner owner) : base(owner, activity.ViewModel)
            {
                _activity = activity;
            }

            /// <summary>
            /// Counts the visible rows on every call, so the count agrees with the positions that
            /// GetItemFromVisibleAdapterPosition resolves.
            /// </summary>
            public override int ItemCount => _activity.Items.Count(x => x.IsVisible.Value);

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder = _activity.OnCreateViewHolder(parent, viewType);
                // Turns an unmatched view type into an exception instead of handing RecyclerView a
                // null holder.
                if (viewHolder == null) throw new InvalidOperationException($"ViewHolder not found for viewType {viewType}");
                return viewHolder;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                _activity.OnBindViewHolder(holder, _activity.GetItemFromVisibleAdapterPosition(position));
            }

            public override int GetItemViewType(int position)
            {
                return _activity.GetItemFromVisibleAdapterPosition(position).ViewType;
            }
        }

        /// <summary>
        /// Typed holder base: it binds only rows of TListViewItem and keeps the row view's enabled
        /// state in step with the row's Enabled stream.
        /// </summary>
        protected abstract class ListViewItemViewHolder<TView, TListViewItem> : RecyclerViewViewHolder<TView>, IListViewItemViewHolder where TView : View where TListViewItem : IListViewItem
        {
            private readonly SerialDisposable _onEnabledChanged = new SerialDisposable();

            protected ListViewItemViewHolder(ILifecycleOwner owner, TView itemView) : base(owner, itemView)
            {
            }

            public void Bind(IListViewItem item, ViewStates iconVisibility)
            {
                // A row of another type is ignored, and the holder stays as it was.
                if (item is TListViewItem listViewItem)
                {
                    // Assigning to the SerialDisposable disposes the Enabled subscription from the
                    // previous bind, so a recycled holder follows only its current row.
                    _onEnabledChanged.Disposable = item.Enabled.SubscribeWeakWithLogging(x =>
                    {
                        ItemView.Enabled = x;
                        // Disabled rows are dimmed with the alpha read from the disabled_alpha
                        // dimension resource, and enabled rows are fully opaque.
                        ItemView.Alpha = x ? 1.0f : ItemView.Resources.GetFloat(Resource.Dimension.disabled_alpha);
                    });
                    Bind(listViewItem, iconVisibility);
                }
            }

            protected abstract void Bind(TListViewItem item, ViewStates iconVisibility);

            /// <summary>
            /// Runs the base cleanup first, then ends the Enabled subscription.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                _onEnabledChanged.Dispose();
            }
        }

        private static partial class ListViewItemViewHolder
        {
            public class Text : ListViewItemViewHolder<TwoLineListItem, ListViewItem.Text>
            {
                private TViewModel _viewModel;
                private readonly SerialDisposable _onContentChanged = new SerialDisposable();

                /// <summary>
                /// Text rows are not clickable and get no click handler, so OnItemClick is not
                /// reached from them.
                /// </summary>
                public Text(ILifecycleOwner owner, ListViewActivityBase<TArgs, TViewModel> activity) : base(owner, new TwoLineListItem(activity) { Clickable = false })
                {
                    _viewModel = activity.ViewModel;
                }

                protected override void Bind(ListViewItem.Text item, ViewStates iconVisibility)
                {
                    ItemView.IconVisibility = iconVisibility;
                    ItemView.Title = item.Title;
                    // Puts the new-marker drawable at the end of the title only when MarkedAsNew
                    // is set; 0 leaves that slot empty.
                    ItemView.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, item.MarkedAsNew ? Resource.Drawable.icon_new : 0, 0);
                    // The current value is set at once, so the row shows text before the
                    // subscription delivers anything.
                    ItemView.Description = item.Description.Value;

                    // Later description changes update the row until the sequence that
                    // SkipLatestValueOnSubscribe makes from the view model's Prepared emits; a
                    // rebind replaces this subscription.
                    _onContentChanged.Disposable = item.Description
                        .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.Description = x;
                        });
                }

                public override void Cleanup()
                {
                    base.Cleanup();
                    _onContentChanged.Dispose();
                }
            }

            public class Hint : ListViewItemViewHolder<OneLineHintListItem, ListViewItem.Hint>
            {
                private TViewModel _viewModel;
                private readonly SerialDisposable _onContentChanged = new SerialDisposable();

                /// <summary>
                /// The title and the icon share the hintItemTitle color state list, and the row is
                /// not clickable.
                /// </summary>
                public Hint(ILifecycleOwner owner, ListViewActivityBase<TArgs, TViewModel> activity) : base(owner, new OneLineHintListItem(
                    activity)
                {
                    TitleColors = activity.GetColorStateList(Resource.Color.hintItemTitle),
                    IconTintList = activity.GetColorStateList(Resource.Color.hintItemTitle),
                    Clickable = false
                })
                {
                    _viewModel = activity.ViewModel;
                }

                protected override void Bind(ListViewItem.Hint item, ViewStates iconVisibility)
                {
                    ItemView.IconVisibility = iconVisibility;
                    // A hint row shows its Description as the title; it has no separate title
                    // text.
                    ItemView.Title = item.Description.Value;

                    _onContentChanged.Disposable = item.Description
                        .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.Title = x;
                        });
                }

                public override void Cleanup()
                {
                    base.Cleanup();
                    _onContentChanged.Dispose();
                }
            }

            public partial class Switch : ListViewItemViewHolder<OneLineWithSwitchItem, ListViewItem.Switch>
            {
                private TViewModel _viewModel;
                private readonly SerialDisposable _onContentChanged = new SerialDisposable();

                /// <summary>
                /// A row tap goes to OnItemClick, whose toggle callback alone decides the new
                /// state; the switch then follows IsChecked.
                /// </summary>
                public Switch(ILifecycleOwner owner, ListViewActivityBase<TArgs, TViewModel> activity) : base(owner, new OneLineWithSwitchItem(activity) { ClickToToggle = false })
                {
                    _viewModel = activity.ViewModel;

                    // AdapterPosition is read when the tap happens, so the click targets the row's
                    // current visible position even after rows above it are inserted or removed.
                    EventHandlerHelper.ClickAsViewAction(
                        ItemView,
                        activity,
                        () => activity.OnItemClick(AdapterPosition),
                        ExecutingViewState.KeepCurrent);
                }

                protected override void Bind(ListViewItem.Switch item, ViewStates iconVisibility)
                {
                    ItemView.IconVisibility = iconVisibility;
                    ItemView.Title = item.Title;
                    ItemView.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, item.MarkedAsNew ? Resource.Drawable.icon_new : 0, 0);
                    // Checked comes from IsChecked and then follows its changes; the tap itself
                    // never sets it.
                    ItemView.Checked = item.IsChecked.Value;

                    _onContentChanged.Disposable = item.IsChecked
                        .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.Checked = x;
                        });
                }

                public override void Cleanup()
                {
                    base.Cleanup();
                    _onContentChanged.Dispose();
                }
            }

            /// <summary>
            /// Like the text row, but clickable, with taps routed to OnItemClick.
            /// </summary>
            public class Navigation : ListViewItemViewHolder<TwoLineListItem, ListViewItem.Navigation>
            {
                private TViewModel _viewModel;
                private readonly SerialDisposable _onContentChanged = new SerialDisposable();

                public Navigation(ILifecycleOwner owner, ListViewActivityBase<TArgs, TViewModel> activity) : base(owner, new TwoLineListItem(activity))
                {
                    _viewModel = activity.ViewModel;

                    // Same click wiring as the switch row.
                    EventHandlerHelper.ClickAsViewAction(
                        ItemView,
                        activity,
                        () => activity.OnItemClick(AdapterPosition),
                        ExecutingViewState.KeepCurrent);
                }

                protected override void Bind(ListViewItem.Navigation item, ViewStates iconVisibility)
                {
                    ItemView.IconVisibility = iconVisibility;
                    ItemView.Title = item.Title;
                    ItemView.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(0, 0, item.MarkedAsNew ? Resource.Drawable.icon_new : 0, 0);
                    ItemView.Description = item.Description.Value;

                    _onContentChanged.Disposable = item.Description
                        .TakeUntil(_viewModel.Prepared.SkipLatestValueOnSubscribe())
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.Description = x;
                        });
                }

                public override void Cleanup()
                {
                    base.Cleanup();
                    _onContentChanged.Dispose();
                }
            }

            public class SectionHeader : ListViewItemViewHolder<SectionHeaderListItem, ListViewItem.SectionHeader>
            {
                public SectionHeader(ILifecycleOwner owner, ListViewActivityBase<TArgs, TViewModel> activity) : base(owner, new SectionHeaderListItem(activity))
                {
                }

                /// <summary>
                /// A section header uses only its title and ignores icon visibility, while the base
                /// still applies the Enabled state.
                /// </summary>
                protected override void Bind(ListViewItem.SectionHeader item, ViewStates iconVisibility)
                {
                    ItemView.Title = item.Title;
                }
            }
        }

        /// <summary>
        /// Lets the activity bind any holder without knowing its generic row type.
        /// </summary>
        private interface IListViewItemViewHolder
        {
            void Bind(IListViewItem item, ViewStates iconVisibility);
        }

        #endregion recyclerView
    }
}
