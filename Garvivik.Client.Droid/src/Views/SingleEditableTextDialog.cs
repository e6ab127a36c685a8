/*
 * Shows an alert dialog with one text field and returns the entered text. Create packs the title,
 * buttons, initial text, hint, input type, empty-text rule, optional error message and a caller
 * value into Args stored in the Arguments bundle; BuildDialog reads them back to set up the field
 * and the buttons. OnDialogCreated adds behavior at show time: it keeps the positive button
 * disabled while empty text is not allowed, and it shows the error message on the field for about
 * two seconds. The positive, negative and cancel paths all end in OnDialogResult, which returns
 * the text (null on cancel) together with the caller value.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// TParameter is an arbitrary caller value copied unchanged from Args into every result.
    /// </summary>
    public abstract class SingleEditableTextDialog<TParameter> :
        GarvivikDialogBase<SingleEditableTextDialog<TParameter>.Args, SingleEditableTextDialog<TParameter>.AnonymousResult>
    {
        /// <summary>
        /// Drawable resource id for the error icon, loaded through GetDrawableOrTransparent when an
        /// error message is shown.
        /// </summary>
        private const int ErrorIconDrawableId = 17301659;

        /// <summary>
        /// Set in BuildDialog; read by the button handler, the show handlers and
        /// KeyboardFocusedControl.
        /// </summary>
        private EditText _input;

        public static TDialog Create<TDialog>(
            TParameter parameter,
            string title,
            string message,
            string positiveButtonTitle,
            bool cancelable,
            string negativeButtonTitle = null,
            string initialValue = null,
            bool allowEmpty = false,
            string hint = null,
            InputTypes inputTypes = InputTypes.ClassText,
            string errorMessage = null
        )
            where TDialog : SingleEditableTextDialog<TParameter>, new()
        {
            return Create<TDialog, AnonymousResult>(parameter, title, message, positiveButtonTitle, cancelable, negativeButtonTitle, initialValue, allowEmpty, hint, inputTypes, errorMessage);
        }
        
        /// <summary>
        /// Builds the dialog without showing it. A null negative title falls back to the localized
        /// cancel text; a null initialValue or hint becomes an empty string in BuildDialog, and a
        /// null or empty errorMessage shows no error.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string title,
            string message,
            string positiveButtonTitle,
            bool cancelable,
            string negativeButtonTitle = null,
            string initialValue = null,
            bool allowEmpty = false,
            string hint = null,
            InputTypes inputTypes = InputTypes.ClassText,
            string errorMessage = null
        )
            where TDialog : SingleEditableTextDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            negativeButtonTitle ??= Android.App.Application.Context.Resources.GetString(Resource.String.text_cancel);
            
            var args = new Args
            {
                Title = title,
                Message = message,
                Cancelable = cancelable,
                PositiveButtonTitle = positiveButtonTitle,
                NegativeButtonTitle = negativeButtonTitle,
                InitialValue = initialValue,
                AllowEmpty = allowEmpty,
                Hint = hint,
                InputType = inputTypes,
                Parameter = parameter,
                ErrorMessage = errorMessage,
            };
            
            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>()
            };
            
            return dialog;
        }

        /// <summary>
        /// Returns the field created in BuildDialog; it is null before then.
        /// </summary>
        protected override View KeyboardFocusedControl => _input;

        protected sealed override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var layoutInflater = LayoutInflater.FromContext(builder.Context);
            
            var view = layoutInflater.Inflate(Resource.Layout.dialog_single_editable_text, null);
            _input = view.FindById<EditText>(Resource.Id.input);
            
            // A null initial value becomes an empty field rather than failing.
            _input.Text = args.InitialValue ?? "";
            _input.Hint = args.Hint ?? "";
            _input.InputType = args.InputType;
            // Places the caret after the initial text; for example, "abc" puts it at index 3.
            _input.SetSelection(_input.Text.Length);
            
            builder.SetPositiveButton(args.PositiveButtonTitle, (s, e) =>
            {
                // When AllowEmpty is false, a press with an empty field sets no result.
                if (!args.AllowEmpty && string.IsNullOrEmpty(_input.Text))
                {
                    return;
                }

                OnDialogResult(false, _input.Text);
            });
            
            // Cancel reports a null Input, while an accepted empty field reports its text, so the
            // two stay distinguishable when AllowEmpty is true.
            builder.SetNegativeButton(args.NegativeButtonTitle, delegate { OnDialogResult(true, null); });
            
            builder.SetView(view);
        }
        
        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);
            // No show handlers are attached while _input is null.
            if (_input is object)
            {
                if (!args.AllowEmpty)
                {
                    // Sets the button state when the dialog shows, then recomputes it on each text
                    // change; each edit also clears any error shown on the field.
                    dialog.ShowEvent += (_, __) =>
                    {
                        if (dialog.GetButton((int)DialogButtonType.Positive) is Button button)
                        {
                            button.Enabled = !string.IsNullOrEmpty(_input.Text);
                            _input.TextChanged += delegate
                            {
                                button.Enabled = !string.IsNullOrEmpty(_input.Text);
                                _input.SetError((string)null, null);
                            };
                        }
                    };
                }
                if (!string.IsNullOrEmpty(args.ErrorMessage))
                {
                    dialog.ShowEvent += (_, __) =>
                    {
                        // The error is attached after the dialog shows, with a tinted icon sized
                        // to follow the font scale.
                        var icon = Context.GetDrawableOrTransparent(ErrorIconDrawableId);
                        // The icon's side is 52 multiplied by FontScale; a scale of 1 is used when
                        // Resources or Configuration is null.
                        var size = (int)((Resources?.Configuration?.FontScale ?? 1f) * 52f);
                        // For example, a FontScale of 1.3 gives 67.6, which the cast truncates to
                        // 67 per side.
                        icon.SetBounds(0, 0, size, size);
                        icon.SetTint(KnownColors.ErrorText.ToAndroidColor());
                        _input.SetError(args.ErrorMessage, icon);

                        // Interval ticks every 2 seconds, and the first tick disposes its own
                        // subscription and clears the error, so it acts as a one-shot delay; the
                        // SingleAssignmentDisposable lets the callback refer to the subscription,
                        // and ViewCleanable also ends it if the view is cleaned up first.
                        var disposable = new SingleAssignmentDisposable();
                        disposable.Disposable = Observable
                            .Interval(TimeSpan.FromSeconds(2))
                            .SubscribeWeakWithLogging(___ =>
                            {
                                disposable.Dispose();
                                _input.SetError((string)null, null);
                            })
                            .AddTo(ViewCleanable);
                    };
                }
            }
        }

        /// <summary>
        /// Sealed, so cancelling always reports IsCanceled true with a null Input.
        /// </summary>
        public sealed override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, null);
        }
        
        /// <summary>
        /// Args are rebuilt from the bundle only to copy Parameter into the result passed to
        /// SetResult.
        /// </summary>
        private void OnDialogResult(bool isCanceled, string input)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments);
            
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                Input = input,
                Parameter = args.Parameter,
            };
            
            SetResult(result);
        }

        /// <summary>
        /// The MessagePack keys of this class run from 4 to 11 and must stay unique, because the
        /// object is serialized into the Arguments bundle.
        /// </summary>
        [MessagePackObject]
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public sealed class Args : DialogArgs<AnonymousResult>
        {
            [Key(4)]
            public string PositiveButtonTitle { get; set; }

            [Key(5)]
            public string NegativeButtonTitle { get; set; }

            [Key(6)]
            public string InitialValue { get; set; }

            [Key(7)]
            public bool AllowEmpty { get; set; }

            [Key(8)] 
            public string Hint { get; set; }

            [Key(9)]
            public InputTypes InputType { get; set; }

            [Key(10)]
            public TParameter Parameter { get; set; }

            [Key(11)] 
            public string ErrorMessage { get; set; }
        }

        [MessagePackObject]
        public class AnonymousResult : DialogResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public string Input { get; set; }

            [Key(2)]
            public TParameter Parameter { get; set; }
        }
    }
    
    /// <summary>
    /// Variant fixed to Unit as the caller value, forwarding with Unit.Default.
    /// </summary>
    public abstract class SingleEditableTextDialog : SingleEditableTextDialog<System.Reactive.Unit>
    {
        public static TDialog Create<TDialog>(
            string title,
            string message,
            string positiveButtonTitle,
            bool cancelable,
            string negativeButtonTitle = null,
            string initialValue = null,
            bool allowEmpty = false,
            string hint = null,
            InputTypes inputTypes = InputTypes.ClassText,
            string errorMessage = null
        )
            where TDialog : SingleEditableTextDialog, new()
        {
            return Create<TDialog, AnonymousResult>(title, message, positiveButtonTitle, cancelable, negativeButtonTitle, initialValue, allowEmpty, hint, inputTypes, errorMessage);
        }
        
        public static TDialog Create<TDialog, TResult>(
            string title,
            string message,
            string positiveButtonTitle,
            bool cancelable,
            string negativeButtonTitle = null,
            string initialValue = null,
            bool allowEmpty = false,
            string hint = null,
            InputTypes inputTypes = InputTypes.ClassText,
            string errorMessage = null
        )
            where TDialog : SingleEditableTextDialog, new()
            where TResult : AnonymousResult, new()
        {
            return Create<TDialog, TResult>(System.Reactive.Unit.Default, title, message, positiveButtonTitle, cancelable, negativeButtonTitle, initialValue, allowEmpty, hint, inputTypes, errorMessage);
        }
    }
}
