/*
 * Shows an alert dialog for editing a name and picking a color, and returns both. Create always
 * makes the dialog cancelable with no message, and packs the name, color lists, current color,
 * hint, button title, name-lock flag and caller value into Args in the Arguments bundle.
 * BuildDialog fills the text field and the ColorExpander from those Args, and OnDialogCreated
 * keeps the positive button disabled while the name is empty. The positive, negative and cancel
 * paths end in OnDialogResult; on cancel the name is null and the color is default.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public abstract class SingleTextColorSelectorDialog<TParameter> :
        GarvivikDialogBase<SingleTextColorSelectorDialog<TParameter>.Args, SingleTextColorSelectorDialog<TParameter>.AnonymousResult>
    {
        private EditText _input;
        private ColorExpander _expander;
        /// <summary>
        /// Null when name editing is disabled, so KeyboardFocusedControl returns no control to
        /// focus in that case.
        /// </summary>
        private View _keyboardFocusedControl;
        protected override View KeyboardFocusedControl => _keyboardFocusedControl;

        /// <summary>
        /// The only factory; it takes no negative title, because the cancel button text is fixed in
        /// BuildDialog.
        /// </summary>
        public static TDialog Create<TDialog, TResult>(
            TParameter parameter,
            string name,
            IReadOnlyList<Color> colors,
            Color selectedColor,
            IReadOnlyList<Color> colorsUsed,
            string title,
            string positiveButtonTitle,
            string hint,
            bool isNameEditDisabled = false
        )
            where TDialog : SingleTextColorSelectorDialog<TParameter>, new()
            where TResult : AnonymousResult, new()
        {
            var args = new Args
            {
                Title = title,
                Message = null,
                Cancelable = true,
                Name = name,
                Colors = colors,
                SelectedColor = selectedColor,
                ColorsUsed = colorsUsed,
                Parameter = parameter,
                PositiveButtonTitle = positiveButtonTitle,
                Hint = hint,
                IsNameEditDisabled = isNameEditDisabled,
            };
            
            var dialog = new TDialog
            {
                Arguments = args.ToBundle<TResult>()
            };
            
            return dialog;
        }

        protected override void BuildDialog(AlertDialog.Builder builder, Args args)
        {
            var layoutInflater = LayoutInflater.FromContext(builder.Context);
            
            var view = layoutInflater.Inflate(Resource.Layout.dialog_single_text_color_selector, null);
            _input = view.FindById<EditText>(Resource.Id.input);
            _expander = view.FindById<ColorExpander>(Resource.Id.expander);
            
            _input.Text = args.Name;
            _input.Hint = args.Hint;
            _input.SetSelection(_input.Text.Length);
            // A locked name is neither editable nor focusable, and it is dimmed using the
            // DisabledAlpha resource.
            if (args.IsNameEditDisabled)
            {
                _input.Enabled = false;
                _input.Focusable = false;
                _input.Alpha = Resources.GetFloatOrDefault(Resource.Dimension.DisabledAlpha);
                _keyboardFocusedControl = null;
            }
            else
            {
                _keyboardFocusedControl = _input;
                _keyboardFocusedControl.RequestFocus();
            }
            
            // The palette, the starting color and the colors already in use are handed to the
            // expander.
            _expander.SetColors(args.Colors, args.SelectedColor, args.ColorsUsed);
            
            // The name and color are read at click time, so the result holds the final edits.
            builder.SetPositiveButton(args.PositiveButtonTitle, (s, e) => OnDialogResult(false, _input.Text, _expander.SelectedColor));
            // Cancel returns a null name and the default color.
            builder.SetNegativeButton(GetString(Resource.String.text_cancel), delegate { OnDialogResult(true, null, default); });
            
            builder.SetView(view);
        }
        
        protected override void OnDialogCreated(AlertDialog dialog, Args args)
        {
            base.OnDialogCreated(dialog, args);
            // AdjustResize lets the dialog window resize when the soft keyboard opens.
            dialog.Window.SetSoftInputMode(SoftInput.AdjustResize);
            dialog.ShowEvent += (_, __) =>
            {
                // The button state is set when the dialog shows, then recomputed on every text
                // change.
                if (dialog.GetButton((int)DialogButtonType.Positive) is Button button && _input is object)
                {
                    button.Enabled = !string.IsNullOrEmpty(_input.Text);
                    _input.TextChanged += delegate
                    {
                        button.Enabled = !string.IsNullOrEmpty(_input.Text);
                    };
                }
            };
        }

        /// <summary>
        /// Cancelling reports the same result as the negative button.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogResult(true, null, default);
        }
        
        /// <summary>
        /// Args are rebuilt from the bundle only to copy Parameter into the result passed to
        /// SetResult.
        /// </summary>
        private void OnDialogResult(bool isCanceled, string name, Color selectedColor)
        {
            var args = FragmentArgs.FromArgument<Args>(Arguments);
            
            var result = new AnonymousResult
            {
                IsCanceled = isCanceled,
                Name = name,
                SelectedColor = selectedColor,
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
            public string Name { get; set; }

            [Key(5)]
            public IReadOnlyList<Color> Colors { get; set; }

            [Key(6)]
            public Color SelectedColor { get; set; }

            [Key(7)]
            public IReadOnlyList<Color> ColorsUsed { get; set; }

            [Key(8)]
            public TParameter Parameter { get; set; }

            [Key(9)] 
            public string PositiveButtonTitle { get; set; }

            [Key(10)] 
            public string Hint { get; set; }

            [Key(11)] 
            public bool IsNameEditDisabled { get; set; }
        }

        /// <summary>
        /// Result handed to SetResult; Create's TResult must derive from this type.
        /// </summary>
        [MessagePackObject]
        public class AnonymousResult : DialogResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public string Name { get; set; }

            [Key(2)]
            public Color SelectedColor { get; set; }

            [Key(3)]
            public TParameter Parameter { get; set; }
        }
    }
}
