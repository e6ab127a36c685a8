/*
 * Shows a list of items as a dialog and reports which row was tapped; each item may carry a
 * description, an icon or a section-header role. The static factories serialize title, message,
 * parameter and items into the fragment's Arguments bundle. BuildDialog fills a RecyclerView with
 * the given Args through the nested Adapter. A row click writes its position into the adapter's
 * SelectedIndex, and the subscriber turns that into a non-cancelled AnonymousResult and dismisses
 * the dialog; cancelling reports index -1 instead. Both result paths decode Parameter again from
 * Arguments, so it reaches the result as Create stored it.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Media;
using JetBrains.Annotations;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// TParameter is a caller value stored in Args and copied into every result, whether cancelled
    /// or not.
    /// </summary>
    public abstract class DescriptableActionSheetDialog<TParameter>
        : GarvivikDialogBase<DescriptableActionSheetDialog<TParameter>.Args, DescriptableActionSheetDialog<TParameter>.AnonymousResult>
    {
        #region Static

        public static TDialog Create<TDialog>(TParameter parameter, string title, string message, bool cancelable, IReadOnlyList<DescriptableActionSheetDialog.Item> items)
            where TDialog : DescriptableActionSheetDialog<TParameter>, new()
            => Create<TDialog, AnonymousResult>(parameter, title, message, cancelable, items);

        /// <summary>
        /// TResult may be a subclass of AnonymousResult; ToBundle stores its full name in Args only
        /// when it is not AnonymousResult itself.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(TParameter parameter, string title, string message, bool cancelable, IReadOnlyList<DescriptableActionSheetDialog.Item> items)
            where TDialog : DescriptableActionSheetDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = cancelable,
                Parameter = parameter,
                Items = items,
            };

            // OnDialogResult reads Parameter back from this bundle, so Arguments must be in place
            // before any result is produced.
            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>(),
            };
            return dialog;
        }

        #endregion Static

        private Adapter _adapter;
        /// <summary>
        /// Written here but never read; it keeps a reference to the selection subscription for as
        /// long as the dialog instance lives.
        /// </summary>
        [UsedImplicitly]
        private IDisposable _listener;

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var inflater = LayoutInflater.FromContext(builder.Context);

            // The inflated layout must contain a RecyclerView with id Recycler_List, or the lookup
            // below finds nothing to fill.
            var dialogView = inflater.Inflate(Resource.Layout.Dialog_ListContainer, null);
            var recyclerView = dialogView.FindById<RecyclerView>(Resource.Id.Recycler_List);

            _adapter = new Adapter(DialogViewLifecycleOwner, args.Items);
            // Each position written by a row click ends the dialog: the result is set first and
            // Dismiss follows.
            _listener = _adapter
                .SelectedIndex
                .SkipLatestValueOnSubscribe()
                .SubscribeWeakWithLogging(x =>
                {
                    OnDialogResult(false, x);
                    Dismiss();
                });

            recyclerView.SetLayoutManager(new LinearLayoutManager(builder.Context, LinearLayoutManager.Vertical, false));
            recyclerView.SetAdapter(_adapter);
            _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(recyclerView));

            builder.SetView(dialogView);
        }

        /// <summary>
        /// Cancellation reports -1 as the index, which never matches a row, since positions start
        /// at 0.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, -1);
        }

        /// <summary>
        /// SelectedIndex is a position in the Items list given to Create, with header rows counted;
        /// for example, items [header, A, B] and a tap on B give 2.
        /// </summary>
        private void OnDialogResult(bool isCanceled, int selectedIndex)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments);

            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                SelectedIndex = selectedIndex,
                Parameter = args.Parameter,
            };
            SetResult(result);
        }

        /// <summary>
        /// Keys 4 and 5 continue after the DialogArgs keys 0 to 3; reusing one of those numbers
        /// would clash in the serialized data.
        /// </summary>
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject(false)]
        public class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public TParameter Parameter { get; set; }

            [Key(5)]
            public IReadOnlyList<DescriptableActionSheetDialog.Item> Items { get; set; }
        }

        /// <summary>
        /// IsCanceled true goes with SelectedIndex -1; otherwise SelectedIndex is the clicked row's
        /// position.
        /// </summary>
        [MessagePackObject(false)]
        public class AnonymousResult : DialogResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public int SelectedIndex { get; set; }

            [Key(2)]
            public TParameter Parameter { get; set; }
        }

        /// <summary>
        /// Maps each Item to one of three row views and publishes clicks through SelectedIndex;
        /// header rows get no click handler, so they can never be selected.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            [DrawableRes]
            private const int _createNewDrawableResId = Resource.Drawable.tostring_icon_createnew_24;

            private readonly IReadOnlyList<DescriptableActionSheetDialog.Item> _items;

            /// <summary>
            /// Starts at -1, meaning nothing chosen yet; only row clicks change it.
            /// </summary>
            private readonly ReactiveProperty<int> _selectedIndex = new ReactiveProperty<int>(-1);

            public override int ItemCount => _items.Count;

            public IReadOnlyReactiveProperty<int> SelectedIndex => _selectedIndex;

            private enum ViewType
            {
                MainTextOnly,
                MainTextWithDescription,
                SectionHeader,
            }

            public Adapter(ILifecycleOwner owner, IReadOnlyList<DescriptableActionSheetDialog.Item> items) : base(owner)
            {
                _items = items;
            }

            public override long GetItemId(int position) => position;

            /// <summary>
            /// The case order decides the view: a header is checked before a description, so an
            /// Item with IsSectionHeader true and a Description still renders as a header. An
            /// empty-string Description is non-null and still selects the two-line view.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                var datum = _items[position];

                switch (datum)
                {
                    case null:
                        return (int)ViewType.MainTextOnly;
                    case { IsSectionHeader: true }:
                        return (int)ViewType.SectionHeader;
                    case { Description: { } }:
                        return (int)ViewType.MainTextWithDescription;
                    default:
                        return (int)ViewType.MainTextOnly;
                }
            }

            /// <summary>
            /// Headers only get their title; every other row is cast to OneLineListItem, and the
            /// TwoLineListItem rows made for descriptions are then filled through that same path.
            /// </summary>
            public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
            {
                var datum = _items[position];
                if (holder.ItemViewType == (int)ViewType.SectionHeader)
                {
                    var itemView = (SectionHeaderListItem)((RecyclerViewViewHolder<View>)holder).ItemView;

                    itemView.Title = datum.MainText;
                }
                else
                {
                    var itemView = (OneLineListItem)((RecyclerViewViewHolder<View>)holder).ItemView;

                    // アイコン用意
                    int drawable = datum.IconResource ?? (datum.IsCreateNew ? _createNewDrawableResId : 0);

                    // 反映
                    {
                        itemView.Title = datum.MainText;

                        // The drawable is taken from IconResource first, then from the create-new
                        // icon when IsCreateNew is set, and is otherwise 0. For example,
                        // IconResource null with IsCreateNew true gives the create-new icon, while
                        // both unset gives 0 and no icon is assigned.
                        if (drawable != 0)
                        {
                            itemView.SetIconResource(drawable);
                            // Center shows the drawable unscaled in the middle; FitCenter scales
                            // it to fit the icon view.
                            itemView.SetIconScaleType(datum.IsFixedDrawableSize ? ImageView.ScaleType.Center : ImageView.ScaleType.FitCenter);
                        }

                        // Visibility is written on every bind even when no icon was assigned
                        // above, so a recycled row keeps its old drawable but hides it.
                        itemView.IconVisibility = (datum.IconResource != null || datum.IsCreateNew).ToViewState();

                        // A null IconColor restores the view's default tint, clearing a tint left
                        // by the previous item in a recycled row.
                        itemView.IconTintList = datum.IconColor?.ToColorStateList() ?? itemView.DefaultIconTintList;
                        // Both flags are written on every bind, clearing states left by a previous
                        // item in a recycled row.
                        itemView.Selected = datum.IsHighlighted;
                        itemView.Activated = datum.IsCreateNew;

                        if (itemView is TwoLineListItem twoLineItemView)
                        {
                            twoLineItemView.Description = datum.Description ?? "";
                        }
                    }
                }
            }

            /// <summary>
            /// viewType must be a ViewType value from GetItemViewType; any other value throws
            /// ArgumentException.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                View itemView;
                switch ((ViewType)viewType)
                {
                    case ViewType.MainTextOnly:
                        itemView = new OneLineListItem(parent.Context);
                        break;
                    case ViewType.MainTextWithDescription:
                        itemView = new TwoLineListItem(parent.Context);
                        break;
                    case ViewType.SectionHeader:
                        itemView = new SectionHeaderListItem(parent.Context);
                        break;
                    default:
                        throw new ArgumentException();
                }

                var viewHolder = RecyclerViewViewHolder.FromView(this, itemView);

                // Only the horizontal padding is replaced; the view's own top and bottom padding
                // are kept.
                var paddingX = parent.Resources.GetDimensionPixelOffset(Resource.Dimension.common_padding_horizontal);
                itemView.SetPadding(paddingX, itemView.PaddingTop, paddingX, itemView.PaddingBottom);

                if (viewType != (int)ViewType.SectionHeader)
                {
                    // AdapterPosition is read when the click happens, so a recycled holder reports
                    // the row it currently shows.
                    itemView.Click += (sender, e) => _selectedIndex.Value = viewHolder.AdapterPosition;
                }

                return viewHolder;
            }
        }
    }

    /// <summary>
    /// Fixes TParameter to Unit and defines Item; its factories pass default as the parameter.
    /// </summary>
    public abstract class DescriptableActionSheetDialog : DescriptableActionSheetDialog<Unit>
    {
        #region Static

        public static TDialog Create<TDialog>(string title, string message, bool cancelable, IReadOnlyList<Item> items)
            where TDialog : DescriptableActionSheetDialog, new()
            => Create<TDialog, AnonymousResult>(title, message, cancelable, items);

        public static TDialog Create<TDialog, TResult>(string title, string message, bool cancelable, IReadOnlyList<Item> items)
            where TDialog : DescriptableActionSheetDialog, new()
            where TResult : AnonymousResult, new()
            => Create<TDialog, TResult>(default, title, message, cancelable, items);

        #endregion Static

        /// <summary>
        /// Serializable row description stored inside Args; keys 0 to 7 fix its serialized layout.
        /// </summary>
        [MessagePackObject(false)]
        public class Item
        {
            [Key(0)]
            public string MainText { get; set; }

            [Key(1)]
            public string Description { get; set; }

            /// <summary>
            /// When set, this icon takes precedence over the create-new icon and makes the icon
            /// visible.
            /// </summary>
            [Key(2)]
            [DrawableRes]
            public int? IconResource { get; set; }

            [Key(3)]
            public Color? IconColor { get; set; }

            [Key(4)]
            public bool IsHighlighted { get; set; }

            /// <summary>
            /// Without IconResource, this shows the create-new icon; it also marks the row
            /// Activated.
            /// </summary>
            [Key(5)]
            public bool IsCreateNew { get; set; }

            /// <summary>
            /// Header rows show only MainText and cannot be clicked.
            /// </summary>
            [Key(6)]
            public bool IsSectionHeader { get; set; }

            [Key(7)]
            public bool IsFixedDrawableSize { get; set; }
        }
    }
}
