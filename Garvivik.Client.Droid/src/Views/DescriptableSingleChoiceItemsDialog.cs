/*
 * Shows an alert dialog listing items that each have a main text and a description, with one radio
 * button per row, and reports which item was picked. The static Create methods pack the title,
 * buttons, items, starting index and a caller value into an Args object, which is serialized into
 * the fragment's Arguments bundle; BuildDialog reads those Args back to inflate the list and wire
 * the buttons. A private RecyclerView adapter owns the selected index as a reactive property: row
 * clicks write it, bound rows observe it to check their radio button, and a derived validity flag
 * enables the positive button once the dialog is shown. The positive, negative and cancel paths
 * all end in OnDialogResult, which copies the caller value back into the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;
using ILifecycleOwner = Garvivik.Client.Droid.Views.Components.ILifecycleOwner;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// TParameter is an arbitrary caller value copied unchanged from Args into every result this
    /// dialog sets.
    /// </summary>
    public abstract class DescriptableSingleChoiceItemsDialog<TParameter> :
        GarvivikDialogBase<DescriptableSingleChoiceItemsDialog<TParameter>.Args, DescriptableSingleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        /// <summary>
        /// Created in BuildDialog and read by the button handlers and the show handler; the show
        /// handler checks it for null before use.
        /// </summary>
        private Adapter _adapter;
        
        /// <summary>
        /// Shortcut for the overload below with AnonymousResult as the result type written into the
        /// bundle.
        /// </summary>
        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            DescriptableSingleChoiceItemsDialog.Item[] items,
            int selectedIndex = 0,
            string negativeButtonTitle = null
        )
            where TDialog : DescriptableSingleChoiceItemsDialog<TParameter>, new()
        {
            return Create<TDialog, AnonymousResult>(parameter, title, message, cancelable, positiveButtonTitle, items, selectedIndex, negativeButtonTitle);
        }
        
        /// <summary>
        /// Builds the dialog instance without showing it. selectedIndex defaults to 0, the first
        /// item; a value outside 0..items.Length-1 starts the dialog with no row checked and, once
        /// shown, the positive button disabled.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            DescriptableSingleChoiceItemsDialog.Item[] items,
            int selectedIndex = 0,
            string negativeButtonTitle = null
        )
            where TDialog : DescriptableSingleChoiceItemsDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // A null negative title falls back to the app's localized cancel text.
            negativeButtonTitle ??= Android.App.Application.Context.Resources.GetString(Resource.String.text_cancel);
            
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = cancelable,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                SelectedIndex = selectedIndex,
                Parameter = parameter,
                Items = items,
            };
            
            // Args are stored in the Arguments bundle rather than in fields, so BuildDialog and
            // OnDialogResult read them back from there.
            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>()
            };
            
            return dialog;
        }

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var layoutInflater = LayoutInflater.FromContext(builder.Context);
            
            // Inflated with a null parent because the AlertDialog hosts the view through SetView
            // below.
            var view = layoutInflater.Inflate(Resource.Layout.dialog_descriptable_single_choice_items, null);
            var list = view.FindById<RecyclerView>(Resource.Id.list);
            
            var layoutManager = new LinearLayoutManager(builder.Context, LinearLayoutManager.Vertical, false);
            list.SetLayoutManager(layoutManager);
            
            // The adapter starts from args.SelectedIndex and from then on holds the current
            // selection.
            _adapter = new Adapter(DialogViewLifecycleOwner, args.Items, args.SelectedIndex);
            list.SetAdapter(_adapter);
            _adapter.RegisterAdapterDataObserver(new RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(list));
            
            builder.SetPositiveButton(args.PositiveButtonTitle, (s, e) =>
            {
                // A press with an out-of-range selection sets no result at all.
                if (_adapter.HasValidSelection.Value)
                {
                    OnDialogResult(false, _adapter.SelectedIndex.Value);
                }
            });
            
            // Cancel reports index 0 together with IsCanceled true, so receivers must check
            // IsCanceled before trusting SelectedIndex.
            builder.SetNegativeButton(args.NegativeButtonTitle, (s, e) => OnDialogResult(true, 0));
            
            builder.SetView(view);
        }

        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);
            
            // GetButton is queried in the show event, where the AlertDialog has created its
            // buttons; DistinctUntilChanged skips repeated values, and the subscription is tied to
            // ViewCleanable.
            dialog.ShowEvent += (_, __) =>
            {
                if (dialog.GetButton((int)DialogButtonType.Positive) is Button button && _adapter is object)
                {
                    _adapter
                        .HasValidSelection
                        .DistinctUntilChanged()
                        .SubscribeWeakWithLogging(x => button.Enabled = x)
                        .AddTo(ViewCleanable);
                }
            };
        }

        /// <summary>
        /// Cancelling the dialog goes through the same result path as the negative button, with
        /// index 0 and IsCanceled true.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, 0);
        }
        
        /// <summary>
        /// Args are rebuilt from the bundle only to copy Parameter into the result before SetResult
        /// delivers it.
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
        /// The MessagePack keys of this class start at 4, and each must stay unique because the
        /// object is serialized into the Arguments bundle.
        /// </summary>
        [MessagePackObject]
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public string PositiveButtonTitle { get; set; }

            [Key(5)]
            public string NegativeButtonTitle { get; set; }

            [Key(6)]
            public int SelectedIndex { get; set; }

            [Key(7)]
            public TParameter Parameter { get; set; }
            [Key(8)]
            public DescriptableSingleChoiceItemsDialog.Item[] Items { get; set; }
        }

        /// <summary>
        /// Result handed to SetResult; the TResult chosen in Create must derive from this type.
        /// </summary>
        [MessagePackObject]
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
        /// Binds the fixed item list to rows and owns the selection state shared by the rows and
        /// the positive button.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            private readonly IReadOnlyList<DescriptableSingleChoiceItemsDialog.Item> _items;
            /// <summary>
            /// Single source of the selection: row clicks write it, and each bound row and
            /// HasValidSelection observe it.
            /// </summary>
            private readonly ReactiveProperty<int> _selectedIndex;

            public override int ItemCount => _items.Count;
            
            public IReadOnlyReactiveProperty<int> SelectedIndex => _selectedIndex;

            public IReadOnlyReactiveProperty<bool> HasValidSelection { get; }
            
            public Adapter(Components.ILifecycleOwner owner, IReadOnlyList<DescriptableSingleChoiceItemsDialog.Item> items, int selectedIndex)
                : base(owner)
            {
                _items = items;
                _selectedIndex = new ReactiveProperty<int>(selectedIndex);
                // Example: with 3 items, index 2 gives true, while -1 or 3 gives false; _items
                // never changes, so ItemCount is constant.
                HasValidSelection = SelectedIndex.Select(x => x >= 0 && x < ItemCount).ToReadOnlyReactiveProperty();
            }

            /// <summary>
            /// The position is used as the item id.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }
            
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item = _items[position];
                var typedHolder = (ViewHolder) holder;
                typedHolder.MainText.Text = item.MainText;
                typedHolder.Description.Text = item.Description;
                // Holders are recycled, so assigning to the SerialDisposable disposes the
                // subscription from the previous binding and only the current position drives the
                // radio button. Example: with selection 2, the row bound at position 2 is checked
                // and every other bound row is unchecked.
                typedHolder.SelectedIndexListener.Disposable = SelectedIndex.SubscribeWeakWithLogging(x => typedHolder.RadioButton.Checked = position == x);
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder = new ViewHolder(this, parent);
                viewHolder.ItemView.Click += (sender, e) =>
                {
                    // AdapterPosition is read at click time rather than captured at creation,
                    // because a holder is rebound to other positions; if it is -1,
                    // HasValidSelection becomes false.
                    _selectedIndex.Value = viewHolder.AdapterPosition;
                };
                return viewHolder;
            }

            private class ViewHolder : RecyclerViewViewHolder
            {
                public TextView MainText { get; }
                public TextView Description { get; }
                public RadioButton RadioButton { get; }
                /// <summary>
                /// Holds at most one selection subscription per holder; replacing it disposes the
                /// earlier one.
                /// </summary>
                public SerialDisposable SelectedIndexListener { get; } = new SerialDisposable();
                
                public ViewHolder(Components.ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.dialog_descriptable_single_choice_items_item)
                {
                    // The item layout must use these built-in Android ids for the two texts and
                    // the radio button.
                    MainText = ItemView.FindById<TextView>(Android.Resource.Id.Text1);
                    Description = ItemView.FindById<TextView>(Android.Resource.Id.Text2);
                    RadioButton = ItemView.FindById<RadioButton>(Android.Resource.Id.SelectedIcon);
                }
            }
        }
    }
    
    /// <summary>
    /// Variant fixed to Unit as the caller value, for callers that need nothing echoed back.
    /// </summary>
    public abstract class DescriptableSingleChoiceItemsDialog :
        DescriptableSingleChoiceItemsDialog<System.Reactive.Unit>
    {
        public static TDialog Create<TDialog>(
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            Item[] items,
            int selectedIndex = 0,
            string negativeButtonTitle = null
        )
            where TDialog : DescriptableSingleChoiceItemsDialog, new()
        {
            return Create<TDialog, AnonymousResult>(title, message, cancelable, positiveButtonTitle, items, selectedIndex, negativeButtonTitle);
        }
        
        public static TDialog Create<TDialog, TResult>(
            string title,
            string message,
            bool cancelable,
            string positiveButtonTitle,
            Item[] items,
            int selectedIndex = 0,
            string negativeButtonTitle = null
        )
            where TDialog : DescriptableSingleChoiceItemsDialog, new()
            where TResult : AnonymousResult, new()
        {
            // Unit.Default fills the parameter slot of the generic Create.
            return Create<TDialog, TResult>(System.Reactive.Unit.Default, title, message, cancelable, positiveButtonTitle, items, selectedIndex, negativeButtonTitle);
        }
        
        /// <summary>
        /// Serialized inside Args with the dialog, so its keys must stay unique.
        /// </summary>
        [MessagePackObject]
        public class Item
        {
            [Key(0)]
            public string MainText { get; set; }
            [Key(1)]
            public string Description { get; set; }
        }
    }
}
