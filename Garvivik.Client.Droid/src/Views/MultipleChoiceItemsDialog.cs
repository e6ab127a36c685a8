/*
 * Shows a standard AlertDialog multi-choice list of plain strings and reports whether it was
 * canceled, which indices were ticked, and the caller's parameter. The Create factories store the
 * settings in an Args bundle. BuildDialog rebuilds the working selection set from that bundle,
 * converts the items into the arrays the builder needs, and attaches the handlers. The
 * multi-choice callback keeps the set in step with each tick. The positive button reports the set,
 * while the negative button and a cancel report an empty array. The non-generic subclass fixes the
 * parameter to Unit.
 */
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Reactive;
    using Android.App;
    using Android.Content;
    using AndroidX.AppCompat.App;
    using Garvivik.Client.Droid.Views.Infrastructures;
    using Reactive;

    public abstract class MultipleChoiceItemsDialog<TParameter> : GarvivikDialogBase<MultipleChoiceItemsDialog<TParameter>.Args,
        MultipleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<string> items,
            IReadOnlyCollection<int>? selectedIndices = null,
            string? negativeButtonTitle = null)
            where TDialog : MultipleChoiceItemsDialog<TParameter>, new() =>
            Create<TDialog, AnonymousResult>(parameter, title, cancelable, positiveButtonTitle, items, selectedIndices, negativeButtonTitle);

        /// <summary>
        /// TResult only selects the type passed to ToBundle; Message is always null, so only the
        /// title and list are shown.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<string> items,
            IReadOnlyCollection<int>? selectedIndices = null,
            string? negativeButtonTitle = null)
            where TDialog : MultipleChoiceItemsDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // Only null falls back to the app's cancel string; an empty string is kept.
            negativeButtonTitle ??= Application.Context.Resources!.GetString(Resource.String.cancel);

            var arg = new Args
            {
                Title = title,
                Message = null,
                Cancelable = cancelable,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                SelectedIndices = selectedIndices,
                Parameter = parameter,
                Items = items,
            };
            var dialog = new TDialog
            {
                Arguments = arg.ToBundle<TResult>(),
            };

            return dialog;
        }

        /// <summary>
        /// Assigned only in BuildDialog, which also attaches every handler that reads it.
        /// </summary>
        private System.Collections.Generic.HashSet<int> _selectedIndices = default!;

        /// <summary>
        /// Unlike the descriptable dialog, cancels here report an empty array rather than null.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, Array.Empty<int>());
        }

        private void OnDialogResult(bool isCanceled, IReadOnlyCollection<int> selectedIndices)
        {
            var arg = FragmentArgs.FromArgument<Args>(Arguments);
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                SelectedIndices = selectedIndices,
                Parameter = arg.Parameter,
            };
            SetResult(result);
        }

        /// <summary>
        /// Passes the live set itself, not a copy.
        /// </summary>
        private void OnDialogResultClick(object? s, DialogClickEventArgs e)
        {
            OnDialogResult(false, _selectedIndices);
        }

        private void OnNegativeButtonClick(object? s, DialogClickEventArgs e)
        {
            OnDialogResult(true, Array.Empty<int>());
        }

        /// <summary>
        /// e.Which is the row index. For example, starting from {0, 1}, unticking row 1 leaves {0}.
        /// </summary>
        private void OnDialogMultiChoiceClick(object? s, DialogMultiChoiceClickEventArgs e)
        {
            if (e.IsChecked)
            {
                _selectedIndices.Add(e.Which);
            }
            else
            {
                _selectedIndices.Remove(e.Which);
            }
        }

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // The ticked rows start from the stored selection, so a re-created dialog shows the
            // same ticks.
            _selectedIndices = new System.Collections.Generic.HashSet<int>(args.SelectedIndices ?? Array.Empty<int>());

            // SetMultiChoiceItems takes arrays, so the list and the initial ticks are copied into
            // two parallel arrays.
            var items = new string[args.Items.Count];
            var checkedItems = new bool[args.Items.Count];
            for (var i = 0; i < items.Length; i++)
            {
                items[i] = args.Items[i];
                // An out-of-range stored index stays in the set but ticks no row. For example, {5}
                // with three items shows nothing ticked, yet the positive button still reports 5.
                checkedItems[i] = _selectedIndices.Contains(i);
            }

            builder.SetPositiveButton(args.PositiveButtonTitle, OnDialogResultClick);
            builder.SetNegativeButton(args.NegativeButtonTitle, OnNegativeButtonClick);
            builder.SetMultiChoiceItems(items, checkedItems, OnDialogMultiChoiceClick);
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
            [Key(6)] public IReadOnlyCollection<int>? SelectedIndices { get; set; } = default!;
            [Key(7)] public TParameter Parameter { get; set; } = default!;
            [Key(8)] public IReadOnlyList<string> Items { get; set; } = default!;
        }

        /// <summary>
        /// When IsCanceled is true, SelectedIndices is empty. Otherwise it holds the ticked rows in
        /// set order.
        /// </summary>
        [MessagePackObject]
        public class AnonymousResult : DialogResult
        {
            [Key(0)] public bool IsCanceled { get; set; }
            [Key(1)] public IReadOnlyCollection<int> SelectedIndices { get; set; } = default!;
            [Key(2)] public TParameter Parameter { get; set; } = default!;
        }
    }

    /// <summary>
    /// Fixes TParameter to Unit for callers that need no round-trip parameter.
    /// </summary>
    public abstract class MultipleChoiceItemsDialog : MultipleChoiceItemsDialog<Unit>
    {
        public static TDialog Create<TDialog>(
            string title,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<string> items,
            IReadOnlyCollection<int>? selectedIndices = null,
            string? negativeButtonTitle = null)
            where TDialog : MultipleChoiceItemsDialog, new() =>
            Create<TDialog, AnonymousResult>(title, cancelable, positiveButtonTitle, items, selectedIndices, negativeButtonTitle);

        public static TDialog Create<TDialog, TResult>(
            string title,
            bool cancelable,
            string positiveButtonTitle,
            IReadOnlyList<string> items,
            IReadOnlyCollection<int>? selectedIndices = null,
            string? negativeButtonTitle = null)
            where TDialog : MultipleChoiceItemsDialog, new()
            where TResult : AnonymousResult, new()
        {
            // Unit.Default fills the parameter slot before forwarding to the generic factory.
            return Create<TDialog, TResult>(Unit.Default, title, cancelable, positiveButtonTitle, items, selectedIndices, negativeButtonTitle);
        }
    }
}
