/*
 * Shows a bottom sheet listing rows of main text, each with an optional description and icon, and
 * returns the index of the tapped row. Create serializes the items and a caller parameter into
 * Args. OnViewCreated builds a RecyclerView with an Adapter whose SelectedIndex starts at -1, and
 * the first change of that index produces a non-canceled result and dismisses the sheet. Canceling
 * returns index -1, and both paths echo the Parameter back from the stored Args.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.Generic;

using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;

using Android.App;
using Android.Views;
using Android.Runtime;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text.Method;
using Android.Widget;

using JetBrains.Annotations;
using MessagePack;

using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using AndroidX.Core.Content;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Non-generic form for callers without a parameter. Its Create overloads pass Unit.Default,
    /// and it hosts the shared Item type.
    /// </summary>
    public abstract class DescriptableBottomSheetDialog : DescriptableBottomSheetDialog<Unit>
    {
        public static TDialog Create<TDialog>(IReadOnlyList<Item> items) where TDialog : DescriptableBottomSheetDialog, new()
            => Create<TDialog, AnonymousResult>(items);

        public static TDialog Create<TDialog, TResult>(IReadOnlyList<Item> items) where TDialog : DescriptableBottomSheetDialog, new() where TResult : DescriptableBottomSheetDialog<Unit>.AnonymousResult, new()
            => Create<TDialog, TResult>(Unit.Default, items);

        /// <summary>
        /// One row of the sheet. A null Description selects the one-line layout, and IsCreateNew
        /// supplies the create-new icon when IconResource is null.
        /// </summary>
        [MessagePackObject]
        public class Item
        {
            [Key(0)]
            public string? MainText { get; set; }

            [Key(1)]
            public string? Description { get; set; }

            [Key(2)]
            [DrawableRes]
            public int? IconResource { get; set; }

            [Key(3)]
            public Garvivik.Shared.Media.Color? IconColor { get; set; }

            [Key(4)]
            public bool IsHighlighted { get; set; }

            [Key(5)]
            public bool IsCreateNew { get; set; }
        }
    }

    public abstract class DescriptableBottomSheetDialog<TParameter> : GarvivikBottomSheetDialogBase<DescriptableBottomSheetDialog<TParameter>.Args, DescriptableBottomSheetDialog<TParameter>.AnonymousResult>
    {
        [MessagePackObject(false), Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public class Args : BottomSheetDialogArgs<AnonymousResult>
        {
            [Key(1)]
            public TParameter Parameter { get; set; }

            [Key(2)]
            public IReadOnlyList<DescriptableBottomSheetDialog.Item> Items { get; set; }
        }

        /// <summary>
        /// One result type serves both a tap and a cancel; a canceled result carries SelectedIndex
        /// -1.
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

        private class Adapter : CleanableRecyclerViewAdapter
        {
            readonly IReadOnlyList<DescriptableBottomSheetDialog.Item> _items;

            public override int ItemCount => _items.Count;

            /// <summary>
            /// -1 means nothing has been chosen yet. The subscription in OnViewCreated skips this
            /// starting value.
            /// </summary>
            private readonly ReactiveProperty<int> _selectedIndex = new ReactiveProperty<int>(-1);
            public IReadOnlyReactiveProperty<int> SelectedIndex => _selectedIndex;

            [DrawableRes]
            private const int _createNewDrawableResId = Resource.Drawable.creatable_item_icon;

            public Adapter(ILifecycleOwner owner, IReadOnlyList<DescriptableBottomSheetDialog.Item> items) : base(owner)
            {
                _items = items;
            }

            public override long GetItemId(int position) => position;

            /// <summary>
            /// Only a null Description picks the one-line view; an empty string still gets the
            /// two-line view.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                var item = _items[position];

                if (item.Description == null)
                    return (int)ViewType.MainTextOnly;

                return (int)ViewType.MainTextWithDescription;
            }

            /// <summary>
            /// Icon choice: IconResource wins. Otherwise IsCreateNew gives the create-new drawable,
            /// and if neither applies, 0 is passed and the icon is hidden, because visibility needs
            /// IsCreateNew or an IconResource.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item = _items[position];
                var view = ((RecyclerViewViewHolder<OneLineListItem>)holder).ItemView;

                // 一覧で 表示する view を作る、 更新する。

                var resId = item.IconResource ?? (item.IsCreateNew ? _createNewDrawableResId : 0);
                view.Title = item.MainText;
                view.SetIconResource(resId);
                view.IconVisibility = (item.IsCreateNew || item.IconResource != null).ToViewState();
                // A null IconColor falls back to the view's default tint, so a recycled row never
                // keeps the previous row's color.
                view.IconTintList = item.IconColor?.ToColorStateList() ?? view.DefaultIconTintList;
                // Selected marks highlighted rows and Activated marks create-new rows. Both are
                // set on every bind, so reused views are reset.
                view.Selected = item.IsHighlighted;
                view.Activated = item.IsCreateNew;

                // Both row types are bound through the one-line holder type; the description is
                // set only on two-line views.
                if (view is TwoLineListItem twoLineView)
                {
                    twoLineView.Description = item.Description ?? "";
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Any view type other than MainTextOnly gets a two-line row.
                var view = ((ViewType)viewType) switch
                {
                    ViewType.MainTextOnly => new OneLineListItem(parent.Context),
                    _ => new TwoLineListItem(parent.Context),
                };
                var viewHolder = RecyclerViewViewHolder.FromView(this, view);

                // Replaces only the left and right padding with the sheet's side padding and keeps
                // the view's own top and bottom padding.
                var padding = parent.Resources.GetDimensionPixelOffset(Resource.Dimension.bottom_sheet_dialog_item_side_padding);
                view.SetPadding(padding, view.PaddingTop, padding, view.PaddingBottom);

                // AdapterPosition is read when the click happens, not captured here, because
                // holders are reused for other positions.
                view.Click += (sender, e) => { _selectedIndex.Value = viewHolder.AdapterPosition; };

                return viewHolder;
            }

            enum ViewType
            {
                MainTextOnly,
                MainTextWithDescription
            }
        }

        /// <summary>
        /// Created in OnViewCreated.
        /// </summary>
        private Adapter _adapter;

        [UsedImplicitly]
        private IDisposable _listener;

        protected override int LayoutResource => Resource.Layout.dialog_list_bottom_sheet;

        public static TDialog Create<TDialog>(TParameter parameter, IReadOnlyList<DescriptableBottomSheetDialog.Item> items) where TDialog : DescriptableBottomSheetDialog<TParameter>, new()
            => Create<TDialog, AnonymousResult>(parameter, items);

        /// <summary>
        /// Builds the dialog with its arguments bundled. ToBundle records TResult's full name only
        /// when it differs from AnonymousResult.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(TParameter parameter, IReadOnlyList<DescriptableBottomSheetDialog.Item> items) where TDialog : DescriptableBottomSheetDialog<TParameter>, new() where TResult : AnonymousResult, new()
        {
            var args = new Args
            {
                Parameter = parameter,
                Items = items,
            };

            return new TDialog() { Arguments = args.ToBundle<TResult>() };
        }

        /// <summary>
        /// Subscribes before the adapter is attached. SkipLatestValueOnSubscribe drops the -1 held
        /// at subscription time, so only a tap reaches OnDialogResult.
        /// </summary>
        protected override void OnViewCreated(View view, Args args)
        {
            var list = view.FindById<RecyclerView>(Resource.Id.list);

            _adapter = new DescriptableBottomSheetDialog<TParameter>.Adapter(DialogViewLifecycleOwner, args.Items);
            _listener = _adapter.SelectedIndex
                .SkipLatestValueOnSubscribe()
                .SubscribeWeakWithLogging(x => 
                {
                    OnDialogResult(false, x);
                    this.Dismiss();
                });

            var viewManager = new LinearLayoutManager(view.Context, RecyclerView.Vertical, false);
            list.SetLayoutManager(viewManager);

            list.SetAdapter(_adapter);
            _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(list));
        }

        /// <summary>
        /// A cancel reports -1, the same value that means no selection in the adapter.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, -1);
        }

        /// <summary>
        /// Reads Args back from Arguments so the caller's Parameter is returned with the index,
        /// then passes the result to SetResult.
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
    }
}
