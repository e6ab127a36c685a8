/*
 * Message dialog with a single positive button; it reports whether that button was pressed or the
 * dialog was cancelled, together with the caller's parameter. The factories serialize title,
 * message, button text, cancelability and parameter into Arguments. BuildDialog adds only the
 * positive button. Both BuildDialog and OnCancel are sealed, so subclasses cannot change how
 * results are produced.
 */
using System;
using Android.Content;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Client.Droid.Views.Infrastructures;
using Google.Android.Material.Dialog;
using System.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public abstract class OkOnlyDialog<TParameter>
        : GarvivikDialogBase<OkOnlyDialog<TParameter>.Args, OkOnlyDialog<TParameter>.AnonymousResult>
    {
        #region Static

        public static TDialog Create<TDialog>(TParameter parameter, string title, string message, string positiveButtonTitle, bool cancelable)
            where TDialog : OkOnlyDialog<TParameter>, new()
            => Create<TDialog, AnonymousResult>(parameter, title, message, positiveButtonTitle, cancelable);

        public static TDialog Create<TDialog, TResult>(TParameter parameter, string title, string message, string positiveButtonTitle, bool cancelable)
            where TDialog : OkOnlyDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = cancelable,
                PositiveButtonTitle = positiveButtonTitle,
                Parameter = parameter,
            };

            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>(),
            };
            return dialog;
        }
        #endregion Static

        /// <summary>
        /// There is no negative button, so pressing the positive button is the only way to get
        /// IsCanceled false.
        /// </summary>
        protected sealed override void BuildDialog(AndroidX.AppCompat.App.AlertDialog.Builder builder, Args args)
        {
            builder.SetPositiveButton(args.PositiveButtonTitle, (s, e) =>
            {
                OnDialogResult(false);
            });
        }

        /// <summary>
        /// Any cancellation yields IsCanceled true with the same Parameter.
        /// </summary>
        public sealed override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true);
        }

        /// <summary>
        /// Parameter is decoded from Arguments again rather than kept in a field, so the result
        /// carries whatever Create stored.
        /// </summary>
        private void OnDialogResult(bool isCanceled)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments);

            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                Parameter = args.Parameter,
            };
            SetResult(result);
        }

        /// <summary>
        /// Keys 4 and 5 continue after the DialogArgs keys 0 to 3.
        /// </summary>
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject(false)]
        public sealed class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public string PositiveButtonTitle { get; set; }

            [Key(5)]
            public TParameter Parameter { get; set; }
        }

        [MessagePackObject(false)]
        public class AnonymousResult : DialogResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public TParameter Parameter { get; set; }
        }
    }

    /// <summary>
    /// Unit-parameter variant; its factories pass default as the parameter.
    /// </summary>
    public abstract class OkOnlyDialog : OkOnlyDialog<Unit>
    {
        #region Static

        public static TDialog Create<TDialog>(string title, string message, string positiveButtonTitle, bool cancelable)
            where TDialog : OkOnlyDialog, new()
            => Create<TDialog, AnonymousResult>(title, message, positiveButtonTitle, cancelable);

        public static TDialog Create<TDialog, TResult>(string title, string message, string positiveButtonTitle, bool cancelable)
            where TDialog : OkOnlyDialog, new()
            where TResult : AnonymousResult, new()
            => Create<TDialog, TResult>(default, title, message, positiveButtonTitle, cancelable);

        #endregion Static
    }
}
