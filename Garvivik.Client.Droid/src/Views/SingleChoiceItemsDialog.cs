/*
 * Dialog that shows a single-choice list and reports the chosen index along with a caller-supplied
 * parameter. With a positive button title, a tap only records the selection, and the positive
 * button, which stays disabled while nothing is selected, sends the result. Without one, tapping
 * an item sends the result and dismisses the dialog at once. The non-generic subclass fixes the
 * parameter to Unit.Default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Android.Content;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;
using Application = Android.App.Application;

namespace Garvivik.Client.Droid.Views
{
    public abstract class SingleChoiceItemsDialog<TParameter> : GarvivikDialogBase<
        SingleChoiceItemsDialog<TParameter>.Args,
        SingleChoiceItemsDialog<TParameter>.AnonymousResult>
    {
        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            bool cancelable,
            IReadOnlyList<string> items,
            int selectedIndex = 0)
            where TDialog : SingleChoiceItemsDialog<TParameter>, new()
        {
            // Passes a null positive title, so this overload creates the tap-to-select mode with
            // no buttons.
            return Create<TDialog, AnonymousResult>(parameter, title, cancelable, null, items, selectedIndex, null);
        }

        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            bool cancelable,
            string? positiveButtonTitle,
            IReadOnlyList<string> items,
            int selectedIndex = 0,
            string? negativeButtonTitle = null)
            where TDialog : SingleChoiceItemsDialog<TParameter>, new()
        {
            return Create<TDialog, AnonymousResult>(
                parameter, title, cancelable, positiveButtonTitle, items, selectedIndex, negativeButtonTitle);
        }

        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            bool cancelable,
            IReadOnlyList<string> items,
            int selectedIndex = 0)
            where TDialog : SingleChoiceItemsDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            return Create<TDialog, TResult>(parameter, title, cancelable, null, items, selectedIndex, null);
        }

        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            bool cancelable,
            string? positiveButtonTitle,
            IReadOnlyList<string> items,
            int selectedIndex = 0,
            string? negativeButtonTitle = null)
            where TDialog : SingleChoiceItemsDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // The default cancel label is stored either way, but BuildDialog adds a negative
            // button only when a positive title exists.
            negativeButtonTitle ??= Application.Context.Resources.GetString(Resource.String.common_cancel);

            // Message is null so the title sits directly above the item list.
            var args = new Args
            {
                Title = title,
                Message = null,
                Cancelable = cancelable,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                SelectedIndex = selectedIndex,
                Parameter = parameter,
                Items = items,
            };

            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>(),
            };
            return dialog;
        }

        /// <summary>
        /// Starts at -1, meaning nothing is selected, and becomes args.SelectedIndex in
        /// BuildDialog; its value drives whether the positive button is enabled.
        /// </summary>
        private readonly ReactiveProperty<int> _selectedIndex = new ReactiveProperty<int>(-1);

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // With the default selectedIndex 0, the first item starts checked and the positive
            // button enabled; passing -1 leaves nothing checked and the button disabled.
            _selectedIndex.Value = args.SelectedIndex;

            if (args.PositiveButtonTitle != null)
            {
                builder.SetPositiveButton(
                    args.PositiveButtonTitle,
                    (s, e) =>
                    {
                        // An index outside 0 to Items.Count - 1, such as -1, sends no result.
                        if (_selectedIndex.Value >= 0 && _selectedIndex.Value < args.Items.Count)
                            OnDialogResult(false, _selectedIndex.Value);
                    });

                // Negative reports a cancel with index 0, so receivers must check IsCanceled
                // before using SelectedIndex.
                builder.SetNegativeButton(
                    args.NegativeButtonTitle,
                    (s, e) => OnDialogResult(true, 0));
            }

            builder.SetSingleChoiceItems(
                args.Items.ToArray(),
                args.SelectedIndex,
                (s, e) =>
                {
                    // Which is the tapped item's position in Items.
                    _selectedIndex.Value = e.Which;
                    if (args.PositiveButtonTitle == null)
                    {
                        OnDialogResult(false, _selectedIndex.Value);
                        // Dismissed here explicitly because a single-choice item tap does not
                        // close an AlertDialog on its own.
                        Dialog!.Dismiss();
                    }
                });
        }

        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);

            dialog.ShowEvent += (_, __) =>
            {
                // Each time the dialog is shown, another subscription is added to
                // LifetimeCleanable, and it lives until OnDestroy; in tap-to-select mode there is
                // no positive button, so nothing is subscribed.
                var button = dialog.GetButton((int) DialogButtonType.Positive);
                if (button == null)
                    return;

                // PositiveButton は項目未選択の初期状態では無効にしておく
                _selectedIndex.SubscribeWeakWithLogging(x => button.Enabled = x != -1).AddTo(LifetimeCleanable);
            };
        }

        /// <summary>
        /// A cancel is reported as IsCanceled true with index 0; unlike OkCancelDialog this
        /// override is not sealed.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, 0);
        }

        private void OnDialogResult(bool isCanceled, int selectedIndex)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments)!;
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                SelectedIndex = selectedIndex,
                Parameter = args.Parameter,
            };
            SetResult(result);
        }

        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public class Args : DialogArgs<AnonymousResult>
        {
            /// <summary>
            /// 確定ボタンの表示名を取得・設定します。
            /// </summary>
            [Key(4)]
            public string? PositiveButtonTitle { get; set; }

            /// <summary>
            /// キャンセルボタンの表示名を取得・設定します。
            /// </summary>
            [Key(5)]
            public string? NegativeButtonTitle { get; set; }

            /// <summary>
            /// 選択状態の項目位置を取得・設定します。
            /// </summary>
            [Key(6)]
            public int SelectedIndex { get; set; }

            /// <summary>
            /// 呼び出し元から値を受け継ぐパラメータを取得・設定します。
            /// </summary>
            [Key(7)]
            public TParameter Parameter { get; set; }

            /// <summary>
            /// 表示するメニュー項目を取得・設定します。
            /// </summary>
            [Key(8)]
            public IReadOnlyList<string> Items { get; set; }
        }

        [MessagePackObject]
        public class AnonymousResult : DialogResult
        {
            /// <summary>
            /// ダイアログがキャンセルされたかどうかを取得・設定します。
            /// </summary>
            [Key(0)]
            public bool IsCanceled { get; set; }

            /// <summary>
            /// 選択された項目を取得・設定します。
            /// </summary>
            [Key(1)]
            public int SelectedIndex { get; set; }

            /// <summary>
            /// 呼び出し元から受け継ぐパラメータを取得・設定します。
            /// </summary>
            [Key(2)]
            public TParameter Parameter { get; set; }
        }
    }

    /// <summary>
    /// Variant for callers that need no parameter: Unit stands in for TParameter.
    /// </summary>
    public abstract class SingleChoiceItemsDialog : SingleChoiceItemsDialog<Unit>
    {
        public static TDialog Create<TDialog>(
            string title,
            bool cancelable,
            string? positiveButtonTitle,
            IReadOnlyList<string> items,
            int selectedIndex = 0,
            string? negativeButtonTitle = null)
            where TDialog : SingleChoiceItemsDialog, new()
        {
            // The same mode rules apply: a null positiveButtonTitle selects tap-to-select mode.
            return Create<TDialog, AnonymousResult>(
                title, cancelable, positiveButtonTitle, items, selectedIndex, negativeButtonTitle);
        }

        public static TDialog Create<TDialog, TResult>(
            string title,
            bool cancelable,
            string? positiveButtonTitle,
            IReadOnlyList<string> items,
            int selectedIndex = 0,
            string? negativeButtonTitle = null)
            where TDialog : SingleChoiceItemsDialog, new()
            where TResult : AnonymousResult, new()
        {
            // Forwards Unit.Default as the parameter, so results from this class always carry
            // Unit.
            return Create<TDialog, TResult>(
                Unit.Default, title, cancelable, positiveButtonTitle, items, selectedIndex, negativeButtonTitle);
        }
    }
}
