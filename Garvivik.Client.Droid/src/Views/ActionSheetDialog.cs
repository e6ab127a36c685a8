/*
 * Builds an action sheet that lists strings and reports which one was picked, or that it was
 * canceled. Create packs the caller's parameter, title and items into serialized Args and stores
 * them as the fragment's Arguments. BuildDialog turns Items into the alert list. A tap and a
 * cancel both go through OnDialogResult, which reads Args back so the parameter is returned
 * alongside the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.AppCompat.App;
using Android.Content;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class ActionSheetDialog<TParameter> : GarvivikDialogBase<ActionSheetDialog<TParameter>.Args, ActionSheetDialog<TParameter>.AnonymousResult>
    {
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public TParameter Parameter { get; set; }

            [Key(5)]
            public IReadOnlyList<string> Items { get; set; }
        }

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

        public static TDialog Create<TDialog>(TParameter parameter, string title, bool cancelable, IReadOnlyList<string> items) where TDialog : ActionSheetDialog<TParameter>, new() 
            => Create<TDialog, AnonymousResult>(parameter, title, cancelable, items);

        public static TDialog Create<TDialog, TResult>(TParameter parameter, string title, bool cancelable, IReadOnlyList<string> items) where TDialog : ActionSheetDialog<TParameter>, new() where TResult : AnonymousResult, new()
        {
            // Message stays null because an AlertDialog that shows a message does not show its
            // item list.
            var args = new Args
            {
                Title = title,
                Message = null,
                Cancelable = cancelable,
                Parameter = parameter,
                Items = items,
            };

            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>(),
            };
            return dialog;
        }

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // e.Which is the zero-based position in Items, so the list order fixes the reported
            // SelectedIndex; for items ["Edit", "Delete"], tapping Delete gives 1.
            builder.SetItems(args.Items.ToArray(), (s, e) => OnDialogResult(false, e.Which));
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            // A cancel still reports SelectedIndex 0, the same as picking the first item, so
            // receivers must test IsCanceled before using the index.
            OnDialogResult(isCanceled: true, 0);
        }

        private void OnDialogResult(bool isCanceled, int selectedIndex)
        {
            // The parameter is read back from the Arguments bundle rather than kept in a field, so
            // it is still returned after the fragment has been recreated from its saved arguments.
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
