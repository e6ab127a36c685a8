/*
 * Shows an alert dialog whose rows sit in a RecyclerView. Each row is either a checkable entry
 * (main text, optional description, icon, highlight) or a "create new" entry. The Create factories
 * put every setting, including a caller-chosen parameter, into an Args bundle on the fragment.
 * BuildDialog reads those Args, builds the adapter and wires the buttons. The adapter owns the set
 * of ticked positions, which the positive button reads at click time. A tap on a create-new row
 * goes through the adapter's subject to the dialog, which reports a CreateNew result and dismisses
 * itself. The non-generic subclass fixes the parameter to Unit and holds the Item and ResultState
 * types.
 */
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Subjects;
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics.Drawables;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Annotations;
    using AndroidX.AppCompat.App;
    using AndroidX.Core.Content;
    using AndroidX.RecyclerView.Widget;
    using JetBrains.Annotations;
    using Components;
    using Helpers;
    using Infrastructures;
    using Reactive;
    using Shared.Media;
    using Garvivik.Client.Droid.Views.Controls;

    /// <summary>
    /// TParameter is opaque to the dialog: it is copied from Args into every result unchanged,
    /// whichever button or row ended the dialog.
    /// </summary>
    public abstract class DescriptableMultipleChoiceItemsDialog<TParameter> : GarvivikDialogBase<DescriptableMultipleChoiceItemsDialog<TParameter>.Args,
        DescriptableMultipleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        /// <summary>
        /// necessary for save IDisposable.
        /// </summary>
        [UsedImplicitly]
        private IDisposable? _listener;

        /// <summary>
        /// Shortcut that passes AnonymousResult as the result type.
        /// </summary>
        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<DescriptableMultipleChoiceItemsDialog.Item> items,
            string? negativeButtonTitle = null)
            where TDialog : DescriptableMultipleChoiceItemsDialog<TParameter>, new() =>
            Create<TDialog, AnonymousResult>(parameter, title, message, cancelable, positiveButtonTitle, items, negativeButtonTitle);

        /// <summary>
        /// TResult only decides the type given to ToBundle; the dialog itself keeps no constructor
        /// state, and every later step reads its settings back from Arguments.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<DescriptableMultipleChoiceItemsDialog.Item> items,
            string? negativeButtonTitle = null)
            where TDialog : DescriptableMultipleChoiceItemsDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // Only null is replaced by the app's cancel string; an empty string is kept and gives
            // a blank button title.
            negativeButtonTitle ??= Android.App.Application.Context.Resources!.GetString(Resource.String.cancel);

            var arg = new Args
            {
                Title = title,
                Message = message,
                Cancelable = cancelable,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                Parameter = parameter,
                Items = items,
            };
            // The new() constraint exists because the dialog is constructed here and configured
            // solely through its Arguments bundle.
            var dialog = new TDialog
            {
                Arguments = arg.ToBundle<TResult>(),
            };

            return dialog;
        }

        /// <summary>
        /// Called with the Args decoded from the bundle; it creates a fresh adapter each time it
        /// runs, so ticks start again from each Item's IsSelected flag.
        /// </summary>
        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var inflater = LayoutInflater.FromContext(builder.Context)!;
            var root = inflater.Inflate(Resource.Layout.dialog_descriptable_multiple_choice_items, null)!;
            var recyclerView = root.FindById<RecyclerView>(Resource.Id.recyclerView);

            // _adapter must be set before the button lambdas below run, because the positive
            // handler reads its SelectedIndices when clicked.
            _adapter = new Adapter(DialogViewLifecycleOwner, args.Items);
            // The tapped row's position arrives as x and is wrapped in a one-element array. For
            // example, a tap on row 3 reports state CreateNew with SelectedIndices {3}, then
            // closes the dialog without any positive-button result.
            _listener = _adapter.OnCreateNew.SubscribeWeakWithLogging<int>(x =>
            {
                OnDialogResult(DescriptableMultipleChoiceItemsDialog.ResultState.CreateNew, new[] { x });
                Dismiss();
            });
            // Vertical and not reversed, so row 0 is at the top.
            recyclerView.SetLayoutManager(new LinearLayoutManager(builder.Context, RecyclerView.Vertical, false));
            recyclerView.SetAdapter(_adapter);
            _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(recyclerView));

            // 空のビューを登録
            var emptyView = root.FindById<View>(Resource.Id.emptyView);
            _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterEmptyViewObserver(recyclerView, emptyView));

            // ToArray copies the set at click time. The order follows HashSet enumeration, which
            // is not necessarily ascending.
            builder.SetPositiveButton(args.PositiveButtonTitle,
                (s, e) => OnDialogResult(DescriptableMultipleChoiceItemsDialog.ResultState.Accepted, _adapter.SelectedIndices.ToArray()));

            // Canceled results carry a null SelectedIndices, so receivers must check State before
            // reading the indices.
            builder.SetNegativeButton(args.NegativeButtonTitle,
                (s, e) => OnDialogResult(DescriptableMultipleChoiceItemsDialog.ResultState.Canceled, default!));

            builder.SetView(root);
        }

        private Adapter _adapter = default!;

        /// <summary>
        /// Back press or an outside tap reports the same Canceled result as the negative button,
        /// also with null indices.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(DescriptableMultipleChoiceItemsDialog.ResultState.Canceled, default!);
        }

        /// <summary>
        /// Parameter is re-read from the Arguments bundle on every call instead of being held in a
        /// field.
        /// </summary>
        private void OnDialogResult(DescriptableMultipleChoiceItemsDialog.ResultState state, int[] selectedIndices)
        {
            var arg = FragmentArgs.FromArgument<Args>(Arguments);
            var result = new AnonymousResult
            {
                State = state,
                SelectedIndices = selectedIndices,
                Parameter = arg.Parameter,
            };
            SetResult(result);
        }

        /// <summary>
        /// MessagePack keys must stay unique and unchanged for the bundle to decode back into the
        /// same properties.
        /// </summary>
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)] public string PositiveButtonTitle { get; set; } = default!;
            [Key(5)] public string NegativeButtonTitle { get; set; } = default!;
            [Key(6)] public TParameter Parameter { get; set; } = default!;
            [Key(7)] public IReadOnlyList<DescriptableMultipleChoiceItemsDialog.Item> Items { get; set; } = default!;
        }

        /// <summary>
        /// Combined with State, this tells the receiver which path closed the dialog: Accepted with
        /// the ticked indices, CreateNew with one index, or Canceled with null.
        /// </summary>
        [MessagePackObject]
        public class AnonymousResult : DialogResult
        {
            [Key(0)] public DescriptableMultipleChoiceItemsDialog.ResultState State { get; set; }
            [Key(1)] public IReadOnlyCollection<int> SelectedIndices { get; set; } = default!;
            [Key(2)] public TParameter Parameter { get; set; } = default!;
        }

        /// <summary>
        /// Holds the items and the live selection, and exposes create-new taps as an observable for
        /// the dialog to subscribe to.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// GetItemViewType picks one of these per row; OnCreateViewHolder gives CreateNew a
            /// plain list item and every other value a checkable holder.
            /// </summary>
            private enum ViewType
            {
                MainTextOnly,
                MainTextWithDescription,
                CreateNew,
            }

            [DrawableRes]
            private const int _createNewDrawableResId = Resource.Drawable.adecorationic_add_multi;

            /// <summary>
            /// Seeds the selection from the IsSelected flags; for example, items whose indices 0
            /// and 2 are flagged start as {0, 2}.
            /// </summary>
            public Adapter(ILifecycleOwner owner, IReadOnlyList<DescriptableMultipleChoiceItemsDialog.Item> items) : base(owner)
            {
                _items = items;
                _selectedIndices.UnionWith(Enumerable.Range(0, items.Count).Where(x => items[x].IsSelected));
            }

            private readonly IReadOnlyList<DescriptableMultipleChoiceItemsDialog.Item> _items;
            private readonly HashSet<int> _selectedIndices = new();
            private readonly Subject<int> _onCreateNew = new();

            public override int ItemCount => _items.Count;
            public IReadOnlyCollection<int> SelectedIndices => _selectedIndices;
            public IObservable<int> OnCreateNew => _onCreateNew;

            /// <summary>
            /// Ids equal positions, which holds only because the item list never changes after
            /// construction.
            /// </summary>
            public override long GetItemId(int position) => position;

            /// <summary>
            /// IsCreateNew wins over a description. Any non-null description counts, so Description
            /// "" yields MainTextWithDescription, while Bind then hides the empty text.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                var item = _items[position];
                if (item.IsCreateNew) return (int)ViewType.CreateNew;
                if (item.Description != null) return (int)ViewType.MainTextWithDescription;
                return (int)ViewType.MainTextOnly;
            }

            /// <summary>
            /// Dispatches on the holder's runtime type. Checkable rows receive their ticked state
            /// from the selection set; create-new rows are filled field by field.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                DescriptableMultipleChoiceItemsDialog.Item item = _items[position];
                // An explicit IconResource wins. Create-new rows fall back to the add drawable.
                // Otherwise 0 is passed.
                var icon = item.IconResource ?? (item.IsCreateNew ? _createNewDrawableResId : 0);

                switch (holder)
                {
                    case OneLineCheckableItemViewHolder checkableItemHolder:
                        checkableItemHolder.Bind(checkableItemHolder.ItemView.Context!.GetGarvivikTheme(), item, _selectedIndices.Contains(position));
                        break;
                    case RecyclerViewViewHolder<OneLineListItem> { ItemView: var itemView }:
                        itemView.Title = item.MainText;
                        itemView.IconVisibility = (item.IsCreateNew || item.IconResource != null).ToViewState();
                        // A null IconColor restores the view's default tint, so a recycled row
                        // does not keep an earlier item's tint.
                        itemView.IconTintList = item.IconColor?.ToColorStateList() ?? itemView.DefaultIconTintList;
                        itemView.SetIconResource(icon);
                        // Selected mirrors the highlight flag, and Activated marks the row as
                        // create-new for the view's state-based styling.
                        itemView.Selected = item.IsHighlighted;
                        itemView.Activated = item.IsCreateNew;
                        break;
                }
            }

            /// <summary>
            /// Click and checkbox handlers are attached once here, not in OnBindViewHolder, so
            /// recycling a holder does not stack handlers.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var vt = (ViewType)viewType;
                if (vt == ViewType.CreateNew)
                {
                    var viewHolder = RecyclerViewViewHolder.FromView<OneLineListItem>(this, new OneLineListItem(parent.Context!));
                    // AdapterPosition is read when the click happens, so a recycled holder reports
                    // its current row rather than the row it was created for.
                    viewHolder.ItemView.Click += (sender, e) => _onCreateNew.OnNext(viewHolder.AdapterPosition);
                    return viewHolder;
                }
                else
                {
                    var viewHolder = new OneLineCheckableItemViewHolder(this, parent);
                    viewHolder.SetThemeAppearance(parent.Context!.GetGarvivikTheme());
                    // Keyed by the holder's current position at the moment of the change. Setting
                    // Checked during Bind fires this too when the value differs, but Bind sets the
                    // state already recorded for that position, so nothing changes.
                    viewHolder.CheckBox.CheckedChange += (sender, e) =>
                    {
                        if (e.IsChecked) _selectedIndices.Add(viewHolder.AdapterPosition);
                        else _selectedIndices.Remove(viewHolder.AdapterPosition);
                    };
                    return viewHolder;
                }
            }

            /// <summary>
            /// Wraps list_one_line_checkable_item and looks up its icon, title, description and
            /// checkbox once, by their Android resource ids.
            /// </summary>
            private class OneLineCheckableItemViewHolder : RecyclerViewViewHolder
            {
                public ImageView Icon { get; }
                public TextView Title { get; }
                public TextView Description { get; }
                public CheckBox CheckBox { get; }

                public OneLineCheckableItemViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.list_one_line_checkable_item)
                {
                    Icon = ItemView.FindById<ImageView>(Android.Resource.Id.Icon)!;
                    Title = ItemView.FindById<TextView>(Android.Resource.Id.Title)!;
                    Description = ItemView.FindById<TextView>(Android.Resource.Id.Text1)!;
                    CheckBox = ItemView.FindById<CheckBox>(Android.Resource.Id.Checkbox)!;
                }

                /// <summary>
                /// Every property is set on each bind, since a recycled holder still shows whatever
                /// the previous item left behind.
                /// </summary>
                public void Bind(Themes.IGarvivikTheme theme, DescriptableMultipleChoiceItemsDialog.Item item, bool isChecked)
                {
                    var icon = item.IconResource ?? (item.IsCreateNew ? Resource.Drawable.adecorationic_add_multi : 0);
                    CheckBox.Checked = isChecked;
                    Title.Text = item.MainText;
                    // Shown only when the text is neither null nor empty.
                    Description.Visibility = (!string.IsNullOrEmpty(item.Description)).ToViewState();
                    Description.Text = item.Description;
                    Icon.Visibility = (item.IsCreateNew || item.IconResource != null).ToViewState();
                    // Tint priority: the item's IconColor first, then the theme main color for
                    // highlighted or create-new rows, otherwise null, which means no tint.
                    Icon.ImageTintList = item.IconColor?.ToColorStateList() ?? (item.IsHighlighted || item.IsCreateNew ? theme.MainColor.ToColorStateList() : null);
                    Icon.SetImageResource(icon);
                    var outValue = new TypedValue();
                    // Resolves the theme's selectableItemBackground on every bind, so each row
                    // gets its own drawable instance.
                    ItemView.Context!.Theme!.ResolveAttribute(Resource.Attribute.selectableItemBackground, outValue, true);
                    var background = ContextCompat.GetDrawable(ItemView.Context!, outValue.ResourceId)!;
                    if (item.IsHighlighted)
                    {
                        // LayerDrawable paints later layers on top, so the highlight color is
                        // drawn over the selectable background.
                        ItemView.Background = new LayerDrawable(new Drawable[] { background, new ColorDrawable(theme.GetHighlightBackgroundColor()), });
                    }
                    else
                    {
                        // Reset explicitly so a recycled, previously highlighted holder loses its
                        // color layer.
                        ItemView.Background = background;
                    }
                }

                /// <summary>
                /// Called once at holder creation because the checkbox tint depends only on the
                /// theme, not on the item.
                /// </summary>
                public void SetThemeAppearance(Themes.IGarvivikTheme theme)
                {
                    CheckBox.CompoundDrawableTintList = theme.MainColor.ToColorStateList(Android.Resource.Attribute.StateChecked, ContextCompat.GetColor(CheckBox.Context!, Resource.Color.garvivik_primary_dark));
                }
            }
        }
    }

    /// <summary>
    /// Fixes TParameter to Unit for callers that need no round-trip parameter.
    /// </summary>
    public abstract class DescriptableMultipleChoiceItemsDialog : DescriptableMultipleChoiceItemsDialog<Unit>
    {
        public static TDialog Create<TDialog>(
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<Item> items,
            string? negativeButtonTitle = null)
            where TDialog : DescriptableMultipleChoiceItemsDialog, new() =>
            Create<TDialog, AnonymousResult>(title, message, cancelable, positiveButtonTitle, items, negativeButtonTitle);

        public static TDialog Create<TDialog, TResult>(
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<Item> items,
            string? negativeButtonTitle = null)
            where TDialog : DescriptableMultipleChoiceItemsDialog, new()
            where TResult : AnonymousResult, new()
        {
            // Unit.Default fills the parameter slot, so results of this variant carry no useful
            // Parameter.
            return Create<TDialog, TResult>(Unit.Default, title, message, cancelable, positiveButtonTitle, items, negativeButtonTitle);
        }

        /// <summary>
        /// Stored in Args and decoded from the bundle, so its keys must stay stable.
        /// </summary>
        [MessagePackObject]
        public class Item
        {
            [Key(0)] public string MainText { get; set; } = default!;
            [Key(1)] public string? Description { get; set; }
            [Key(2)][DrawableRes] public int? IconResource { get; set; }
            [Key(3)] public Color? IconColor { get; set; }
            [Key(4)] public bool IsHighlighted { get; set; }

            /// <summary>
            /// 初期状態で選択済みにする場合は true にしてください。
            /// </summary>
            [Key(5)] public bool IsSelected { get; set; }
            /// <summary>
            /// A create-new row shows no checkbox; tapping it ends the dialog with a CreateNew
            /// result.
            /// </summary>
            [Key(6)] public bool IsCreateNew { get; set; }
        }

        /// <summary>
        /// Canceled comes from the negative button or a cancel, Accepted from the positive button,
        /// and CreateNew from a create-new row.
        /// </summary>
        public enum ResultState
        {
            Canceled,
            Accepted,
            CreateNew
        }
    }
}
