/*
 * Confirmation dialog with a positive and a negative button that returns a caller-supplied
 * parameter. Create packs the title, message, button labels and parameter into Args stored in the
 * fragment's Arguments. Either button, or cancelling the dialog, builds an AnonymousResult
 * carrying IsCanceled and that parameter and sends it through SetResult.
 */
using System;
using Android.Content;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using Application = Android.App.Application;

namespace Garvivik.Client.Droid.Views
{
    public abstract class OkCancelDialog<TParameter> : GarvivikDialogBase<
        OkCancelDialog<TParameter>.Args,
        OkCancelDialog<TParameter>.AnonymousResult>
    {
        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            string message,
            string positiveButtonTitle,
            string? negativeButtonTitle = null)
            where TDialog : OkCancelDialog<TParameter>, new()
        {
            // Uses AnonymousResult itself as the serialized result type.
            return Create<TDialog, AnonymousResult>(
                parameter, title, message, positiveButtonTitle, negativeButtonTitle);
        }

        /// <summary>
        /// TResult only selects the type given to ToBundle; OnDialogResult always builds a plain
        /// AnonymousResult.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            string message,
            string positiveButtonTitle,
            string? negativeButtonTitle = null)
            where TDialog : OkCancelDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // When no negative label is given, the shared cancel string from resources is used.
            negativeButtonTitle ??= Application.Context.Resources.GetString(Resource.String.common_cancel);

            // Cancelable is always true here, so back presses and taps outside the dialog reach
            // OnCancel.
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = true,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                Parameter = parameter,
            };

            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>(),
            };
            return dialog;
        }

        protected sealed override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            // Positive reports IsCanceled false and negative reports true; both carry the same
            // Parameter from Args.
            builder.SetPositiveButton(args.PositiveButtonTitle!, (s, e) => OnDialogResult(false));
            builder.SetNegativeButton(args.NegativeButtonTitle!, (s, e) => OnDialogResult(true));
        }

        /// <summary>
        /// A cancel is reported just like the negative button, and the base OnCancel is not called.
        /// </summary>
        public sealed override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true);
        }

        private void OnDialogResult(bool isCanceled)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments)!;
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                Parameter = args.Parameter,
            };
            SetResult(result);
        }

        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject]
        public sealed class Args : DialogArgs<AnonymousResult>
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
            /// 呼び出し元から値を受け継ぐパラメータを取得・設定します。
            /// </summary>
            [Key(6)]
            public TParameter Parameter { get; set; }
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
            /// 呼び出し元から受け継ぐパラメータを取得・設定します。
            /// </summary>
            [Key(1)]
            public TParameter Parameter { get; set; }
        }
    }
}
