/*
 * Confirmation dialog with one check box plus positive and negative buttons; it reports whether it
 * was cancelled and the state of the box. The factories pack texts, the initial check state and a
 * caller parameter into Args and store them in the fragment's Arguments. BuildDialog places the
 * check box in the dialog view and wires both buttons to OnDialogResult. Every outcome decodes
 * Arguments again to copy Parameter into an AnonymousResult. The non-generic subclass fixes the
 * parameter to Unit.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using System.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public class OkCancelCheckBoxDialog<TParameter>
        : GarvivikDialogBase<OkCancelCheckBoxDialog<TParameter>.Args, OkCancelCheckBoxDialog<TParameter>.AnonymousResult>
    {
        #region Static

        public static TDialog Create<TDialog>(TParameter parameter, string title, string message,
            string checkBoxText,
            string positiveButtonTitle, string negativeButtonTitle = null, bool isChecked = false)
            where TDialog : OkCancelCheckBoxDialog<TParameter>, new()
            => Create<TDialog, AnonymousResult>(parameter, title, message, checkBoxText, positiveButtonTitle, negativeButtonTitle, isChecked);

        public static TDialog Create<TDialog, TResult>(TParameter parameter, string title, string message,
            string checkBoxText,
            string positiveButtonTitle, string negativeButtonTitle = null, bool isChecked = false)
            where TDialog : OkCancelCheckBoxDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            // A null negative title falls back to the shared negative-button string, read through
            // the application context because this static method has no dialog context.
            if (negativeButtonTitle == null)
                negativeButtonTitle = Android.App.Application.Context.Resources.GetString(Resource.String.common_negative_button_title);

            // Cancelable is fixed to true; no overload lets a caller change it.
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = true,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                CheckBoxText = checkBoxText,
                IsChecked = isChecked,
                Parameter = parameter,
            };

            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>(),
            };
            return dialog;
        }

        #endregion Static

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var dialogFramelayout = new FrameLayout(builder.Context);

            // The sizes -1 and -2 are MATCH_PARENT and WRAP_CONTENT, so the box takes the full
            // width and its own height, inset by the shared horizontal and vertical paddings.
            var checkBox = new CheckBox(builder.Context)
            {
                Text = args.CheckBoxText,
                Checked = args.IsChecked,
                LayoutParameters = new ViewGroup.MarginLayoutParams(-1, -2)
                {
                    LeftMargin = builder.Context.Resources.GetDimensionPixelSize(Resource.Dimension.common_padding_horizontal),
                    RightMargin = builder.Context.Resources.GetDimensionPixelSize(Resource.Dimension.common_padding_horizontal),
                    TopMargin = builder.Context.Resources.GetDimensionPixelSize(Resource.Dimension.common_padding_vertical),
                    BottomMargin = builder.Context.Resources.GetDimensionPixelSize(Resource.Dimension.common_padding_vertical),
                },
            };

            dialogFramelayout.AddView(checkBox);

            builder.SetView(dialogFramelayout);

            // Positive reports not cancelled and negative reports cancelled; both pass the box
            // state at click time, so IsChecked is meaningful even after a negative answer.
            builder.SetPositiveButton(args.PositiveButtonTitle, (s, e) => OnDialogResult(false, checkBox.Checked));
            builder.SetNegativeButton(args.NegativeButtonTitle, (s, e) => OnDialogResult(true, checkBox.Checked));
        }

        /// <summary>
        /// This cancellation path always reports IsChecked false, whatever the box shows.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, false);
        }

        /// <summary>
        /// Args is decoded from Arguments on each call only to carry Parameter into the result.
        /// </summary>
        private void OnDialogResult(bool isCanceled, bool isChecked)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments);

            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                IsChecked = isChecked,
                Parameter = args.Parameter,
            };
            SetResult(result);
        }

        /// <summary>
        /// Keys 4 to 8 continue after the DialogArgs keys 0 to 3; IsChecked here is only the
        /// initial state of the box.
        /// </summary>
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        [MessagePackObject(false)]
        public class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public string PositiveButtonTitle { get; set; }

            [Key(5)]
            public string NegativeButtonTitle { get; set; }

            [Key(6)]
            public string CheckBoxText { get; set; }

            [Key(7)]
            public bool IsChecked { get; set; }

            [Key(8)]
            public TParameter Parameter { get; set; }
        }

        /// <summary>
        /// IsChecked holds the box state at a button click, or false when the dialog is cancelled.
        /// </summary>
        [MessagePackObject(false)]
        public class AnonymousResult : DialogResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public bool IsChecked { get; set; }

            [Key(2)]
            public TParameter Parameter { get; set; }
        }
    }

    /// <summary>
    /// Unit-parameter variant; its factories pass default as the parameter.
    /// </summary>
    public abstract class OkCancelCheckBoxDialog : OkCancelCheckBoxDialog<Unit>
    {
        #region Static

        public static TDialog Create<TDialog>(string title, string message, string checkBoxText, string positiveButtonTitle, string negativeButtonTitle = null, bool isChecked = false)
            where TDialog : OkCancelCheckBoxDialog, new()
            => Create<TDialog, AnonymousResult>(title, message, checkBoxText, positiveButtonTitle, negativeButtonTitle, isChecked);

        public static TDialog Create<TDialog, TResult>(string title, string message, string checkBoxText, string positiveButtonTitle, string negativeButtonTitle = null, bool isChecked = false)
            where TDialog : OkCancelCheckBoxDialog, new()
            where TResult : AnonymousResult, new()
            => Create<TDialog, TResult>(default, title, message, checkBoxText, positiveButtonTitle, negativeButtonTitle, isChecked);

        #endregion Static
    }
}
