/*
 * Shows an AlertDialog that lists calendar item cells, each with a radio button, where tapping a
 * row ends the dialog with that row's index. Create packs the title, message, items, initial
 * selection and a caller parameter into serialized Args. BuildDialog inflates a RecyclerView and
 * gives it an Adapter whose SelectedIndex property drives both the radio buttons and the result.
 * Each tap produces a non-canceled result and dismisses the dialog, while canceling produces a
 * canceled one. Both results echo the Parameter back from the stored Args.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using MessagePack;

using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Reactive;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Shared.Media;
using System.Reactive.Disposables;
using System.Collections.Immutable;
using Android.Text;
using JetBrains.Annotations;

using Garvivik.Shared;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Non-generic form for callers that have no parameter. It also hosts the Item type shared by
    /// the generic class.
    /// </summary>
    public abstract class CalendarItemCellSingleChoiceItemsDialog : CalendarItemCellSingleChoiceItemsDialog<Unit>
    {
        /// <summary>
        /// The display data for one row, serialized into Args through its MessagePack keys.
        /// </summary>
        [MessagePackObject]
        public class Item
        {
            [Key(0)]
            public string? Title { get; set; }

            [Key(1)]
            public Color Color { get; set; }

            [Key(2)]
            public CalendarEventAppearance Appearance { get; set; }

        }
    }

    public abstract class CalendarItemCellSingleChoiceItemsDialog<TParameter> : GarvivikDialogBase<CalendarItemCellSingleChoiceItemsDialog<TParameter>.Args, CalendarItemCellSingleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        /// <summary>
        /// SelectedIndex, Parameter and Items are read back in BuildDialog and OnDialogResult, so
        /// changing a key here changes what those methods get.
        /// </summary>
        [MessagePackObject(false), Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public int SelectedIndex { get; set; }

            [Key(5)]
            public TParameter? Parameter { get; set; }

            [Key(6)]
            public CalendarItemCellSingleChoiceItemsDialog.Item[] Items { get; set; }
        }

        /// <summary>
        /// One result type serves both a tap and a cancel. IsCanceled tells the two apart.
        /// </summary>
        [MessagePackObject(false)]
        public class AnonymousResult : DialogResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public int SelectedIndex { get; set; }

            [Key(2)]
            public TParameter? Parameter { get; set; }
        }

        /// <summary>
        /// Holds one row's cell and radio button. SelectedIndexListener keeps at most one selection
        /// subscription per holder.
        /// </summary>
        private class ViewHolder : RecyclerViewViewHolder
        {
            public CalendarItemCell Cell { get; }
            public RadioButton RadioButton { get; }

            /// <summary>
            /// Assigning a new subscription disposes the previous one, so a recycled holder stops
            /// updating its radio button for the position it showed before.
            /// </summary>
            public SerialDisposable SelectedIndexListener { get; } = new SerialDisposable();

            public ViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.list_clickable_item_calendar_cell_single_choice)
            {
                Cell = ItemView.FindById<CalendarItemCell>(Resource.Id.cell);
                RadioButton = ItemView.FindById<RadioButton>(Android.Resource.Id.SelectedIcon);
            }
        }

        /// <summary>
        /// Owns the list's selection state. Clicks write the index, and each bound row reads it to
        /// decide whether its radio button is checked.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            readonly IReadOnlyList<CalendarItemCellSingleChoiceItemsDialog.Item> _items;

            public override int ItemCount => _items.Count;

            private readonly ReactiveProperty<int> _selectedIndex;
            public IReadOnlyReactiveProperty<int> SelectedIndex => _selectedIndex;
            public IReadOnlyReactiveProperty<bool> HasValidSelection { get; }

            public Adapter(ILifecycleOwner owner, IReadOnlyList<CalendarItemCellSingleChoiceItemsDialog.Item> items, int selectedIndex) : base(owner)
            {
                _items = items;
                _selectedIndex = new ReactiveProperty<int>(selectedIndex);

                // Recomputed on every change of SelectedIndex. Example: with 3 items, index 2
                // gives true, while index 3 or -1 gives false.
                HasValidSelection = SelectedIndex
                    .Select(x => x >= 0 && x < ItemCount)
                    .ToReadOnlyReactiveProperty();
            }

            /// <summary>
            /// The adapter offers no way to change its items after construction, so the position
            /// itself is used as the item id.
            /// </summary>
            public override long GetItemId(int position) => position;

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item = _items[position];
                var typedHolder = (ViewHolder)holder;

                // 一覧で 表示する view を作る、 更新する。
                typedHolder.Cell.Title = item.Title;
                typedHolder.Cell.Color = item.Color;
                // Every row uses band size Medium, and the height below is computed for the same size.
                // Change both together.
                typedHolder.Cell.Size = CalendarBandSize.Medium;
                typedHolder.Cell.Appearance = item.Appearance;
                typedHolder.Cell.IsSingleLine = true;
                typedHolder.Cell.Update();

                // Height is fixed to the all-day band height for size Medium and centered, so rows line
                // up regardless of the title.
                typedHolder.Cell.LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                    CalendarItemCell.GetAlldayBandHeight(CalendarBandSize.Medium)) { Gravity = GravityFlags.CenterVertical };

                // RadioButton が選択状態かどうか。
                typedHolder.SelectedIndexListener.Disposable = SelectedIndex.SubscribeWeakWithLogging(x => typedHolder.RadioButton.Checked = position == x);
            }

            /// <summary>
            /// Attaches the click handler once, when the holder is created, rather than on every
            /// bind.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder = new ViewHolder(this, parent);

                // Reads AdapterPosition at click time instead of capturing it, because holders are
                // reused for other positions.
                // Forced, so a tap on the already selected row is reported too.
                viewHolder.ItemView.Click += (sender, e) => { _selectedIndex.SetValueAndForceNotify(viewHolder.AdapterPosition); };

                return viewHolder;
            }
        }

        /// <summary>
        /// Set in BuildDialog and read when the dialog is shown; it is null before BuildDialog
        /// runs.
        /// </summary>
        private Adapter? _adapter;

        /// <summary>
        /// Builds the dialog instance with its arguments already bundled. TResult is passed to
        /// args.ToBundle as the result type the caller expects. selectedIndex defaults to 0, the
        /// first row.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(TParameter? parameter, string? title, string? message, bool cancelable, CalendarItemCellSingleChoiceItemsDialog.Item[] items, int selectedIndex = 0)
            where TDialog : CalendarItemCellSingleChoiceItemsDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = cancelable,
                SelectedIndex = selectedIndex,
                Parameter = parameter,
                Items = items,
            };

            return new TDialog() { Arguments = args.ToBundle<TResult>() };
        }

        /// <summary>
        /// Inflates the list layout as the builder's view and wires the adapter's selection to the
        /// result. The adapter is bound to the dialog view's lifecycle owner.
        /// </summary>
        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var inflater = LayoutInflater.FromContext(builder.Context);
            var view = inflater.Inflate(Resource.Layout.dialog_clickable_list, null);

            var list = view.FindById<RecyclerView>(Resource.Id.list);

            var layoutManager = new LinearLayoutManager(builder.Context, LinearLayoutManager.Vertical, false);
            list.SetLayoutManager(layoutManager);

            _adapter = new Adapter(DialogViewLifecycleOwner, args.Items, args.SelectedIndex);
            list.SetAdapter(_adapter);
            _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(list));

            builder.SetView(view);

            // The adapter forces a notification on every click, so each value after the first is a
            // tap, even one on the row already checked. The tap reports its index and dismisses
            // the dialog.
            _adapter.SelectedIndex
                .Skip(1) // 初期値を通知しない。
                .SubscribeWeakWithLogging(x =>
                {
                    OnDialogResult(false, x);
                    this.Dismiss();
                })
                .AddTo(ViewCleanable);
        }

        /// <summary>
        /// The button lookup waits for ShowEvent because AlertDialog creates its buttons only when
        /// shown, so GetButton would return null earlier. From then on, the positive button tracks
        /// HasValidSelection and is disabled while the index is out of range.
        /// </summary>
        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);

            dialog.ShowEvent += (_, __) =>
            {
                var button = dialog.GetButton((int)DialogButtonType.Positive);
                if (button != null && _adapter != null)
                    _adapter.HasValidSelection
                        .DistinctUntilChanged()
                        .SubscribeWeakWithLogging(x => button.Enabled = x)
                        .AddTo(ViewCleanable);
            };
        }

        /// <summary>
        /// Reports SelectedIndex as default(int), which is 0. The index of a canceled result
        /// therefore does not mean that row 0 was chosen.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, default);
        }

        /// <summary>
        /// Reads Args back from the fragment Arguments so the caller's Parameter is returned
        /// unchanged in every result, then passes the result to SetResult.
        /// </summary>
        private void OnDialogResult(bool isCanceled, int selectedIndex)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments);
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                SelectedIndex = selectedIndex,
                Parameter = args.Parameter
            };

            SetResult(result);
        }
    }
}
